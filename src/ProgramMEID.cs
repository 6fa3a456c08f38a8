using System;
using System.Diagnostics;
using QC.QMSLPhone;
using QC.QTMDotNetKernelInterface;

namespace ServiceProgramming
{
    /// <summary>
    /// Program MEID
    /// </summary>
    [QTMTestClass]
    class ProgramMEID
    {
        /// <summary>
        /// Phone Class that maintains Connectivity
        /// </summary>
        Phone phoneConnect;

        private ulong meidRead;
        /// <summary>
        /// MEID read from the phone
        /// </summary>
        [QTMParameter(ParameterIOType.OUTPUT,
                       TestList = "ReadMEID",
                       Description = "MEID",
                       DefaultValue = "0",
                       NumberOfElements = 1)]
        public ulong MEIDRead
        {
            get
            {
                return meidRead;
            }
            set
            {
                meidRead = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgramMEID()
        {
            phoneConnect = PhoneWrapper.phone;
        }

        /// <summary>
        /// Reads the MEID from NV item NV_MEID_I, 7 bytes least significant first
        /// </summary>
        public bool ReadMEID()
        {
            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            byte[] meid = new byte[8];
            try
            {
                phoneConnect.NVRead(nv_items_enum_type.NV_MEID_I, meid, 7);
            }
            catch (Exception e)
            {
                DebugMessage.Write("Error", "Exception: " + e.Message, TraceLevel.Error);
                return false;
            }

            MEIDRead = BitConverter.ToUInt64(meid, 0);
            return true;
        }
    }//End of ProgramMEID Class
}//End of Namespace
