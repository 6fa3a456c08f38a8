using System;
using QC.QTMDotNetKernelInterface;
using QC.QMSLPhone;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace ServiceProgramming
{
    /// <summary>
    /// This Class allows You to create, remove, view, read, write, and delete EFS files 
    /// from Phone
    /// </summary>
    [QTMTestClass]
    class EFS_Functions
    {
        private Phone phoneConnect;   // Handle to phone connection from QMSL        
        private Utilities util;       // File i/o functions


        
        // This variable tracks the working directory on EFS in conjunction with the Set/Get Directory
        // methods
        private String dirName;  //Directory for working directory (EFS Security not bypassed on device)
        [QTMParameter(ParameterIOType = ParameterIOType.In,
                    TestList = "EFSCreateDirectory,EFSRemoveDirectory,EFSRemoveTree,EFSVerifyDirectory",
                    Description = "Directory name",
                    NumberOfElements = 1,
                    DefaultValue = ""
            )]
        public String DirectoryName
        {
            get { return dirName; }
            set { dirName = value; }
        }  // Sets / Gets directory for Set/Get Directory




        // This variable tracks the working file name on EFS in conjunction with the Write/Read/Delete File
        // methods
        private String fileName;
        [QTMParameter(ParameterIOType = ParameterIOType.In,
                    TestList = "EFSWriteFile,EFSDeleteFile",
                    Description = "File name",
                    NumberOfElements = 1,
            DefaultValue = ""
            )]
        public String FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }   // Sets / Gets File name for Write/Read/Delete


        private String efsPathFileName;
        [QTMParameter(ParameterIOType = ParameterIOType.In,
                    TestList = "EFSReadFile, EFSWriteFile,EFS_Get_NvItem,EFS_Put_NvItem",
                    Description = "EFS Full Path and filename",
                    NumberOfElements = 1,
                    DefaultValue = ""
            )]
        public String EFSPathFileName
        {
            get { return efsPathFileName; }
            set { efsPathFileName = value; }
        } //Sets or Gets Full Path and name for file on EFS for Read / Write


        // This variable tracks the local path and file name in conjunction with Read function
        private String localPathFileName;
        [QTMParameter(ParameterIOType = ParameterIOType.In,
                    TestList = "EFSReadFile, EFS_Put_NvItem,EFS_Get_NvItem",
                    Description = "Local File name to save EFS file to",
                    DisplayHint = DisplayHints.FilePath,
                    DefaultValue = "C:\\"
            )]
        public String LocalPathFileName
        {
            get { return localPathFileName; }
            set { localPathFileName = value; }
        } //Stores full path to Local File for EFS Read Function

        // This variable tracks the length of the EFS Nv Item being created for 
        // EFS_Get_NvItem.
        private byte efsFileLen;
        /// <summary>
        /// Byte-sized length that is passed straight to EFS_Get_ItemFile; the default is 4 bytes.
        /// </summary>
        [QTMParameter(ParameterIOType = ParameterIOType.In,
                    TestList = "EFS_Get_NvItem",
                    Description = "Number of bytes for EFS NV Item",
                    NumberOfElements = 1,
                    DefaultValue = "4"
            )]
        public byte EfsFileLength
        {
            get { return efsFileLen; }
            set { efsFileLen = value; }
        }

        // Used by Directory methods to control logic flow.
        private bool invertLogic;
        /// <summary>
        /// When true, EFSVerifyDirectory passes only if the directory check fails.
        /// </summary>
        [QTMParameter(ParameterIOType = ParameterIOType.In, 
                    TestList="EFSVerifyDirectory",
                    Description = "Invert Logic used.  True = Invert, False = No Invert.  Flag defining if Pass or Fail returned if directry exists or not",
                    NumberOfElements = 1,
                    DefaultValue = "False"
            )]
        public bool InvertLogic
        {
            get { return invertLogic; }
            set { invertLogic = value; }
        }  // For controlling flow for directory verification Functions

        // This variable stores path where Golden Backup of EFS
        // will be stored after creation of Golden EFS backup
        private string efsGoldFile;
        [QTMParameter(ParameterIOType = ParameterIOType.In,
                    TestList = "EfsCreateGoldenBackup",
                    Description = "File path where to store Golden EFS copy",
                    DefaultValue = "C:\\Talvavan\\"
            )]
        public string EFS_GoldenBackup
        {
            get { return efsGoldFile; }
            set { efsGoldFile = value; }
        }

        // Stores the checksum for a file which can be used to compare when reverting from EFS
        private String fileCheckSum;
        [QTMParameter(ParameterIOType = ParameterIOType.Out,
                    TestList = "EFSReadFile",
                    Description = "Checksum of file read from EFS",
                    NumberOfElements = 1
            )]
        public String FileCheckSum
        {
            get { return fileCheckSum; }
            set { fileCheckSum = value; }
        }

        #region Constructor
        /// <summary>
        /// Constructor initializes connection to phone and file utility object
        /// </summary>
        public EFS_Functions()
        {
            // All instances share the single PhoneWrapper connection; the phone is not opened
            // here.
            phoneConnect = PhoneWrapper.phone;
            util = new Utilities();
        }
        #endregion

        #region Directory Testcases

        /// <summary>
        /// This Testcase allows directory creation.
        /// </summary>
        /// <returns>True if successful</returns> 
        public bool EFSCreateDirectory()
        {
            bool result = true;      //test has passed

            //check if phone is connected before trying to query it
            if (phoneConnect.IsPhoneConnected() == false)
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Verbose);
                return false;
            }

            try
            {
                phoneConnect.EFSCreateDirectory(DirectoryName);
            }
            catch (Exception err)
            {
                DebugMessage.Write("Error", "Exception Creating EFS Directory. " + err.Message, TraceLevel.Verbose);
                result = false;
            }

            return result;
        }  // end EFSCreateDirectory


        public bool EFSRemoveTree()
        {
            bool result = true;      //test has passed

            //check if phone is connected before trying to query it
            if (phoneConnect.IsPhoneConnected() == false)
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Verbose);
                return false;
            }

            try
            {
                phoneConnect.EFSRemoveTree(DirectoryName);
            }
            catch (Exception err)
            {
                DebugMessage.Write("Error", "Exception Deleting EFS Tree. " + err.Message, TraceLevel.Verbose);
                result = false;
            }

            return result;
        }  //end EFSRemoveTree

        /// <summary>
        /// This Testcase allows directory deletion.
        /// </summary>
        /// <returns>True if successful</returns> 
        public bool EFSRemoveDirectory()
        {
            bool result = true;      //test has passed

            //check if phone is connected before trying to query it
            if (phoneConnect.IsPhoneConnected() == false)
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Verbose);
                return false;
            }

            try
            {
                phoneConnect.EFSRemoveDirectory(DirectoryName);
            }
            catch (Exception err)
            {
                DebugMessage.Write("Error", "Exception Deleting EFS Directory. " + err.Message, TraceLevel.Verbose);
                result = false;
            }

            return result;
        }  // end EFSRemoveDirectory

        /// <summary>
        /// This Testcase verifies that a Directory exists or not
        /// If successful, Directory exists.  
        /// The method built to allow an expectation that the 
        /// directory doesn't exist as well.
        /// This method says an exist is a pass.
        /// If InvertLogic = true, the method simply inverts the logic.
        /// </summary>
        /// <returns>True if successful</returns> 
        public bool EFSVerifyDirectory()
        {
            bool result = true;      //test has passed

            //check if phone is connected before trying to query it
            if (phoneConnect.IsPhoneConnected() == false)
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Verbose);
                return false;
            }

            try
            {
                phoneConnect.EFSVerifyDirectory(DirectoryName);
            }
            catch (Exception err)
            {
                DebugMessage.Write("Error", "Exception Verifying EFS Directory. " + err.Message, TraceLevel.Verbose);
                result = false;
            }

            // result is true only when EFSVerifyDirectory did not throw. Any exception counts as
            // "directory missing", including one unrelated to existence.
            if (InvertLogic == false)
            {
                if (result == false)
                    DebugMessage.Write("Error", "EFS Directory " + DirectoryName + " does not exists", TraceLevel.Verbose);
            }
            else  //invert logic
            {
                // When inverted, any exception from the check becomes a pass, so a communication
                // failure looks like a directory that is absent.
                result = !result; //switch logic
                if (result == false)
                {
                    DebugMessage.Write("Error", "Inverted Logic used:", TraceLevel.Verbose);
                    DebugMessage.Write("Error", "EFS Directory " + DirectoryName + " still exists and wasn't expected to", TraceLevel.Verbose);
                }
            }

            return result;
        }  // end EFSVerifyDirectroy


        #endregion

        #region File Testcases
        /// <summary>
        /// This Testcase reads a file from EFS and saves it to local hard drive.  
        /// The names and paths need to be provided.
        /// </summary>
        /// <returns>True if read is successful</returns> 
        public bool EFSReadFile()
        {
            //check if phone is connected before trying to query it
            if (phoneConnect.IsPhoneConnected() == false)
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }


            try
            {
                // The local destination comes first and the EFS source second, the reverse of
                // EFSWriteFile.
                phoneConnect.EFSReadFile(LocalPathFileName, EFSPathFileName);
            }
            catch (Exception err)
            {
                DebugMessage.Write("Error", "Exception Writing EFS. " + err.Message, TraceLevel.Error);
                return false;
            }

            // The existence check only proves a file is at the local path; a file left there by an
            // earlier run also passes.
            if (File.Exists(LocalPathFileName) == false)
            {
                DebugMessage.Write("Error", "File " + LocalPathFileName + " does not exist.", TraceLevel.Error);
                return false;
            }

            // Generate Checksum on file
            string sCheckSum;
            // The checksum is taken from the local copy and exposed through FileCheckSum for
            // comparison in later steps.
            util.GetFileChecksum(LocalPathFileName, out sCheckSum);

            // Sets checksum string to FileCheckSum for accessor
            FileCheckSum = sCheckSum;

            return true;
        }  // end EFSReadFile                       

        /// <summary>
        /// This Testcase writes a file from PC into the Device using 
        /// EFS.
        /// The names and paths need to be provided.
        /// </summary>
        /// <returns>True if write is successful</returns> 
        public bool EFSWriteFile()
        {
            bool result = true;

            //check if phone is connected before trying to query it
            if (phoneConnect.IsPhoneConnected() == false)
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            try
            {
                // FileName is a local PC path here, while EFSDeleteFile passes the same field as
                // an EFS path.
                if (File.Exists(FileName) == false)
                {
                    DebugMessage.Write("Error", "EFS File" + FileName + " does not exist", TraceLevel.Error);
                    return false;
                }

                phoneConnect.EFSWriteFile(FileName, EFSPathFileName);
            }
            catch (Exception err)
            {
                DebugMessage.Write("Error", "Exception Writing EFS. " + err.Message, TraceLevel.Error);
                result = false;
            }

            return result;
        }   // end EFSWriteFile                

        /// <summary>
        /// This Testcase deletes a file from EFS.
        /// The names and paths need to be provided.
        /// </summary>
        /// <returns>True if delete is successful</returns> 
        public bool EFSDeleteFile()
        {

            bool result = true;      //test has passed


            //check if phone is connected before trying to query it
            if (phoneConnect.IsPhoneConnected() == false)
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            try
            {
                // This uses the fileName field rather than EFSPathFileName.
                phoneConnect.EFSDeleteFile(fileName);
            }
            catch (Exception err)
            {
                DebugMessage.Write("Error", "Exception Deleting EFS. " + err.Message, TraceLevel.Error);
                result = false;
            }

            return result;
        }                // end EFSDeleteFile

        #endregion

        #region Efs NV Testcases

        /// <summary>
        /// This testcase reads Nv Items from QCN file and saves it to Efs.
        /// The file names need to be provided as parameters.
        /// </summary>
        /// <returns>True if write is successful</returns> 
        public bool EFS_Get_NvItem()
        {
            //check if phone is connected before trying to query it
            if (phoneConnect.IsPhoneConnected() == false)
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            try
            {
                // EfsFileLength is a byte, so the requested item size is limited to 0..255 bytes.
                phoneConnect.EFS_Get_ItemFile(LocalPathFileName, EFSPathFileName, EfsFileLength);
            }
            catch (Exception err)
            {
                DebugMessage.Write("Error", "Exception getting EFS NV Item. " + err.Message, TraceLevel.Error);
                return false;
            }

            // Checked after the get, as in EFSReadFile, because the call can return without
            // writing the local file.
            if (File.Exists(LocalPathFileName) == false)
            {
                DebugMessage.Write("Error", "File " + LocalPathFileName + " does not exist.", TraceLevel.Error);
                return false;
            }

            // Generate Checksum on file
            string sCheckSum;
            util.GetFileChecksum(LocalPathFileName, out sCheckSum);

            // Sets checksum string to FileCheckSum for accessor
            FileCheckSum = sCheckSum;

            return true;
        } // end EFS_Get_NvItem 

        /// <summary>
        /// This Testcase writes / updates Nv Item into phone
        /// using the file specified.
        /// </summary>
        /// <returns>True if write is successful</returns>
        public bool EFS_Put_NvItem()
        {
            bool result = true;

            //check if phone is connected before trying to query it
            if (phoneConnect.IsPhoneConnected() == false)
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            try
            {
                if (File.Exists(LocalPathFileName) == false)
                {
                    DebugMessage.Write("Error", "EFS NV Item File" + LocalPathFileName + " does not exist", TraceLevel.Error);
                    return false;
                }

                phoneConnect.EFS_Put_ItemFile(LocalPathFileName, EFSPathFileName);
            }
            catch (Exception err)
            {
                DebugMessage.Write("Error", "Exception putting EFS NV Item. " + err.Message, TraceLevel.Error);
                result = false;
            }

            return result;
        } // end EFS_Put_NvItem
        #endregion

        #region Golden Backup

        /// <summary>
        /// This TestCase creates a golden backup of EFS
        /// </summary>
        /// <returns>True if operation is successful</returns>
        public bool EfsCreateGoldenBackup()
        {
            // Zero means success; any other value is a failure code, and 1 gets extra explanation
            // below.
            Int64 backupResult = 0;
            // Check if phone is connected before trying to query it
            if (phoneConnect.IsPhoneConnected() == false)
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }
            // This call is not in a try block, so an exception from it propagates to the caller
            // instead of returning false.
            phoneConnect.EFS_Make_GoldenCopy(EFS_GoldenBackup, ref backupResult);
            // This message is written before the result is checked, so it also appears when the
            // backup failed.
            DebugMessage.Write("Debug", "Created Golden Backup", TraceLevel.Verbose);
            // Check result of golden copy command
            if (backupResult != 0)
            {
                DebugMessage.Write("Error", "Error creating Golden Backup.  Error Code = " + backupResult, TraceLevel.Error);
                if (backupResult == 1)
                {
                    DebugMessage.Write("Error", "Operation not permitted.", TraceLevel.Error);
                    DebugMessage.Write("Error", "Either operation has been performed before on this device, or Image does not allow it.", TraceLevel.Error);
                    DebugMessage.Write("Error", "Can only be used to create a backup one time over the life of the device", TraceLevel.Error);
                }
                return false;                
            }
                
            return true;
        }
        #endregion

        #region Mbn Configuration Commands
        /// <summary>
        /// enum used for MBN parameters
        /// </summary>
        public enum SelectOption
        {
            No,
            Yes
        };
        /// <summary>
        /// This handler writes non-empty stderr lines to the log; blank lines are skipped.
        /// </summary>
        void process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                DebugMessage.Write("Error", e.Data);
            }
        }

        /// <summary>
        /// Get interface id for current port
        /// </summary>
        /// <param name="interfaceId">Interface Id for current port</param>
        /// <returns>Success or fail</returns>
        private bool PDCConsoleGetInterfaceId(ref string interfaceId,int timeoutMilliSecForEveryCommand)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("PDCConsole");
            startInfo.Arguments = "-li";
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.CreateNoWindow = true;

            string outputString = "";
            // The output is read while WaitForExit runs, so a tool that hangs with its output open
            // still times out.
            using (Process process = Process.Start(startInfo))
            {
                StreamReader standardOutput = process.StandardOutput;
                Task<string> outputRead = standardOutput.ReadToEndAsync();
                //wait for program exit
                process.WaitForExit(timeoutMilliSecForEveryCommand);
                // The timeout exceptions are not caught inside this method, so they reach
                // DownloadMBNConfiguration's outer catch rather than the false return below.
                if(process.HasExited == false)
                {
                    if (process.Responding == true)
                    {
                        process.CloseMainWindow();
                        throw new Exception("Timedout! closing the process");
                    }
                    else
                    {
                        process.Kill();
                        throw new Exception("Timedout, and not responding; therefore, Kill the process");
                    }
                }
                outputString = outputRead.Result;
                string interfaceIdPrefix = "Interface ID    : {";
                bool found = false;
                try
                {
                    if (outputString != "")
                    {
                        string[] lines = outputString.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string line in lines)
                        {
                            if (line.StartsWith(interfaceIdPrefix))
                            {
                                // Substring starts at interfaceIdPrefix.Length - 1, so the
                                // opening brace is kept in the id. For example,
                                // "Interface ID    : {ABC}" yields "{ABC}". If several lines
                                // match, the last one wins.
                                interfaceId = line.Substring(interfaceIdPrefix.Length - 1);
                                found = true;
                            }
                        }
                    }                    
                }
                catch (Exception ex)
                {
                    DebugMessage.Write("Error", "Fail to get interface id:" + ex.Message + "\r\nfrom out put\r\n" + outputString);
                    return false;
                }
                if(found == false)
                {
                    DebugMessage.Write("Error", "Fail to get interface id from out put\r\n" + outputString);
                    return false;
                }
            }            
            return true;
        }

        /// <summary>
        /// Download a MBN file to the mobile
        /// </summary>
        /// <param name="args">Command line arguments for PDCConsole</param>
        /// <returns>Success or fail</returns>
        private bool PDCConsoleDownload(string args, int timeoutMilliSecForEveryCommand)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("PDCConsole");
            startInfo.Arguments = args;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.CreateNoWindow = true;
            string outputString = "";
            using (Process process = Process.Start(startInfo))
            {
                StreamReader standardOutput = process.StandardOutput;
                Task<string> outputRead = standardOutput.ReadToEndAsync();
                //wait for program exit
                process.WaitForExit(timeoutMilliSecForEveryCommand);
                if (process.HasExited == false)
                {
                    if (process.Responding == true)
                    {
                        process.CloseMainWindow();
                        throw new Exception("Timedout! closing the process");
                    }
                    else
                    {
                        process.Kill();
                        throw new Exception("Timedout, and not responding; therefore, Kill the process");
                    }
                }
                outputString = outputRead.Result;
                // The output must start with this exact text, including the leading CRLF; a match
                // anywhere else in the output counts as failure. PDCConsoleExecute is looser and
                // accepts the text anywhere.
                if (outputString.StartsWith("\r\nLoaded config with path:"))
                {
                    DebugMessage.Write("Debug", outputString);
                    return true;
                }
                else
                {
                    DebugMessage.Write("Error", outputString);
                    return false;
                }
            }
        }

        /// <summary>
        /// get configure index for a downloaded MBN file to the mobile
        /// </summary>
        /// <param name="args">Command line arguments for PDCConsole</param>
        /// <param name="description">MBN description</param>
        /// <param name="index">index for have the description returned</param>
        /// <returns>Success or fail</returns>
        private bool PDCConsoleGetCfgIndex(string args, string description,ref string index, int timeoutMilliSecForEveryCommand)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("PDCConsole");
            startInfo.Arguments = args;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.CreateNoWindow = true;
            string outputString = "";
            using (Process process = Process.Start(startInfo))
            {
                StreamReader standardOutput = process.StandardOutput;
                Task<string> outputRead = standardOutput.ReadToEndAsync();
                //wait for program exit
                process.WaitForExit(timeoutMilliSecForEveryCommand);
                if (process.HasExited == false)
                {
                    if (process.Responding == true)
                    {
                        process.CloseMainWindow();
                        throw new Exception("Timedout! closing the process");
                    }
                    else
                    {
                        process.Kill();
                        throw new Exception("Timedout, and not responding; therefore, Kill the process");
                    }
                }
                outputString = outputRead.Result;
                bool found = false;
                string indexPrefix = "Config Index    : ";
                string descriptionPrefix= "Description     : ";
                string indexSoFar = "";
                string descriptionAtThisIndex = "";
                try
                {
                    if (outputString != "")
                    {
                        string[] lines = outputString.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string line in lines)
                        {
                            // The tool prints the index line before the description line for each
                            // config, so indexSoFar holds the index of the block being read when a
                            // description matches. If these two checks are swapped, or the output
                            // order changes, the wrong index is returned.
                            if (line.StartsWith(indexPrefix))
                            {
                                indexSoFar = line.Substring(indexPrefix.Length);
                            }
                            if (line.StartsWith(descriptionPrefix))
                            {
                                descriptionAtThisIndex = line.Substring(descriptionPrefix.Length);
                                // The match is exact and case-sensitive, like
                                // DownloadMBNConfiguration's existence check.
                                if (descriptionAtThisIndex.Equals(description))
                                {
                                    // Every matching description overwrites index, so with
                                    // duplicate descriptions the last listed config is used.
                                    index = indexSoFar;
                                    found = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    DebugMessage.Write("Error", "Fail to get description index:" + ex.Message + "\r\nfrom out put\r\n" + outputString);
                    return false;
                }
                if(found == false)
                {
                    DebugMessage.Write("Error", "Fail to get description index from out put\r\n" + outputString);
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Execute a PDCConsole command
        /// </summary>
        /// <param name="args">Command line arguments for PDCConsole</param>
        /// <param name="response">Excepted responses</param>
        /// <returns>Success or fail</returns>
        private bool PDCConsoleExecute(string args, string response, int timeoutMilliSecForEveryCommand)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("PDCConsole");
            startInfo.Arguments = args;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = true;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.CreateNoWindow = true;
            string outputString = "";
            using (Process process = Process.Start(startInfo))
            {
                StreamReader standardOutput = process.StandardOutput;
                Task<string> outputRead = standardOutput.ReadToEndAsync();
                //wait for program exit
                process.WaitForExit(timeoutMilliSecForEveryCommand);
                if (process.HasExited == false)
                {
                    if (process.Responding == true)
                    {
                        process.CloseMainWindow();
                        throw new Exception("Timedout! closing the process");
                    }
                    else
                    {
                        process.Kill();
                        throw new Exception("Timedout, and not responding; therefore, Kill the process");
                    }
                }
                outputString = outputRead.Result;
                // IndexOf is culture-sensitive and case-sensitive. An empty response is found at
                // position 0, so any output passes.
                if (outputString.IndexOf(response) != -1)
                {
                    DebugMessage.Write("Debug", outputString);
                    return true;
                }
                else
                {
                    DebugMessage.Write("Error", outputString);
                    return false;
                }
            }
        }
        /// <summary>
        /// Download a MBN file to the mobile
        /// </summary>
        /// <param name="mbnPath">path of remote folder where MBN file should be downloaded</param>
        /// <param name="description">description of MBN file to be downloaded</param>
        /// <param name="activeSub0">Select Yes if the MBN file should be active for subscription 0 otherwise No</param>
        /// <param name="activeSub1">Select Yes if the MBN file should be active for subscription 1 otherwise No</param>
        /// <param name="activeSub2">Select Yes if the MBN file should be active for subscription 2 otherwise No</param>
        /// <returns>Success or fail</returns>
        public bool DownloadMBNConfiguration(string mbnPath, string description, 
            SelectOption activeSub0,SelectOption activeSub1,SelectOption activeSub2)
        {
            try
            {
                // Check if phone is connected before trying to query it
                if (phoneConnect.IsPhoneConnected() == false)
                {
                    DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                    return false;
                }

                DebugMessage.Write("Debug", "\r\n-------- Get the interface ID from port number -------------\r\n");

                // Get the interface id 
                string interfaceId = "";
                if(PDCConsoleGetInterfaceId(ref interfaceId, 2000)==false)
                {
                    DebugMessage.Write("Error", "could not get interface id", TraceLevel.Error);
                    return false;
                }              
                
                
                DebugMessage.Write("Debug", "\r\n--------Check whether the description exists or not ---------\r\n");

                // check whether the description exists or not
                bool needDownLoad = false;
                string targetCommand = "";
                targetCommand = string.Format("-i {0} -l",interfaceId);
                // The check lists configs with "-l" and looks for the whole description line, so a
                // description that is only part of another one still loads. A failed listing also
                // reads as "absent" and triggers a load.
                if (PDCConsoleExecute(targetCommand, "Description     : " + description + "\r\n", 5000) == false)
                {
                    DebugMessage.Write("Debug", string.Format("Description {0} doesn't exist, Load it now...", description));
                    needDownLoad = true;
                }
                else
                {
                    DebugMessage.Write("Debug", string.Format("Description {0} exists", description));
                    needDownLoad = false;
                }
                if (needDownLoad == true)
                {

                    DebugMessage.Write("Debug", "\r\n--------------------- Load MBN file --------------------\r\n");
                    // Select MBN for activation. 
                    targetCommand = "-i " + interfaceId;
                    // Quotes are removed from the path and it is wrapped in quotes, so a path with
                    // spaces stays one argument and a quote cannot end it early. A null path
                    // becomes an empty quoted argument.
                    targetCommand = targetCommand + " -Load \"" + (mbnPath ?? "").Replace("\"", "") + "\"";


                    if (PDCConsoleExecute(targetCommand, "Loaded config with path:", 5000) == false)
                    {
                        DebugMessage.Write("Error", "Load mbn failed", TraceLevel.Error);

                        return false;
                    }
                }


                DebugMessage.Write("Debug", "\r\n------- Get the configure index according to the description -----\r\n");
                // Get the configure index according to the description
                targetCommand = string.Format("-i {0} -l", interfaceId);
                string cfgIndex = "";
                if (PDCConsoleGetCfgIndex(targetCommand, description, ref cfgIndex, 5000) == false)
                {
                    DebugMessage.Write("Error", "Get configure index failed", TraceLevel.Error);
                    return false;
                }
                DebugMessage.Write("Debug", string.Format("Description: {0}, Index: {1}", description,cfgIndex));

                DebugMessage.Write("Debug", "\r\n----------- Set subscription for activation -----------------\r\n");
                // set subscriptions for activation
                bool[] activeSubscriptions = new bool[3];
                activeSubscriptions[0] = activeSub0 == SelectOption.Yes;
                activeSubscriptions[1] = activeSub1 == SelectOption.Yes;
                activeSubscriptions[2] = activeSub2 == SelectOption.Yes;

                int subscription;
                // The loop position is passed as the subscription number, so array slot 0 maps to
                // subscription 0, and so on. Subscriptions marked No are left untouched, not
                // deactivated.
                for (subscription = 0; subscription < activeSubscriptions.Length; subscription++)
                {
                    if (activeSubscriptions[subscription])
                    {
                        targetCommand = string.Format("-i {0} -s {1} {2}", interfaceId, cfgIndex, subscription);
                        if (PDCConsoleExecute(targetCommand, "active for configuration", 5000) == false)
                        {
                            DebugMessage.Write("Error", "Set subscription failed", TraceLevel.Error);
                            return false;
                        }

                    }
                }
                DebugMessage.Write("Debug", "\r\n----------------- Activate Subscriptions--------------------\r\n");
                // Activation runs even when no subscription was selected.
                targetCommand = "-i " + interfaceId + " -a";
                if (PDCConsoleExecute(targetCommand, "Subscriptions activated", 5000) == false)
                {
                    DebugMessage.Write("Error", "Activate Subscriptions failed", TraceLevel.Error);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // This catch also receives PDCConsole timeout and start-up failures, logged under
                // this message text.
                DebugMessage.Write("Error", "Exception putting EFS NV Item. " + ex.Message, TraceLevel.Error);
                return false;
            }
        }
        #endregion

    }           // end class EFS_Functions
}
