/*
 * Builds a minimization model from text, solves it with lp_solve and exposes the run over COM.
 * SetData1 to SetData7 parse the native library path, the ingredient (column) names, the prices,
 * the nutrient (row) names, the constraint matrix, a per-row bound table and per-column binary
 * flags into fields. DoCalcLp reads only those fields: it adds the objective and one row per
 * matrix row, types the columns, solves, and writes the results into strings that the getters
 * return. Every SetData call must come before DoCalcLp, and the result strings change only on a
 * run that returns 0.
 */
using LpSolveDotNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using OMipSolverLibrary.Properties;
using System.Text;
using System.Windows;

namespace OMipSolverLibrary
{
    [Guid("890F7BC9-5026-49E5-8426-2BE8C55C585E")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class UseLpSolveInVo : ILpSolveInVo
    {
        /// <summary>
        /// Set only on a successful run, so it reads 0 before the first one.
        /// </summary>
        private double objval;
        private string sIngRes;
        private string sRhsRes;
        private string sDualRes;
        private string sShdPrc;
        private string sResMess;

        /// <summary>
        /// Native model handle, created and deleted inside each DoCalcLp call.
        /// </summary>
        private LpSolve lp;
        private int ret = 0;

        /// <summary>
        /// Passed to LpSolve.Init to load the native lp_solve library.
        /// </summary>
        private string dllPath = String.Empty;
        private string[] asIngNames;
        private double[] anIngPrice;
        private string[] asNutNames;
        /// <summary>
        /// One row per constraint and one column per ingredient; a zero entry leaves that
        /// ingredient out of the row.
        /// </summary>
        private double[,] anMatrix;
        /// <summary>
        /// Per-row bound table: column 0 above zero means equality with column 1; otherwise columns
        /// 1 to 3 give the lower values and the upper limit used to build ranges.
        /// </summary>
        private double[,] anRhs;

        /// <summary>
        /// 0 keeps a column continuous and 1 makes it binary, indexed like the ingredient names.
        /// </summary>
        private int[] isLpOMip;

        /// <summary>
        /// Scratch buffer shared by SetData3 and SetData7.
        /// </summary>
        private string[] aAra;
        /// <summary>
        /// Scratch buffer shared by SetData5 and SetData6.
        /// </summary>
        string[][] multiArray;

        public UseLpSolveInVo()
        {

        }

        public void SetData1(string sPath)
        {
            dllPath = sPath;
        }

        public void SetData2(string sIngNames)
        {
            // A trailing ']' yields a final empty name, and DoCalcLp still counts it as a column
            // because it sizes the model by this array's length.
            asIngNames = sIngNames.Split(']');
        }

        public void SetData3(string sIngPrices)
        {
            aAra = sIngPrices.Split(' ');
            anIngPrice = new double[aAra.Length];
            for (int i = 0; i < aAra.Length; i++)
            {
                // double.Parse uses the current culture's decimal separator, and a doubled space
                // produces an empty token that makes it throw.
                anIngPrice[i] = double.Parse(aAra[i]);
            }
        }

        public void SetData4(string sNutNames)
        {
            asNutNames = sNutNames.Split(']');
        }

        public void SetData5(string sMatrix)
        {
            // Rows are split on ';' and values on spaces: "1 2;3 4 5" gives 2 rows and 3 columns,
            // and the missing third value of row 0 stays 0.
            multiArray = sMatrix.Split(';')
                .Select(t => t.Split(' '))
                .ToArray();
            int rows = multiArray.Length;
            int cols = multiArray.Select(a => a.Length).Max();

            anMatrix = new double[rows, cols];
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < multiArray[i].Length; j++)
                    anMatrix[i, j] = double.Parse(multiArray[i][j]);
        }

        public void SetData6(string sRhs)
        {
            multiArray = sRhs.Split(';')
                .Select(t => t.Split(' '))
                .ToArray();
            int rows = multiArray.Length;
            int cols = multiArray.Select(a => a.Length).Max();

            anRhs = new double[rows, cols];
            // Any row that reaches the range cases in DoCalcLp is read up to index 3, so those
            // rows need four values.
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < multiArray[i].Length; j++)
                    anRhs[i, j] = double.Parse(multiArray[i][j]);
        }

        public void SetData7(string sLpOMip)
        {
            aAra = sLpOMip.Split(' ');
            isLpOMip = new int[aAra.Length];
            for (int i = 0; i < aAra.Length; i++)
            {
                // Each token must parse as an integer; only 0 and 1 change a column's type.
                isLpOMip[i] = int.Parse(aAra[i]);
            }
        }
        /// <summary>
        /// Returns 0 on success, 1 if no model could be created and 2 if the solver did not report
        /// an optimal result or an error stopped the run. All SetData calls must come before this
        /// one.
        /// </summary>
        public int DoCalcLp()
        {
            try
            {
                // Cleared so that a failure code from an earlier call does not carry over.
                ret = 0;
                int ncols;
                int i, j;
                double[] duals;
                double[] bound;
                double[] target;
                double[] rhs, upper;
                // Set to 1 once any column is made binary, which switches presolve on.
                int nKatsayi = 0;
                

                // 1 Solver Sınıfının Referansını Ekliyorum 38. sayfa
                LpSolve.Init(dllPath);
                // 2 Model oluşturuyorum
                lp = LpSolve.make_lp(0, asIngNames.Length); // oluşturulan modelde başlangıçta her hammadde için bir kolon ve 0 adet satır var

                // Model oluşturulamadıysa
                if (lp == null)
                {
                    // Mesaj yaz
                    sResMess = "Yeni model oluşturulamıyor...";
                    // Code 1 means no model handle came back, and nothing else is built.
                    ret = 1;
                    return ret;
                }

                // Model oluşturuldu ise
                if (lp != null && ret == 0)
                {
                    // Saptı ekleme modundayız
                    lp.set_add_rowmode(true);

                    // Amaç fonksiyonu oluşturuyorum
                    // Geçici diziler
                    double[] adRow;
                    int[] araKolon;
                    // Reused for the objective and then for each matrix row, and cleared per row,
                    // to hold the model's sparse value/column pairs.
                    List<double> adRows = new List<double>();
                    List<int> araKolons = new List<int>();

                    // Hammaddelerin Fiyatlarını alıyorum
                    for (int i1 = 0; i1 < anIngPrice.Length; i1++)
                    {
                        // Zero prices are skipped, and lp_solve columns are 1-based: prices "0 3.5
                        // 2" give values [3.5, 2] on columns [2, 3].
                        if (anIngPrice[i1] != 0)
                        {
                            adRows.Add(anIngPrice[i1]);
                            araKolons.Add(i1 + 1);
                        }
                    }
                    // Dizileri oluşturuyorum
                    adRow = adRows.ToArray();
                    araKolon = araKolons.ToArray();
                    // 3 Kolonları / Değişkenleri ekliyorum
                    // obj şu anlama gelir (1|7|9)
                    // 1 gelen dizinin boyutudur
                    // 7 gelen kolon numaralarıdır
                    // 9 gelen amaç fonsiyonu katsayılarıdır
                    lp.set_obj_fnex(araKolon.Length, adRow, araKolon);
                    // Row 0 is the objective row in lp_solve.
                    lp.set_row_name(0, "Amaç Fonsiyonu");
                    lp.set_binary(0, false);

                    // Matrix oluyor
                    int nSatir = anMatrix.GetLength(0);
                    // The width is the longest matrix row parsed in SetData5.
                    int nSutun = anMatrix.GetLength(1);                    
                    for (int x = 0; x < nSatir; x++)
                    {
                        adRows.Clear();
                        araKolons.Clear();                        
                        for (int y = 0; y < nSutun; y++)
                        {
                            if (anMatrix[x,y] != 0)
                            {                                
                                adRows.Add(anMatrix[x, y]);
                                araKolons.Add(y+1);
                            }                            
                        }
                        // Dizileri oluşturuyorum
                        adRow = adRows.ToArray();
                        araKolon = araKolons.ToArray();
                                                                                                                        
                        // Example: with column 0 set to 1 and column 1 set to 40, the row becomes
                        // an equality at 40 and the other columns are ignored.
                        if (anRhs[x,0] > 0)
                        {
                            lp.add_constraintex(araKolon.Length, adRow, araKolon, lpsolve_constr_types.EQ,
                                anRhs[x,1]);
                        }
                        else
                        {
                            // 6 SAPTALARI modele ekliyorum

                            if (anRhs[x,1].Equals(0) && anRhs[x,2] > 0)
                            {
                                // With lower 0 and column 2 above zero, the row is at least 0 with
                                // a range of column 3, so its upper end is column 3.
                                lp.add_constraintex(araKolon.Length, adRow, araKolon, lpsolve_constr_types.GE,
                                    0); // 0 yazmamızın sebebi üst sınır olacak
                                        // alt sınır RHS ye yazdığımızdan dolayı
                                lp.set_rh_range(x + 1, anRhs[x, 3]);
                            }
                            else if(anRhs[x,1] > 0 && anRhs[x,2] > 0)
                            {
                                lp.add_constraintex(araKolon.Length, adRow, araKolon, lpsolve_constr_types.GE,
                                    anRhs[x,2]);
                                // Lower 5, column 2 at 10 and column 3 at 25 give a row of at
                                // least 10 with range 15, which puts the upper end at 25.
                                lp.set_rh_range(x + 1, anRhs[x,3] - anRhs[x,2]);
                            }
                            else if (anRhs[x,1] > 0 && anRhs[x,2].Equals(0))
                            {
                                lp.add_constraintex(araKolon.Length, adRow, araKolon, lpsolve_constr_types.GE,
                                    anRhs[x,1]);
                            }
                            else if(anRhs[x,1].Equals(0) && anRhs[x,2].Equals(0))
                            {
                                // When columns 1 and 2 are both zero, the row is capped at 0.
                                lp.add_constraintex(araKolon.Length, adRow, araKolon, lpsolve_constr_types.LE,
                                    0);
                            }
                        }                                                
                        // Saptalara Altlı Üstlü değer veriliyorsa bir saptı olarak tanımlamak gerekir
                        // Limitlerinin tanımlandığı ifadedir

                        lp.set_row_name(x + 1, asNutNames[x]);
                    }
                    // Row-add mode is switched off only after all rows are added, before columns
                    // are named and typed.
                    lp.set_add_rowmode(false);

                    // The loop runs over the ingredient count, so SetData7 must supply at least
                    // that many flags.
                    for (i = 0; i < asIngNames.Length; i++)
                    {
                        lp.set_col_name(i + 1, asIngNames[i]);
                        if (isLpOMip[i].Equals(0))
                        {
                            lp.set_binary(i + 1, false);
                        }
                        else if (isLpOMip[i].Equals(1))
                        {
                            lp.set_binary(i + 1, true);
                            nKatsayi = 1;
                        }
                    }
                }
                
                lp.timeout = 0;
                // 4 Çözümde kullanma artıklarını kaldırıyoruz
                lp.default_basis();
                // 5 Kullanacağımız problem tipini yazıyoruz
                lp.set_minim(); // Eğer kâr olsaydı set_mxim yazardık
                // Presolve runs only for models with binary columns and keeps the model's current
                // loop count.
                if(nKatsayi == 1)
                {
                    lp.set_presolve(lpsolve_presolve.PRESOLVE_ROWS | lpsolve_presolve.PRESOLVE_COLS | lpsolve_presolve.PRESOLVE_LINDEP, lp.presolveloops);
                }
                
                // 7 Lineer modeli çıkartmak için bellek alanı açıyorum
                lp.resize_lp(1000, lp.Ncolumns * 2);

                // 8 Modeli çözdürüyoruz
                var result = lp.solve();
                // Any solve code other than 0, which means optimal, is treated as failure with
                // code 2.
                if (result != 0)
                {
                    // Çözüm başarılı değilse mesaj yaz
                    sResMess = "Çözüm yapılamadı...";
                    ret = 2;
                }
                // On failure the previous result strings are kept.
                if (ret == 0)
                {
                    // Çözüm yapıldıktan sonraki işlemler
                    ncols = lp.Ncolumns;
                    // Kısıtlar ve Sonuçlar
                    objval = lp.objective; // Amaç fonksiyonund elde edilen değer
                    // değerler
                    target = new double[ncols];
                    lp.get_variables(target);
                    // Sonuçlar
                    StringBuilder sb = new StringBuilder();
                    for (i = 0; i < ncols; i++)
                    {
                        target[i] = Math.Round(target[i], 5);
                        // Each entry is "name: value," with a trailing comma, and values are
                        // rounded to 5 decimals.
                        sb.Append(lp.get_col_name(i + 1) + ": " + target[i].ToString() + ",");
                    }
                    sIngRes = sb.ToString();
                    sb.Clear();
                    // Değerlere göra rhs ve sonuçları nedur
                    var rc = lp.Nrows + 1;
                    // Sized one beyond the row count, but only the first Nrows values are
                    // formatted, labelled rows 1 and up.
                    rhs = new double[rc];
                    lp.get_constraints(rhs);
                    for (i = 0; i < rc - 1; i++)
                    {
                        rhs[i] = Math.Round(rhs[i], 4);
                        sb.Append(lp.get_row_name(i + 1) + ": " + rhs[i].ToString() + ",");
                    }
                    sRhsRes = sb.ToString();
                    sb.Clear();

                    // 9 Çözümde elde edilen sonuçu Dualler hakkında bilgi almak için elde ediyorum.
                    // Olumsuz çözümlerin araştırılması gerekir
                    duals = new double[lp.Ncolumns + lp.Nrows + 1];
                    // Indices 0 to Nrows are labelled with row names, starting with the objective
                    // row, and later indices take column names in order; for 2 rows and 3 columns,
                    // i = 3, 4, 5 become columns 1, 2, 3.
                    lp.get_dual_solution(duals);
                    j = 0;
                    for (i = 0; i < duals.Length; i++)
                    {
                        if (i > lp.Nrows)
                        {
                            sb.Append(lp.get_col_name(++j) + ": " + duals[i].ToString() + ",");
                        }
                        else
                        {
                            sb.Append(lp.get_row_name(i) + ": " + duals[i].ToString() + ",");
                        }
                    }
                    sDualRes = sb.ToString();
                    sb.Clear();

                    // 10 Çözümde elde edilen sonuçu duyarlılık analizi ve Gölge Fiyat (fark maliyet)
                    // hakkında bilgi almak için elde ediyorum
                    duals = new double[lp.Ncolumns + lp.Nrows + 1];
                    bound = new double[lp.Ncolumns + lp.Nrows + 1];
                    upper = new double[lp.Ncolumns + lp.Nrows + 1];
                    lp.get_sensitivity_rhs(duals, bound, upper);
                    j = 0;
                    // The last slot is skipped, the first Nrows entries are rows 1 and up, and the
                    // rest are columns; for 2 rows and 3 columns, i = 2, 3, 4 are columns 1, 2, 3.
                    // Entries end with ';' and hold three comma-separated numbers.
                    for (i = 0; i < duals.Length - 1; i++)
                    {
                        if (i >= lp.Nrows)
                        {
                            sb.Append(lp.get_col_name(++j) + ": " + duals[i].ToString() + ", " +
                                bound[i].ToString() + ", " + upper[i].ToString() + ";");
                        }
                        else
                        {
                            sb.Append(lp.get_row_name(i + 1) + ": " + duals[i].ToString() + ", " +
                                bound[i].ToString() + ", " + upper[i].ToString() + ";");
                        }
                    }
                    sShdPrc = sb.ToString();
                    sb.Clear();
                }

                // Frees the native model. After an exception the catch below frees it.
                lp.delete_lp();

            }
            catch (Exception e)
            {
                // Any exception becomes code 2, the same code as a failed solve, with its text
                // kept as the message.
                sResMess = "Error code: " + e.ToString() + ", " + e.Message;
                ret = 2;
                // Frees the model when a handle exists.
                if (lp != null) lp.delete_lp();
            }

            return ret;
        }
        public string GetResMess()
        {
            return sResMess;
        }

        public int Ret()
        {
            return ret;
        }
        public string GetObjValue()
        {
            // Rounded to 3 decimals and formatted with the current culture.
            return Math.Round(objval, 3).ToString();
        }
        public string GetIngResults()
        {
            return sIngRes;
        }
        public string GetRhsResults()
        {
            return sRhsRes;
        }
        public string GetShadowPrices()
        {
            return sShdPrc;
        }
        public string GetDualResults()
        {
            return sDualRes;
        }

        [Serializable]
        private class error : Exception
        {
            public error()
            {
            }

            public error(string message) : base(message)
            {
            }

            public error(string message, Exception innerException) : base(message, innerException)
            {
            }

            protected error(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }
        }
    }
}
