/*
 * Moves PRL files between a folder on the host and the connected phone, and reads a PRL file's
 * version number from its header. All three operations build the file path by joining
 * PRLPathFileName, which is used as a folder, with FileName, so both properties must be set before
 * a call. ReadPRLVersion works on the file alone. PRLUploadFile and PRLDownloadFile first require
 * a connected phone, then pass the path, SPC and NAM index to the phone object and copy its
 * message text into ErrorMsg. Each operation reports its outcome as a bool and logs failures
 * through DebugMessage.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using QC.QTMDotNetKernelInterface;
using QC.QMSLPhone;

namespace ServiceProgramming
{
    /// <summary>
    /// Kernel test class to download and upload a prl file.  
    /// </summary>
    [QTMTestClass]
    internal class PRL_Functions
    {
        /// <summary>
        /// Captured once in the constructor, so it holds whatever phone PhoneWrapper held at that
        /// moment and every later call uses that same instance.
        /// </summary>
        private readonly Phone phoneConnect;		//phone object from infrastructure

        private string fileName;
        /// <summary>
        /// Used as a folder: it is joined with FileName, created by PRLUploadFile and checked with
        /// Directory.Exists by PRLDownloadFile.
        /// </summary>
        private string prlPathFileName;
        private string spc;
        private int prlNamIndex;
        /// <summary>
        /// Backing field of ErrorMsg. The upload and download methods declare a local errMsg of the
        /// same name that hides it, so the phone's text reaches this field only through the
        /// ErrorMsg setter.
        /// </summary>
        private string errMsg;
        /// <summary>
        /// Set only when a version read succeeds; a failed read leaves the value from an earlier
        /// call.
        /// </summary>
        private int prlVersion;

        # region object properties

        [QTMParameter(ParameterIOType.In, TestList="PRLUploadFile,PRLDownloadFile,ReadPRLVersion", Description = "PRL File name",DefaultValue = "",NumberOfElements = 1)]
        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        [QTMParameter(ParameterIOType.In, TestList = "PRLUploadFile,PRLDownloadFile,ReadPRLVersion", Description = "PRL Full Path and filename", DefaultValue = "", NumberOfElements = 1)]
        public string PRLPathFileName
        {
            get { return this.prlPathFileName; }
            set { this.prlPathFileName = value; }
        }

        [QTMParameter(ParameterIOType.In, TestList = "PRLUploadFile,PRLDownloadFile", Description = "SPC programmed in Device", DefaultValue = "000000", NumberOfElements = 1)]
        public string SPC 
        {
            get { return this.spc; }
            set { this.spc = value; }
        }

        [QTMParameter(ParameterIOType.In, TestList = "PRLUploadFile,PRLDownloadFile", Description = "Index of PRL NAM to work with", DefaultValue = "0", NumberOfElements = 1)]
        public int PRL_NAM_Index
        {
            get { return this.prlNamIndex; }
            set { this.prlNamIndex = value; }
        }

        [QTMParameter(IOType = ParameterIOType.Out, TestList = "PRLUploadFile,PRLDownloadFile",UnitOfMeasure = "")]
        public string ErrorMsg
        {
            get { return this.errMsg; }
            set { this.errMsg = value; }
        }

        [QTMParameter(IOType = ParameterIOType.Out, TestList = "ReadPRLVersion", UnitOfMeasure = "")]
        public int PRLVersion
        {
            get { return this.prlVersion; }
            set { this.prlVersion = value; }
        }
        #endregion

        #region phone online

        public PRL_Functions()
        {
            this.phoneConnect = PhoneWrapper.phone;
        }

        public bool ReadPRLVersion()
        {
            string prlFileName;
            BinaryReader objBinaryReaderPRL = null;

            try
            {
                // The folder and file name are joined with the directory separator, so a folder
                // path that already ends in one gives a doubled separator.
                prlFileName = PRLPathFileName + Path.DirectorySeparatorChar + FileName;

                if (File.Exists(prlFileName))
                {
                    // File.Open with FileMode.Open fails if the file is gone after the Exists
                    // check; that exception is caught below and the method returns false.
                    objBinaryReaderPRL = new BinaryReader(File.Open(prlFileName, FileMode.Open));
                    StringBuilder sb = new StringBuilder();
                    int i;

                    //Skip first 2 bytes
                    objBinaryReaderPRL.ReadBytes(2);
                    //read 2 byte PRL version
                    for (i = 0; i < 2; i++)
                    {
                        // ReadByte throws EndOfStreamException on a file shorter than four bytes,
                        // and the catch turns that into a false result.
                        int b = objBinaryReaderPRL.ReadByte();
                        sb.Append(b.ToString("X2"));
                    }
                    // The two bytes are taken high byte first, so bytes 0x01 and 0x2C give "012C",
                    // which parses to 300.
                    PRLVersion = int.Parse(sb.ToString(), System.Globalization.NumberStyles.HexNumber);

                }
                else
                {
                    DebugMessage.Write("Error", "Error Reading PRL Version File does not exist");
                    return false;
                }
            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Error Reading PRL Version " + PRLPathFileName, TraceLevel.Error);
                return false;
            }
            finally
            {
                // The reader is null when the file is missing or File.Open threw; closing the
                // reader also closes the file stream it wraps.
                if (objBinaryReaderPRL != null)
                {
                    objBinaryReaderPRL.Close();
                }
            }

            return true;
        }

        public bool PRLUploadFile()
        {
            bool Result = false;

            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            try
            {
                // CreateDirectory creates every missing folder in the path and does nothing when
                // the folder already exists; a failure here is only logged, and the backup is
                // still attempted.
                Directory.CreateDirectory(PRLPathFileName);
            }
            catch(Exception)
            {
                DebugMessage.Write("Error", "Error Creating Directory" + PRLPathFileName, TraceLevel.Error);
            }


            try
            {
                string filepath;
                string errMsg = "";

                filepath = PRLPathFileName + Path.DirectorySeparatorChar + FileName;
                // Upper-casing the whole path lets the extension test below match ".prl" in any
                // case, e.g. "a.Prl" becomes "A.PRL" and gains no second extension.
                filepath = filepath.ToUpper();
                // Only a path that ends in ".PRL" keeps its name as given, so a folder named
                // "x.prl" still gets the extension added to the file.
                if( !filepath.EndsWith(".PRL"))
                {
                    filepath += ".prl";
                }
                
                // Result comes from the phone call, and errMsg carries the phone's text whether
                // the call succeeds or fails.
                Result = phoneConnect.BackupPRLFile(filepath, SPC, PRL_NAM_Index, out errMsg);
                ErrorMsg = errMsg;
                # region fail message
                if (Result == false)
                {
                    // The log uses the fileName field as given, not the upper-cased path.
                    DebugMessage.Write("Error", "Error Creating PRL file " + fileName,TraceLevel.Error);
                    DebugMessage.Write("Error", "Error Message from Phone: " + ErrorMsg, TraceLevel.Error);
                }
                # endregion fail message
            }
            catch (Exception)
            {
                // An exception thrown before or inside BackupPRLFile leaves Result false, so the
                // method returns false.
                DebugMessage.Write("Error", "Error Creating PRL", TraceLevel.Error);
            }

            return Result;
        }

        public bool PRLDownloadFile()
        {
            bool Result = false;

            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            try
            {
                // Unlike the upload, this method never creates the folder: a missing folder ends
                // the call with false.
                if ( !Directory.Exists(PRLPathFileName) )
                {
                    DebugMessage.Write("Error", "PRL Directory" + PRLPathFileName + " does not exist", TraceLevel.Error);
                    return false;
                }

            }
            catch (Exception)
            {
                // If the check itself throws, the failure is only logged and the file checks below
                // still run.
                DebugMessage.Write("Error", "Error Verifying Directory" + PRLPathFileName, TraceLevel.Error);
            }


            try
            {
                string errMsg ="";
                string filepath;

                filepath = PRLPathFileName + Path.DirectorySeparatorChar + FileName;
                filepath = filepath.ToUpper();
                // Contains looks for ".PRL" anywhere in the upper-cased path, including the folder
                // part, and adds no extension the way the upload does.
                if( !filepath.Contains(".PRL"))
                {
                    DebugMessage.Write("Error", "File type must be .prl", TraceLevel.Error);
                    return false;
                }
                // File.Exists receives the upper-cased path, which finds the file on a
                // case-insensitive file system such as the Windows default.
                if( !File.Exists(filepath))
                {
                    DebugMessage.Write("Error", "PRL File" + filepath +" does not exist", TraceLevel.Error);
                    return false;
                    
                }

                // errMsg receives the phone's text and is copied to ErrorMsg on success and on
                // failure.
                Result = phoneConnect.RestorePRLFile(filepath, SPC, PRL_NAM_Index, out errMsg);
                ErrorMsg = errMsg;
                # region fail message
                if (Result == false)
                {
                    DebugMessage.Write("Error", "Error Restoring PRL file " + fileName, TraceLevel.Error);
                    DebugMessage.Write("Error", "Error Message from Phone: " + ErrorMsg, TraceLevel.Error);
                }
                # endregion fail message
            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Error Restoring PRL", TraceLevel.Error);
            }

            return Result;
        }
        #endregion
    }
}
