/*
 * Runs the solver against lp_solve under /usr/lib/lp_solve and checks the return code and the
 * result text. Several tests change one input and solve again on the same instance, which shows
 * what carries over between runs.
 */
using System.Globalization;
using OMipSolverLibrary;
using Xunit;

namespace OMipSolverLibrary.Tests
{
    public class UseLpSolveInVoTests
    {
        public UseLpSolveInVoTests()
        {
            // xUnit builds a new instance for each test, so every test fixes the culture and the
            // number text in inputs and expected strings does not vary by machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        // Loads the inputs in the order a caller gives them, SetData1 to SetData7.
        private static UseLpSolveInVo Load(string names, string prices, string rows, string matrix, string limits, string kinds)
        {
            UseLpSolveInVo solver = new UseLpSolveInVo();
            solver.SetData1("/usr/lib/lp_solve");
            solver.SetData2(names);
            solver.SetData3(prices);
            solver.SetData4(rows);
            solver.SetData5(matrix);
            solver.SetData6(limits);
            solver.SetData7(kinds);
            return solver;
        }

        // The README's sample: corn, soybean meal and wheat for 100 units, at least 16 protein and at most 70 corn.
        private static UseLpSolveInVo Sample()
        {
            return Load("Corn]Soybean meal]Wheat", "2 5 3", "Total]Protein]Corn limit",
                "1 1 1;0.09 0.44 0.12;1 0 0", "1 100 0 0;0 16 0 0;0 0 1 70", "0 0 0");
        }

        [Fact]
        public void ContinuousModelGivesLeastCostMix()
        {
            UseLpSolveInVo solver = Sample();

            Assert.Equal(0, solver.DoCalcLp());
            // Check: 70 + 19.0625 + 10.9375 = 100 units; protein 6.3 + 8.3875 + 1.3125 = 16; cost
            // 140 + 95.3125 + 32.8125 = 268.125.
            Assert.Equal("268.125", solver.GetObjValue());
            Assert.Equal("Corn: 70,Soybean meal: 19.0625,Wheat: 10.9375,", solver.GetIngResults());
            Assert.Equal("Total: 100,Protein: 16,Corn limit: 70,", solver.GetRhsResults());

            // Corn between 60 and 70: the range keeps the same mix.
            solver.SetData6("1 100 0 0;0 16 0 0;0 1 60 70");
            // Corn already sat at 70, so the added floor of 60 does not bind.
            Assert.Equal(0, solver.DoCalcLp());
            Assert.Equal("Corn: 70,Soybean meal: 19.0625,Wheat: 10.9375,", solver.GetIngResults());
        }

        [Fact]
        public void BinaryIngredientTakesWholeValue()
        {
            UseLpSolveInVo solver = Load("A]B", "1 3", "Total]Alim", "1 1;1 0", "1 2.5 0 0;0 0 1 2", "0 1");

            Assert.Equal(0, solver.DoCalcLp());
            // A is capped at 2, so B must be at least 0.5; being binary it becomes 1, leaving A =
            // 1.5 and a cost of 1.5 + 3 = 4.5.
            Assert.Equal("4.5", solver.GetObjValue());
            Assert.Equal("A: 1.5,B: 1,", solver.GetIngResults());
        }

        [Fact]
        public void InfeasibleModelReportsFailureAndKeepsEarlierResults()
        {
            UseLpSolveInVo solver = Load("A]B", "1 3", "Total]Alim", "1 1;1 0", "1 2.5 0 0;0 0 1 2", "0 0");
            Assert.Equal(0, solver.DoCalcLp());

            // A + B = 2.5 and A = 3 leaves no B >= 0.
            solver.SetData6("1 2.5 0 0;1 3 0 0");
            Assert.Equal(2, solver.DoCalcLp());
            Assert.Equal(2, solver.Ret());
            Assert.Equal("Çözüm yapılamadı...", solver.GetResMess());
            // The failed solve leaves the first run's figures in place: A = 2, B = 0.5, cost 2 +
            // 1.5 = 3.5.
            Assert.Equal("3.5", solver.GetObjValue());
            Assert.Equal("A: 2,B: 0.5,", solver.GetIngResults());

            // Too few kinds stops the run with an error code and the reason.
            solver.SetData6("1 2.5 0 0;0 0 1 2");
            solver.SetData7("0");
            Assert.Equal(2, solver.DoCalcLp());
            Assert.StartsWith("Error code: System.IndexOutOfRangeException", solver.GetResMess());

            // The earlier error code does not block the next run.
            solver.SetData7("0 0");
            Assert.Equal(0, solver.DoCalcLp());
        }

        [Fact]
        public void DualsAndShadowPricesStandBesideTheirOwnNames()
        {
            UseLpSolveInVo solver = Sample();

            Assert.Equal(0, solver.DoCalcLp());
            // The duals check against the basic columns: soybean meal 2.25 + 6.25 × 0.44 = 5,
            // wheat 2.25 + 6.25 × 0.12 = 3, and corn 2 − 2.25 − 0.5625 gives −0.8125.
            Assert.Equal("Amaç Fonsiyonu: 1,Total: 2.25,Protein: 6.25,Corn limit: -0.8125,Corn: 0,Soybean meal: 0,Wheat: 0,",
                solver.GetDualResults());
            // Protein's range of 9.9 to 19.5 is the protein reached when the other 30 units are
            // all wheat or all soybean meal.
            Assert.Equal("Total: 2.25, 92.0454545454545, 150.833333333333;Protein: 6.25, 9.9, 19.5;Corn limit: -0.8125, 0, 80;" +
                "Corn: 0, -1E+30, 1E+30;Soybean meal: 0, -1E+30, 1E+30;Wheat: 0, -1E+30, 1E+30;", solver.GetShadowPrices());
        }
    }
}
