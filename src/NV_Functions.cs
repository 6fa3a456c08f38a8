using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using QC.QMSLPhone;
using QC.QTMDotNetKernelInterface;

namespace ServiceProgramming
{
    /// <summary>
    /// Kernel test class to access nv items. 
    /// </summary>
    [QTMTestClass]
    internal class NV_Functions
    {
        private readonly Phone phoneConnect; //phone object from infrastructure
        private Utilities util;

        private int nvID;
        private string nvInputValue;
        private string nvType;
        private string nvOutputValue;
        private int nvNumBytes;
        private bool nvEfsSync;
        private int efsSyncTimeout;

        #region Object's Properties

        [QTMParameter(ParameterIOType.In, TestList = "NV_WriteItem, NV_ReadItem", Description = "ID of NV item", DefaultValue = "", NumberOfElements = 1)]
        public int NV_ID
        {
            get { return nvID; }
            set { nvID = value; }
        }

        [QTMParameter(ParameterIOType.In, TestList = "NV_WriteItem", Description = "NV Value to Write in Hex", DefaultValue = "", NumberOfElements = 1)]
        public string NV_InputValue
        {
            get { return nvInputValue; }
            set { nvInputValue = value; }
        }

        [QTMParameter(IOType = ParameterIOType.In, TestList = "NV_WriteItem, NV_ReadItem", DisplayHint = DisplayHints.DropDownList,
            Description = "NV Item Type ", Constraints = "Hex;Char;")]
        public string NV_Type
        {
            get { return nvType; }
            set { nvType = value; }
        }

        [QTMParameter(ParameterIOType.Out, TestList = "NV_ReadItem",
                Description = "NV Value Read in Hex", DefaultValue = "", NumberOfElements = 1)]
        public string NV_OutputValue
        {
            get { return nvOutputValue; }
            set { nvOutputValue = value; }
        }

        [QTMParameter(ParameterIOType.In, TestList = "NV_ReadItem", Description = "Number of NV bytes to read",
                DefaultValue = "", NumberOfElements = 1)]
        public int NV_NumBytes
        {
            get { return nvNumBytes; }
            set { nvNumBytes = value; }
        }

        [QTMParameter(ParameterIOType.In, TestList = "NV_WriteItem", Description = "Perform EFS Sync after write?", DefaultValue = "False", NumberOfElements = 1)]
        public bool EFS_Sync
        {
            get { return nvEfsSync; }
            set { nvEfsSync = value; }
        }

        [QTMParameter(ParameterIOType.In, TestList = "NV_WriteItem, NV_EFSSync", Description = "EFS Sync Timeout", DefaultValue = "10", NumberOfElements = 1)]
        public int EFS_SyncTimeout
        {
            get { return efsSyncTimeout; }
            set { efsSyncTimeout = value; }
        }
        #endregion

        public NV_Functions()
        {
            this.phoneConnect = PhoneWrapper.phone;
            this.util = new Utilities();
        }

        #region Phone in Boot mode
        /// <summary>
        /// Inputs: NV_ID, NV_InputValue, NV_Type
        /// Writes a value to a specified NV Item.
        /// Optionally performs an EFS Sync after writing the value.
        /// </summary>
        public bool NV_WriteItem()
        {
            // Defaults to true and changes only when an exception is caught, so a write that
            // completes without throwing always reports success.
            bool nvWriteResult = true;
            // Sized to the input's character count; hex mode sizes it again to the value's bytes.
            byte[] output = new byte[NV_InputValue.Length];
            byte[] conversion;

            // Test NV Write Functionality
            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Verbose);
                return false;
            }

            try
            {
                // Only the exact string "Char" selects character mode; any other type, including
                // null, is handled as hex.
                if (nvType == "Char")
                {
                    char[] inputChars = nvInputValue.ToCharArray();

                    for (int j = 0; j < inputChars.Length; j++)
                    {
                            // Each character becomes one byte, so characters above 255 throw here
                            // and the write reports failure.
                            output[j] = Convert.ToByte(inputChars[j]);
                    }
                }
                else
                {
                    // Everything up to and including the first 'x' is dropped, so "0x1A2B" becomes
                    // "1A2B"; a lowercase x anywhere else in the value also cuts the prefix.
                    if (NV_InputValue.Contains("x"))
                    {
                        int position = NV_InputValue.IndexOf('x');
                        // Changes the public property, so the caller sees the value without its
                        // prefix after the call.
                        NV_InputValue = NV_InputValue.Substring(position + 1);
                    }
                    // An odd digit count gets one more, zero, digit so that every digit is used.
                    conversion = util.ConvertStringToByteArray(nvInputValue, nvInputValue.Length + nvInputValue.Length % 2);

                    if (conversion.Length > 1)
                    {
                        int j = 0;
                        output = new byte[conversion.Length / 2];

                        // Takes digits in pairs with the second digit of each pair as the high
                        // nibble.
                        for (int i = 0; i < (conversion.Length - 1); i += 2)
                        {

                            // Example: conversion {1,2} gives 0x21, so the nibble order depends on
                            // what ConvertStringToByteArray returns.
                            output[j] = (byte)((conversion[i + 1] << 4));
                            output[j] += conversion[i];
                            j = j + 1;
                        }
                    }
                    else
                    {
                        // An empty value is written as the empty conversion.
                        output = conversion;
                    }
                }
                // The length is cast to short, so buffers longer than 32767 bytes would wrap.
                phoneConnect.NVWrite((nv_items_enum_type)nvID, output, (short)output.Length);

                if (EFS_Sync)
                {
                    phoneConnect.EFS_SyncWithWait(efsSyncTimeout);
                }
            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Exception Writing NV_ID " + NV_ID.ToString(), TraceLevel.Verbose);
                nvWriteResult = false;
            }

            return nvWriteResult;
        }

        /// <summary>
        /// Inputs: NV_ID, NV_Type
        /// Outputs: NV_OutputValue
        /// Reads a specified NV Item and returns its value.
        /// </summary>
        public bool NV_ReadItem()
        {
            bool nvReadResult = true;
            // Every read asks for a fixed 128 bytes, whatever NV_NumBytes says.
            byte[] outputval = new byte[128];

            // Test NV Read Functionality
            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Verbose);
                return false;
            }

            try
            {
                phoneConnect.NVRead((nv_items_enum_type)NV_ID, outputval, 128);

                NV_OutputValue = "";
                
                if (nvType == "Char")
                {
                    for (int count = 0; count <= (outputval.Length - 1); count++)
                    {
                        // In Char mode all 128 bytes are turned into characters, and only leading
                        // and trailing NULs are trimmed afterwards.
                        NV_OutputValue += Convert.ToChar(outputval[count]);
                    }
                    NV_OutputValue = NV_OutputValue.Trim(new char[] { '\0' });

                }
                else
                {
                    string hexString = "";
                    byte[] reversedBytes = new byte[outputval.Length];

                    // Copies the first nvNumBytes bytes in reverse order into reversedBytes, so the
                    // hex string shows the last byte read first, e.g. {0x34,0x12} gives "0x1234".
                    // Values above 128 throw and report failure.
                    for (int i = nvNumBytes - 1, j = 0; i >= 0; i--, j++)
                    {
                        reversedBytes[j] = outputval[i];
                    }
                    util.ConvertByteArrayToHexString(reversedBytes, nvNumBytes, out hexString);
                    NV_OutputValue = "0x";
                    NV_OutputValue += hexString;
                }

                // In hex mode the output always starts with "0x", so this branch only fails an
                // all-NUL Char read.
                if(string.IsNullOrEmpty(NV_OutputValue))
                {
                    DebugMessage.Write("Error", "Error Reading NV_ID " + NV_ID.ToString(), TraceLevel.Verbose);
                    nvReadResult = false;
                }
                else
                {
                    nvReadResult = true;
                }

            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Exception Reading NV_ID " + NV_ID.ToString(), TraceLevel.Verbose);
                nvReadResult = false;
            }

            return nvReadResult;
        }

        /// <summary>
        /// Optional parameters: EFS_SyncTimeout
        /// Performs EFS Sync
        /// </summary>
        public bool NV_EFSSync()
        {
            bool efsSyncResult = true;

            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Verbose);
                return false;
            }

            try
            {
                // EFS_SyncTimeout is passed through unchanged; its default comes only from the
                // parameter attribute.
                phoneConnect.EFS_SyncWithWait(efsSyncTimeout);
            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Exception perfroming EFS Sync ", TraceLevel.Verbose);
                efsSyncResult = false;
            }

            return efsSyncResult;

        }
        #endregion
    }
}
