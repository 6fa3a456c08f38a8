using System;
using QC.QTMDotNetKernelInterface;
using QC.QMSLPhone;
using System.Diagnostics;
using System.IO;


namespace ServiceProgramming
{
    /// <summary>
    /// This Class is for reading the AMSS SW Version and 
    /// Compile Date.
    /// 
    /// </summary>
    [QTMTestClass]
    class GetAmssVersion
    {

        private Phone phoneConnect;   // Handle to phone connection from QMSL        
        private Utilities util;       // File i/o functions

        private string swVersion;
        [QTMParameter(ParameterIOType = ParameterIOType.Out, TestList = "GetVersion",
            Description = "AMSS Version",
            NumberOfElements = 1,
            DefaultValue = ""
            )]
        public string SW_Version
        {
            get { return swVersion; }
            set { swVersion = value; }
        }

        private string compileDate;
        [QTMParameter(ParameterIOType = ParameterIOType.Out, TestList = "GetVersion",
            Description = "Compile Date",
            NumberOfElements = 1,
            DefaultValue = ""
            )]
        public string CompileDate
        {
            get { return compileDate; }
            set { compileDate = value; }
        }

        #region Constructor
        /// <summary>
        /// Constructor initializes connection to phone and file utility object
        /// </summary>
        public GetAmssVersion()
        {
            phoneConnect = PhoneWrapper.phone;
            util = new Utilities();
        }
        #endregion

        #region AMSS Version Commands

        /// <summary>
        /// This Testcase allows Reading AMSS Version.
        /// </summary>
        /// <returns>True if successful</returns> 
        public bool GetVersion()
        {
            //check if phone is connected before trying to query it
            if (phoneConnect.IsPhoneConnected() == false)
            {
                // A disconnected phone fails here before any query, leaving SW_Version and
                // CompileDate unchanged from the previous run.
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Verbose);
                return false;
            }

            try
            {
                String amssRelease, compileStr;                
                // Both outputs are assigned only after the call returns, so a throwing call never
                // leaves the two properties half-updated.
                phoneConnect.GetPhoneVersionInfo(out amssRelease, out compileStr);

                SW_Version = amssRelease;
                CompileDate = compileStr;
            }

            
            catch (Exception)
            {
                // The exception detail is dropped; only this fixed message is logged.
                DebugMessage.Write("Error", "Error reading AMSS Version ", TraceLevel.Verbose);
                return false;
            }
            return true;
        }  // end GetVersion


        #endregion
    }
}
