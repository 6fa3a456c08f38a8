using System;
using System.Diagnostics;
using QC.QMSLPhone;
using QC.QTMDotNetKernelInterface;

namespace ServiceProgramming
{
    /// <summary>
    /// Program ESN
    /// </summary>
    [QTMTestClass]
    class ProgramESN
    {
        /// <summary>
        /// Phone Class that maintains Connectivity
        /// </summary>
        Phone phoneConnect;

        private uint esnRead;
        /// <summary>
        /// ESN read from the phone
        /// </summary>
        [QTMParameter(ParameterIOType.OUTPUT,
                       TestList = "ReadESN",
                       Description = "ESN",
                       DefaultValue = "0",
                       NumberOfElements = 1)]
        public uint ESNRead
        {
            get
            {
                return esnRead;
            }
            set
            {
                esnRead = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgramESN()
        {
            phoneConnect = PhoneWrapper.phone;
        }

        /// <summary>
        /// Reads the ESN from NV item NV_ESN_I, 4 bytes least significant first
        /// </summary>
        public bool ReadESN()
        {
            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            byte[] esn = new byte[4];
            try
            {
                phoneConnect.NVRead(nv_items_enum_type.NV_ESN_I, esn, 4);
            }
            catch (Exception e)
            {
                DebugMessage.Write("Error", "Exception: " + e.Message, TraceLevel.Error);
                return false;
            }

            ESNRead = BitConverter.ToUInt32(esn, 0);
            return true;
        }
    }//End of ProgramESN Class
}//End of Namespace
