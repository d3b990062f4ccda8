using System;

namespace DigitalFrame.GeneralFunction
{
    /// <summary>
    /// Result codes: DFR_GF_* are returned by DFGeneralFunction.CheckDirectory,
    /// DFR_CC_* by the control center.
    /// </summary>
    public static class DFResult
    {
        public const int DFR_GF_OK = 0;
        public const int DFR_GF_CardNotExist = 1;
        public const int DFR_GF_ReadOnly = 2;

        public const int DFR_CC_OK = 0;
        public const int DFR_CC_ERROR = 1;
    }
}
