/*
 * Declares the COM dispatch interface for a text-based solver wrapper. Seven setters take the
 * model as strings. DoCalcLp builds and solves it, and the remaining members read back the return
 * code, a message and the formatted results.
 */
using System;
using System.Runtime.InteropServices;

namespace OMipSolverLibrary
{
    [Guid("F98F06A8-B9B7-41B8-9AF4-319EE439644C")]
    public interface ILpSolveInVo
    {
        [DispId(1)]
        void SetData1(string sPath);
        [DispId(2)]
        void SetData2(string sIngNames);
        [DispId(3)]
        void SetData3(string sIngPrices);
        [DispId(4)]
        void SetData4(string sNutNames);
        [DispId(5)]
        void SetData5(string sMatrix);
        [DispId(6)]
        void SetData6(string sRhs);
        [DispId(7)]
        void SetData7(string sLpOMip);

        // Sonuşlar
        [DispId(8)]
        int DoCalcLp();
        /// <summary>
        /// Returns the same code that the last DoCalcLp call returned.
        /// </summary>
        [DispId(9)]
        int Ret();
        [DispId(10)]
        string GetResMess();
        [DispId(11)]
        string GetObjValue();
        [DispId(12)]
        string GetIngResults();
        [DispId(13)]
        string GetRhsResults();
        [DispId(14)]
        string GetShadowPrices();
        [DispId(15)]
        string GetDualResults();
    }
}
