/*
 * Creates, restores and inspects QCN files for the phone held in PhoneWrapper. The test framework
 * sets the input properties, calls a method, and then reads the output properties. QCNCreateFile
 * makes the target directory, builds an upper-cased file name from FileName or from SerialNumber
 * with an optional timestamp, adds the extension if needed and asks the phone to write the file.
 * The two restore methods build or take a path, add the extension if it is missing, confirm that
 * the file exists and ask the phone to load it. GetQCNNvItemCount loads a file's item count and
 * compares it with the expected count, and every method returns false when the phone is not
 * connected.
 */
using System;
using System.IO;
using System.Diagnostics;
using QC.QMSLPhone;
using QC.QTMDotNetKernelInterface;

namespace ServiceProgramming
{    
    /// <summary>
    /// QCN Load Functions 
    /// </summary>
    [QTMTestClass]
    class QCN_Functions
    {
        /// <summary>
        /// Phone Class that maintains Connectivity 
        /// </summary>
        Phone phoneConnect;


        /// <summary>
        /// Listed in the attribute only for the FilteredQCNCreateFile test. None of the methods in
        /// this class read it.
        /// </summary>
        string nvDefFileName;
        /// <summary>
        /// Filename
        /// </summary>
        [QTMParameter(ParameterIOType.INPUT,
                       TestList = "FilteredQCNCreateFile",
                       Description = "NV Definition File name",
                       DefaultValue = "",
                       DisplayHint = DisplayHints.FILE_OPEN)]
        public string NVDefFileName
        {
            get
            {
                return nvDefFileName;
            }
            set
            {
                nvDefFileName = value;
            }
        }

        string nvFilterFileName;
        /// <summary>
        /// Filename
        /// </summary>
        [QTMParameter(ParameterIOType.INPUT,
                       TestList = "FilteredQCNCreateFile",
                       Description = "NV Filter File name",
                       DefaultValue = "",
                       DisplayHint = DisplayHints.FILE_OPEN)]
        public string NVFilterFileName
        {
            get
            {
                return nvFilterFileName;
            }
            set
            {
                nvFilterFileName = value;
            }
        }

        /// <summary>
        /// QCNCreateFile uses this as the whole name when UseSpecificFilename is true.
        /// QCNRestoreFile and GetQCNNvItemCount join it onto QCNPathFileName. It may be given with
        /// or without the extension.
        /// </summary>
        string fileName;
        /// <summary>
        /// Filename
        /// </summary>
        [QTMParameter(ParameterIOType.INPUT, 
                       TestList = "QCNCreateFile,QCNRestoreFile,GetQCNNvItemCount",
                       Description = "QCN File name",
                       DefaultValue = "",
                       NumberOfElements = 1)]
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        /// <summary>
        /// Read only when UseSpecificFilename is false. An empty value is replaced in the property
        /// itself, so the replacement is still visible after the call.
        /// </summary>
        string serialNumber;
        /// <summary>
        /// SerialNumber
        /// </summary>
        [QTMParameter(IOType = ParameterIOType.INPUT,
                       TestList = "QCNCreateFile, FilteredQCNCreateFile",
                       UnitOfMeasure = "",
                       DefaultValue = "")]
        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                serialNumber = value;
            }
        }
        
        /// <summary>
        /// Despite its name, every method treats this as a directory. QCNCreateFile creates it,
        /// QCNRestoreFile checks it with Directory.Exists, and each method appends a separator and
        /// a file name to it.
        /// </summary>
        string qcnPathFileName;
        /// <summary>
        /// FilePath
        /// </summary>
        [QTMParameter(ParameterIOType.INPUT,
                       TestList = "QCNCreateFile,QCNRestoreFile,GetQCNNvItemCount,FilteredQCNCreateFile",
                       Description = "QCN Full Path and filename",
                       DefaultValue = "",
                       NumberOfElements = 1)]
        public string QCNPathFileName
        {
            get
            {
                return qcnPathFileName;
            }
            set
            {
                qcnPathFileName = value;
            }
        }

        /// <summary>
        /// When true, FileName is used as given, and SerialNumber and AddTimestamp are ignored.
        /// </summary>
        bool useSpecificFilename;
        /// <summary>
        /// Use specific filename
        /// </summary>
        [QTMParameter(ParameterIOType.INPUT,
                       TestList = "QCNCreateFile",
                          Description = "Specify whether to use specific filename.  Setting to false will use serial number ",
                          DefaultValue = "true",
                          NumberOfElements = 1)]

        public bool UseSpecificFilename
        {
            get
            {
                return useSpecificFilename;
            }
            set
            {
                useSpecificFilename = value;
            }
        }

        /// <summary>
        /// Passed unchanged to the phone's create and restore calls. QCNRestoreFileWithFullPath
        /// takes its own SPC argument instead.
        /// </summary>
        string spc;
        /// <summary>
        /// SPC programmed in device.
        /// </summary>
        [QTMParameter(ParameterIOType.INPUT,
                       TestList = "QCNCreateFile,QCNRestoreFile",
                       Description = "SPC programmed in Device",
                       DefaultValue = "000000",
                       NumberOfElements = 1)]
        public string SPC
        {
            get
            {
                return spc;
            }
            set
            {
                spc = value;
            }
        }

        /// <summary>
        /// Has an effect only when UseSpecificFilename is false.
        /// </summary>
        bool addTimestamp;
        /// <summary>
        /// Add timestamp to filename
        /// </summary>
        [QTMParameter(ParameterIOType.INPUT,
                            TestList = "QCNCreateFile, FilteredQCNCreateFile",
                            Description = "Specify whether to add timestamp to filename.",
                            DefaultValue = "true",
                            NumberOfElements = 1)]
        public bool AddTimestamp
        {
            get
            {
                return addTimestamp;
            }
            set
            {
                addTimestamp = value;
            }
        }

        /// <summary>
        /// Used by QCNRestoreFile. QCNRestoreFileWithFullPath uses its own SkipReset parameter
        /// instead.
        /// </summary>
        bool skipReset;
        /// <summary>
        /// Skip Reset after QCN download
        /// </summary>
        [QTMParameter(ParameterIOType.INPUT,
                       TestList = "QCNCreateFile,QCNRestoreFile",
                       Description = "Specify whether to skip reset after QCN download",
                       DefaultValue = "true",
                       NumberOfElements = 1)]
        public bool SkipReset
        {
            get
            {
                return skipReset;
            }
            set
            {
                skipReset = value;
            }
        }

        /// <summary>
        /// Also seeds the count passed by ref to LoadNVsFromQCN, and then acts as the lower bound
        /// for the result. A value of 0 never fails the check.
        /// </summary>
        int expectedNVItemCount;
        /// <summary>
        /// # of NV items expected to be read from file
        /// </summary>
        [QTMParameter(ParameterIOType.INPUT,
                        TestList = "GetQCNNvItemCount",
                        Description = "number of NV Items expected in good QCN file",
                        DefaultValue = "0",
                        NumberOfElements = 1)]
        public int ExpectedNVItemCount
        {
            get
            {
                return expectedNVItemCount;
            }
            set
            {
                expectedNVItemCount = value;
            }
        }

        /// <summary>
        /// Set only when the phone reports result code 0. On any other outcome it keeps its earlier
        /// value.
        /// </summary>
        int actualNVItemCount;
        /// <summary>
        /// Number of Items read from QCN File
        /// </summary>
        [QTMParameter(ParameterIOType.OUTPUT,
                        TestList = "GetQCNNvItemCount",
                        Description = "number of NV Items read from specified QCN file",
                        DefaultValue = "0",
                        NumberOfElements = 1)]
        public int ActualNVItemCount
        {
            get
            {
                return actualNVItemCount;
            }
            set
            {
                actualNVItemCount = value;
            }
        }

        /// <summary>
        /// Holds the bare file name without the directory. It is cleared when the phone reports
        /// that the create failed.
        /// </summary>
        string fileName_Out;

        [QTMParameter(ParameterIOType.OUTPUT,
                        TestList = "QCNCreateFile, FilteredQCNCreateFile",
                        Description = "Final QCN File name",
                        DefaultValue = "",
                        NumberOfElements = 1)]
        public string FileName_Out
        {
            get
            {
                return fileName_Out;
            }
            set
            {
                fileName_Out = value;
            }
        }

        /// <summary>
        /// Overwritten with the phone's message after each create or restore call, on success as
        /// well as failure. GetQCNNvItemCount does not set it.
        /// </summary>
        string errMsg;
        /// <summary>
        /// Error Message
        /// </summary>
        [QTMParameter(IOType = ParameterIOType.OUTPUT,
                        TestList = "QCNCreateFile,QCNRestoreFile,GetQCNNvItemCount, FilteredQCNCreateFile",
                        UnitOfMeasure = "")]
        public string ErrorMsg
        {
            get
            {
                return errMsg;
            }
            set
            {
                errMsg = value;
            }
        }
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public QCN_Functions()
        {
            // Shared with the other classes that read PhoneWrapper.phone.
            phoneConnect = PhoneWrapper.phone;
        }

        #endregion

        /// <summary>
        /// Creates QCN file from the device
        /// </summary>
        public bool QCNCreateFile()
        {
            // Stays false unless the phone's create call returns true, so an exception thrown
            // before that call makes the method return false.
            bool success = false;

            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", System.Diagnostics.TraceLevel.Error);
                return false;
            }

            // Create QCNPathFileName directory
            try
            {

                // CreateDirectory does nothing if the directory already exists. If it fails, the
                // failure is only logged and the method goes on to the create step.
                System.IO.Directory.CreateDirectory(QCNPathFileName);

            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Error Creating Directory" + QCNPathFileName, TraceLevel.Error);
            }


            // Create QCN File
            try
            {
                string outputFilename = "";
                string errorMessage = "";

                if (useSpecificFilename)
                {
                    outputFilename = FileName;
                }
                else// use ESN/Serial number in filename
                {


                    if (SerialNumber == "")
                    {
                        // The default is written back into the property, so later reads of
                        // SerialNumber also see it.
                        SerialNumber = "N00000000";
                    }

                    if (AddTimestamp)
                    {
                        // Each part is zero-padded and the seconds are kept, so a time of 3/5/2026
                        // at 14:07:09 gives "_03052026140709".
                        string timestamp = "_" + System.DateTime.Now.ToString("MMddyyyyHHmmss", System.Globalization.CultureInfo.InvariantCulture);

                        outputFilename = SerialNumber + timestamp;
                    }
                    else
                    {
                        outputFilename = SerialNumber;
                    }
                }
                // Upper-casing happens before the extension test, so "unit.qcn" becomes "UNIT.QCN"
                // and gets no second extension. "N00000000" becomes "N00000000.qcn", because the
                // appended extension stays lower case.
                outputFilename = outputFilename.ToUpper();
                // Uses Contains, so a name holding ".QCN" anywhere gets no extension added.
                if (!outputFilename.Contains(".QCN")) 
                {
                        outputFilename = outputFilename + ".qcn";
                }
                // Recorded before the directory is joined, so the output holds only the name.
                FileName_Out = outputFilename;

                // The path is joined by hand with the directory separator, so QCNPathFileName
                // should not end with one.
                outputFilename = QCNPathFileName + Path.DirectorySeparatorChar + outputFilename;

                // The phone writes the file and reports its own message. That message is copied to
                // ErrorMsg whether or not the call succeeded.
                success = phoneConnect.CreateQCNFile(outputFilename, spc, out errorMessage);
                ErrorMsg = errorMessage;

                if (!success)
                {
                    DebugMessage.Write("Error", "Error Creating QCN file " + outputFilename, TraceLevel.Error);
                    DebugMessage.Write("Error", "Error Message from Phone: " + errorMessage, TraceLevel.Error);
                    FileName_Out = "";
                }
                else
                {
                    // Reading Length throws if the file is not there. The catch below logs that,
                    // but success has already been set from the phone's result.
                    FileInfo fInfo = new FileInfo(outputFilename);

                    DebugMessage.Write("Debug", "Filename: " + fInfo.FullName + 
                                                "  Size: {KB}" + fInfo.Length, 
                                                TraceLevel.Info);
                }
                
            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Error Creating QCN", TraceLevel.Error);
            }

            // False on a phone failure or an exception before the create call. Otherwise it is the
            // phone's result.
            return success;
        }//End of QCNCreateFile

        #region QCN Restore
        /// <summary>
        /// Restores device with QCN file
        /// </summary>
        public bool QCNRestoreFileWithFullPath(string fullQcnFilePath, string SPC, bool SkipReset)
        {

            // Stays false unless the phone's restore call returns true.
            bool success = false;
            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", System.Diagnostics.TraceLevel.Error);
                return false;
            }

            // Verify fullQCNFilePath
            try
            {
                // This first check takes the path as given or with the ".qcn" that the fallback
                // below adds.
                if (!System.IO.File.Exists(fullQcnFilePath) && !System.IO.File.Exists(fullQcnFilePath + ".qcn"))
                {
                    // Returns false without touching ErrorMsg, so the caller sees whatever value
                    // it held before.
                    DebugMessage.Write("Error", "QCN File" + fullQcnFilePath + " does not exist", TraceLevel.Error);
                    return false;
                }
                
            }
            catch (Exception)
            {
                // An error from the existence check is logged, and the method goes on to the
                // restore step.
                DebugMessage.Write("Error", "Error Verifying QCN File" + fullQcnFilePath, TraceLevel.Error);
            }

            // Restore phone with QCN File
            try
            {
                // Check if filename includes .qcn
                string qcnFilePath = "";
                string errMsg = "";

                qcnFilePath = fullQcnFilePath;
                // The whole path, directory included, is upper-cased. File.Exists still finds it
                // on case-insensitive file systems such as the usual Windows ones.
                qcnFilePath = qcnFilePath.ToUpper();
                if (!qcnFilePath.EndsWith(".QCN"))
                {
                    qcnFilePath = qcnFilePath + ".qcn";
                }          
                
                // Checks the exact path that will be passed to the phone, after the extension has
                // been settled.
                if (!System.IO.File.Exists(qcnFilePath))
                {
                    DebugMessage.Write("Error", "QCN File" + qcnFilePath + " does not exist", TraceLevel.Error);
                    return false;
                }

                // The SPC and SkipReset parameters hide the properties of the same names, so the
                // property values play no part here.
                success = phoneConnect.RestoreQCNFile(qcnFilePath, SPC, SkipReset, out errMsg);
                ErrorMsg = errMsg;

                if (!success)
                {
                    DebugMessage.Write("Error", "Error Restoring QCN file " + fileName, TraceLevel.Error);
                    DebugMessage.Write("Error", "Error Message from Phone: " + ErrorMsg, TraceLevel.Error);
                }

            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Error Restoring QCN", TraceLevel.Error);
            }

            return success;
        }

        public bool QCNRestoreFile()
        {
            // Stays false unless the phone's restore call returns true.
            bool success = false;

            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", System.Diagnostics.TraceLevel.Error);
                return false;
            }

            // Verify QCNPathFileName
            try
            {
                // Only the directory is checked here. The file itself is checked once its name has
                // been built.
                if (!System.IO.Directory.Exists(QCNPathFileName))
                {
                    DebugMessage.Write("Error", "QCN Directory" + QCNPathFileName + " does not exist", TraceLevel.Error);
                    return false;
                }
            }
            catch (Exception)
            {
                // An error from the directory check is logged, and the method goes on to the
                // restore step.
                DebugMessage.Write("Error", "Error Verifying Directory" + QCNPathFileName, TraceLevel.Error);
            }

            // Restore phone with QCN File
            try
            {
                // Check if filename includes .qcn
                string qcnFilePath = "";
                string errMsg = "";

                // The directory and name are joined before the extension check, which looks only
                // at the end of the path.
                qcnFilePath = QCNPathFileName + Path.DirectorySeparatorChar + FileName;
                // For example, directory "C:\qcn" and name "unit" give "C:\QCN\UNIT.qcn", and name
                // "unit.qcn" gives "C:\QCN\UNIT.QCN".
                qcnFilePath = qcnFilePath.ToUpper();
                if (!qcnFilePath.EndsWith(".QCN"))
                {
                    qcnFilePath = qcnFilePath + ".qcn";
                }

                
                // Returns false without changing ErrorMsg if the built path does not name an
                // existing file.
                if (!System.IO.File.Exists(qcnFilePath))
                {
                    DebugMessage.Write("Error", "QCN File" + qcnFilePath + " does not exist", TraceLevel.Error);
                    return false;
                }

                // Unlike the full-path variant, this passes the SPC and SkipReset property values.
                success = phoneConnect.RestoreQCNFile(qcnFilePath, SPC, SkipReset, out errMsg);
                ErrorMsg = errMsg;

                if (!success)
                {
                    DebugMessage.Write("Error", "Error Restoring QCN file " + fileName, TraceLevel.Error);
                    DebugMessage.Write("Error", "Error Message from Phone: " + ErrorMsg, TraceLevel.Error);
                }

            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Error Restoring QCN", TraceLevel.Error);
            }

            return success;
        }//End of QCNRestoreFile
        #endregion

        /// <summary>
        /// Reads the number of NV items in the QCN File
        /// </summary>
        public bool GetQCNNvItemCount()
        {
            // Starts true, unlike the other methods, and each failure below clears it.
            bool success = true;
            int qmslResult = 0;
            // The expected count goes in by ref, and the phone replaces it with the count it read.
            int nvItemCount = expectedNVItemCount;
            string fullName = "";

            if (!phoneConnect.IsPhoneConnected())
            {
                // Logged at Verbose level, as are the other messages in this method, unlike the
                // Error level used elsewhere in this class.
                DebugMessage.Write("Error", "Phone not connected", System.Diagnostics.TraceLevel.Verbose);
                return false;
            }

            // Like the other steps, the extension check ignores case; the FileName property keeps
            // its value.
            string qcnFileName = FileName;
            // The case-insensitive test means "unit.QCN" and "unit.qcn" both pass unchanged, while
            // "unit" becomes "unit.qcn".
            if (!qcnFileName.ToUpper().Contains(".QCN"))
            {
                qcnFileName = qcnFileName + ".qcn";
            }

            // Unlike the restore methods, this path is not upper-cased and is not checked for
            // existence first. A missing file shows up through the phone's result code or an
            // exception.
            fullName = QCNPathFileName + Path.DirectorySeparatorChar + qcnFileName;

            
            try
            {
                // A result of 0 means success. Any other value is cast to
                // Phone.QMSL_NV_RESULT_CODE only to name it in the log.
                phoneConnect.LoadNVsFromQCN(fullName, ref nvItemCount, out qmslResult);

                if (qmslResult != 0)
                {
                    DebugMessage.Write("Error", "Error Reading QCN file " + fullName, TraceLevel.Verbose);
                    DebugMessage.Write("Error", "QMSL Error " + 
                        ((Phone.QMSL_NV_RESULT_CODE)qmslResult).ToString(),
                        TraceLevel.Verbose);
                    success = false;
                }
                else
                {
                    ActualNVItemCount = nvItemCount;
                    // Only a shortfall fails. For example, with 120 expected, a count of 118
                    // returns false, while 120 or 125 passes.
                    if (ActualNVItemCount < ExpectedNVItemCount)
                    {
                        DebugMessage.Write("Error", "Error number items in QCN file less than expected.", TraceLevel.Verbose);
                        DebugMessage.Write("Error", "Expected: " + expectedNVItemCount.ToString() + " Actual: " + ActualNVItemCount.ToString(), TraceLevel.Verbose);
                        success = false;
                    }    
                }


            }
            catch (Exception)
            {
                // Any exception from the load or the comparison makes the method return false.
                DebugMessage.Write("Error", "Exception Readin QCN File NV Item Count", TraceLevel.Verbose);
                success = false;
            }

            return success;
        }//End of GetQCNNvItemCount

    }//End of QCN_Functions Class
}//End of Namespace
