// Stand-in for the LpSolveDotNet wrapper package, which the NuGet registry here does not serve.
// It holds only the members that OMipSolverLibrary calls, and each hands on to the same-named
// function of lp_solve 5.5's native library (Debian's lp-solve); nothing is computed here. The
// library is opened by its full path with dlopen and its functions are found with dlsym, since
// Mono cannot bind a [DllImport] to a file outside the loader's path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace LpSolveDotNet
{
    public enum lpsolve_constr_types
    {
        LE = 1,
        GE = 2,
        EQ = 3,
    }

    [Flags]
    public enum lpsolve_presolve
    {
        /// <summary>
        /// This stub holds only these three presolve flags, while the LpSolveDotNet enum has more,
        /// such as PRESOLVE_NONE.
        /// </summary>
        PRESOLVE_ROWS = 1,
        PRESOLVE_COLS = 2,
        PRESOLVE_LINDEP = 4,
    }

    public class LpSolve
    {
        // MYBOOL is an unsigned char and REAL a double in lp_lib.h; C long has the size of a pointer.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate IntPtr MakeLp(int rows, int columns);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void LpCall(IntPtr lp);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate int IntGet(IntPtr lp);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate double RealGet(IntPtr lp);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void LongSet(IntPtr lp, IntPtr value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate byte BoolSet(IntPtr lp, byte value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate byte IndexBoolSet(IntPtr lp, int index, byte value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate byte IndexRealSet(IntPtr lp, int index, double value);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate byte IndexNameSet(IntPtr lp, int index, string name);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate IntPtr IndexNameGet(IntPtr lp, int index);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate void TwoIntSet(IntPtr lp, int a, int b);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate byte TwoIntBoolSet(IntPtr lp, int a, int b);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate byte RowSet(IntPtr lp, int count, double[] row, int[] colno);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate byte ConstraintAdd(IntPtr lp, int count, double[] row, int[] colno, int type, double rh);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate byte ArrayGet(IntPtr lp, [In, Out] double[] values);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] private delegate byte ThreeArrayGet(IntPtr lp, [In, Out] double[] a, [In, Out] double[] b, [In, Out] double[] c);

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string file, int mode);
        [DllImport("libdl.so.2")]
        private static extern IntPtr dlsym(IntPtr handle, string name);

        private static IntPtr library = IntPtr.Zero;
        private static readonly Dictionary<string, Delegate> functions = new Dictionary<string, Delegate>();
        private readonly IntPtr lp;

        private LpSolve(IntPtr lp)
        {
            this.lp = lp;
        }

        private static T Native<T>(string name) where T : Delegate
        {
            Delegate function;
            if (!functions.TryGetValue(name, out function))
            {
                IntPtr address = dlsym(library, name);
                if (address == IntPtr.Zero)
                    throw new EntryPointNotFoundException(name);
                function = Marshal.GetDelegateForFunctionPointer(address, typeof(T));
                functions[name] = function;
            }
            return (T)function;
        }

        /// <summary>Loads liblpsolve55.so from the given folder; false when it can't.</summary>
        public static bool Init(string folder)
        {
            if (library == IntPtr.Zero)
                library = dlopen(Path.Combine(folder, "liblpsolve55.so"), 2); // RTLD_NOW
            return library != IntPtr.Zero;
        }

        public static LpSolve make_lp(int rows, int columns)
        {
            IntPtr model = Native<MakeLp>("make_lp")(rows, columns);
            return model == IntPtr.Zero ? null : new LpSolve(model);
        }

        public long timeout { set { Native<LongSet>("set_timeout")(lp, new IntPtr(value)); } }
        public int presolveloops { get { return Native<IntGet>("get_presolveloops")(lp); } }
        public int Ncolumns { get { return Native<IntGet>("get_Ncolumns")(lp); } }
        public int Nrows { get { return Native<IntGet>("get_Nrows")(lp); } }
        public double objective { get { return Native<RealGet>("get_objective")(lp); } }

        public bool set_add_rowmode(bool turnon) { return Native<BoolSet>("set_add_rowmode")(lp, (byte)(turnon ? 1 : 0)) != 0; }
        public bool set_obj_fnex(int count, double[] row, int[] colno) { return Native<RowSet>("set_obj_fnex")(lp, count, row, colno) != 0; }
        public bool set_row_name(int row, string name) { return Native<IndexNameSet>("set_row_name")(lp, row, name) != 0; }
        public bool set_col_name(int column, string name) { return Native<IndexNameSet>("set_col_name")(lp, column, name) != 0; }
        public bool set_binary(int column, bool must_be_bin) { return Native<IndexBoolSet>("set_binary")(lp, column, (byte)(must_be_bin ? 1 : 0)) != 0; }
        public bool set_rh_range(int row, double deltavalue) { return Native<IndexRealSet>("set_rh_range")(lp, row, deltavalue) != 0; }
        public bool add_constraintex(int count, double[] row, int[] colno, lpsolve_constr_types constr_type, double rh)
        {
            return Native<ConstraintAdd>("add_constraintex")(lp, count, row, colno, (int)constr_type, rh) != 0;
        }
        public void default_basis() { Native<LpCall>("default_basis")(lp); }
        public void set_minim() { Native<LpCall>("set_minim")(lp); }
        public void set_presolve(lpsolve_presolve mode, int maxloops) { Native<TwoIntSet>("set_presolve")(lp, (int)mode, maxloops); }
        public bool resize_lp(int rows, int columns) { return Native<TwoIntBoolSet>("resize_lp")(lp, rows, columns) != 0; }
        public int solve() { return Native<IntGet>("solve")(lp); }
        public bool get_variables(double[] var) { return Native<ArrayGet>("get_variables")(lp, var) != 0; }
        public bool get_constraints(double[] constr) { return Native<ArrayGet>("get_constraints")(lp, constr) != 0; }
        public bool get_dual_solution(double[] duals) { return Native<ArrayGet>("get_dual_solution")(lp, duals) != 0; }
        public bool get_sensitivity_rhs(double[] duals, double[] dualsfrom, double[] dualstill)
        {
            return Native<ThreeArrayGet>("get_sensitivity_rhs")(lp, duals, dualsfrom, dualstill) != 0;
        }
        public string get_col_name(int column) { return Marshal.PtrToStringAnsi(Native<IndexNameGet>("get_col_name")(lp, column)); }
        public string get_row_name(int row) { return Marshal.PtrToStringAnsi(Native<IndexNameGet>("get_row_name")(lp, row)); }
        public void delete_lp() { Native<LpCall>("delete_lp")(lp); }
    }
}
