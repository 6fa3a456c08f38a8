/*
 * Reads a value from the connected phone and exposes it as a string output parameter for the test
 * framework. The constructor takes the shared phone object from PhoneWrapper and allocates an
 * eight-byte array. ReadPseudoESN clears the output, checks the connection, asks the phone for the
 * value, and returns false if the phone is not connected or the call throws. ReadPseudoESN uses
 * neither the byte array nor the ProgramMEID instance.
 */
using System;
using System.Diagnostics;
using QC.QMSLPhone;
using QC.QTMDotNetKernelInterface;

namespace ServiceProgramming
{    
    /// <summary>
    /// Program PseudoESN 
    /// </summary>
    [QTMTestClass]
    class ProgramPseudoESN
    {
        /// <summary>
        /// Phone Class that maintains Connectivity 
        /// </summary>
        Phone phoneConnect;


        /// <summary>
        /// Backing store for PseudoESN. It is set to the phone's value only after a read succeeds,
        /// so a failed read leaves it empty.
        /// </summary>
        private string pESN;
        /// <summary>
        /// Pseudo ESN
        /// </summary>
        [QTMParameter(ParameterIOType.OUTPUT,
                       TestList = "ReadPseudoESN, GeneratePseudoESN",
                       Description = "",
                       DefaultValue = "0",
                       NumberOfElements = 1)]
        public string PseudoESN
        {
            get
            {
                return pESN;
            }
            set
            {
                pESN = value;
            }
        }

        private byte[] bPseudoESN;

        /// <summary>
        /// Pseudo ESN
        /// </summary>
        public byte[] PseudoESNByteArray
        {
            get
            {
                return bPseudoESN;
            }
            set
            {
                bPseudoESN = value;
            }
        }

        private ProgramMEID meid = new ProgramMEID();

        

        /// <summary>
        /// Constructor
        /// </summary>
        public ProgramPseudoESN()
        {
            // Allocated here so the byte-array property does not return null before a caller
            // assigns it.
            bPseudoESN = new byte[8];
            // The phone object is shared through PhoneWrapper, so this class works on whatever
            // connection other classes have set up.
            phoneConnect = PhoneWrapper.phone;
        }


        /// <summary>
        /// Reads the Pseudo ESN from the phone
        /// </summary>
        public bool ReadPseudoESN()
        {
            // Cleared before any check, so an early false return never leaves an earlier reading
            // in the output.
            PseudoESN = "";

            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            string esn = "";
            try
            {
                // The phone writes into a local first, so PseudoESN is assigned only after the
                // call returns without throwing.
                phoneConnect.ReadPseudoESN(out esn);
            }
            catch (Exception e)
            {
                DebugMessage.Write("Error", "Exception: " + e.Message, TraceLevel.Error);
                return false;
            }

            PseudoESN = esn;
            return true;
        }


    }//End of ProgramPseudoESN Class
}//End of Namespace
