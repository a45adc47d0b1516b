/*
 * Reads seven command-line arguments, hands them to the solver through SetData1 to SetData7 in
 * order, runs the solve, then prints its return code followed by each result string, one per line.
 */
using System;
using OMipSolverLibrary;

namespace Example
{
    // Drives the library as a late-bound caller would: the seven inputs in order, the solve, then
    // every result.
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Any other count prints the usage line and exits with 1 before a solver is built.
            if (args.Length != 7)
            {
                Console.Error.WriteLine("usage: Example lpSolveFolder ingNames ingPrices nutNames matrix limits kinds");
                return 1;
            }
            ILpSolveInVo solver = new UseLpSolveInVo();
            solver.SetData1(args[0]);
            solver.SetData2(args[1]);
            solver.SetData3(args[2]);
            solver.SetData4(args[3]);
            solver.SetData5(args[4]);
            solver.SetData6(args[5]);
            solver.SetData7(args[6]);
            Console.WriteLine(solver.DoCalcLp());
            Console.WriteLine(solver.GetResMess());
            Console.WriteLine(solver.GetObjValue());
            Console.WriteLine(solver.GetIngResults());
            Console.WriteLine(solver.GetRhsResults());
            Console.WriteLine(solver.GetDualResults());
            Console.WriteLine(solver.GetShadowPrices());
            // Exits with 0 whatever return code the solve printed.
            return 0;
        }
    }
}
