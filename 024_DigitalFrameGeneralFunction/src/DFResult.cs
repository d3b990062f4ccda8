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

        // The control center sends these to the UI as MSG_SEND_CHANNEL_XML_RESULT's value, and the UI
        // takes 33024 (003 ErrorMsg.MSG_OK) as success; so they carry ErrorMsg.MSG_OK and MSG_FALSE.
        public const int DFR_CC_OK = 0x8000 + 256;
        public const int DFR_CC_ERROR = 0x8000 + 257;
    }
}
