/*
 * Programs an A-key into the connected phone, with a checksum tied to the phone's ESN or MEID.
 * WriteAKey first reads the chosen identifier through a ProgramESN or ProgramMEID object. In
 * manual mode it takes a hex key from AKeyIn or a dialog and derives the checksum and decimal
 * form; otherwise it asks the phone object to generate all three values. The results are published
 * through the AKEY, EAKEY, CheckSum and sMEID or sESN output properties before the key is written
 * with the unlock SPC. Fields persist on the instance between calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using QC.QMSLPhone;
using QC.QTMDotNetKernelInterface;
using System.Diagnostics;

namespace ServiceProgramming
{
    /// <summary>
    /// Kernel test class to program AKEY.  
    /// </summary>
[QTMTestClass]
    internal class ProgramAKEY_V2
    {
        /// <summary>
        /// Selects which identifier the checksum is based on; any other value cast to this type
        /// makes WriteAKey log an error and return false.
        /// </summary>
        public enum MEIDorESN 
        { 
            ESN=0,
            MEID=1
        }
        private readonly Phone phoneConnect;
        /// <summary>
        /// Helpers built once in the constructor. WriteAKey calls ReadMEID or ReadESN on them and
        /// reads the identifier back from their MEIDRead or ESNRead property.
        /// </summary>
        private readonly ProgramMEID myMEID;
        private readonly ProgramESN myESN;

        private bool manual;
        /// <summary>
        /// A non-empty value skips the dialog. The dialog's result is stored back here, so later
        /// manual calls on the same object reuse it without asking again.
        /// </summary>
        private string aKeyIn;
        private string unlockSpc;

        private string aKey;
        private string eaKey;
        private string checkSum;
        /// <summary>
        /// Only the identifier chosen in the latest call is refreshed; the other keeps whatever an
        /// earlier call stored.
        /// </summary>
        private string sMeid;
        private string sEsn;


         #region Object's Properties

        [QTMParameter(ParameterIOType.In, TestList = "WriteAKey", Description = "Get AKey from UI/param?", DefaultValue = "0", NumberOfElements = 1)]
        public bool ManualEntry
        {
            get { return manual; }
            set { manual = value; }
        }
        [QTMParameter(ParameterIOType.In, TestList = "WriteAKey", Description = "AKEY to use if ManualEntry == true. If blank a dialog pops up.", DefaultValue = "0", NumberOfElements = 1)]
        public string AKeyIn
        {
            get { return aKeyIn; }
            set { aKeyIn = value; }
        }

        [QTMParameter(ParameterIOType.In, TestList = "WriteAKey", Description = "SPC used to unlock phone", DefaultValue = "000000", NumberOfElements = 1)]
        public string UnLockSPC
        {
            get { return unlockSpc; }
            set { unlockSpc = value; }
        }

        [QTMParameter(ParameterIOType.Out, TestList = "WriteAKey", Description = "16 digit hex Akey", DefaultValue = "0", NumberOfElements = 1)]
        public string AKEY
        {
            get { return aKey; }
            set { aKey = value; }
        }

        [QTMParameter(ParameterIOType.Out, TestList = "WriteAKey", Description = "20 digit dec Akey", DefaultValue = "0", NumberOfElements = 1)]
        public string EAKEY
        {
            get { return eaKey; }
            set { eaKey = value; }
        }

        [QTMParameter(ParameterIOType.Out, TestList = "WriteAKey", Description = "6 digit dec Checksum", DefaultValue = "0", NumberOfElements = 1)]
        public string CheckSum
        {
            get { return checkSum; }
            set { checkSum = value; }
        }

        [QTMParameter(ParameterIOType.Out, TestList = "WriteAKey", Description = "MEID used for Checksum", DefaultValue = "0", NumberOfElements = 1)]
        public string sMEID
        {
            get { return sMeid; }
            set { sMeid = value; }
        }
        [QTMParameter(ParameterIOType.Out, TestList = "WriteAKey", Description = "ESN used for Checksum", DefaultValue = "0", NumberOfElements = 1)]
        public string sESN
        {
            get { return sEsn; }
            set { sEsn = value; }
        }
        #endregion

        #region phone online

        /// <summary>
        /// Constructor to create an instance of Connection to Phone Class.
        /// </summary>
        public ProgramAKEY_V2()
        {
            this.phoneConnect = PhoneWrapper.phone;
            this.myESN = new ProgramESN();
            this.myMEID = new ProgramMEID();
        }

        public bool WriteAKey(MEIDorESN selectMEIDorESN)
        {
            AKey_Info outInfo = new AKey_Info();

            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            if (selectMEIDorESN == MEIDorESN.ESN)
            {
                // WriteAKey goes on with whatever ESNRead holds after ReadESN returns; the same
                // holds for MEIDRead below.
                myESN.ReadESN();
                sEsn = myESN.ESNRead.ToString();
            }
            else if (selectMEIDorESN == MEIDorESN.MEID)
            {
                myMEID.ReadMEID();
                sMeid = myMEID.MEIDRead.ToString();
            }
            else
            {
                DebugMessage.Write("Error", "MEID or ESN must be selected.", TraceLevel.Error);
                return false;
            }
            
            // Manual entry derives the checksum and decimal key from a supplied hex key; otherwise
            // the phone object generates the key, its decimal form and the checksum from the
            // identifier.
            if (ManualEntry == true)
            {
                //Ask for AKey in hex
                if (AKeyIn == "")
                {
                    DialogResult result;
                    ManualEnter enterAkey = new ManualEnter();
                    enterAkey.Text = "Program AKey";
                    enterAkey.label1.Text = "Please Enter the AKey (Hex) to be programmed into the Module";
                    // Each "A" in a MaskedTextBox mask requires one letter or digit, so the dialog
                    // asks for 16 characters but does not limit them to hex digits; the parse
                    // below does that.
                    enterAkey.mtbInput.Mask = "AAAAAAAAAAAAAAAA";
                    result = enterAkey.ShowDialog();

                    if (result == DialogResult.OK)
                    {
                        AKeyIn = enterAkey.sEnteredValue;
                    }
                    else
                    {
                        // Closing or cancelling the dialog ends the test with false before
                        // anything is written to the phone.
                        return false;
                    }
                }

                // Upper-casing makes AKEY read the same whatever case was typed; the hex parse
                // below accepts either case.
                AKeyIn = AKeyIn.ToUpper();
                AKEY = AKeyIn;

                string checksum = "";
                
                if (selectMEIDorESN == MEIDorESN.MEID)
                {
                    phoneConnect.GenerateAKeyChecksum(AKeyIn, sMEID, out checksum); //Convert key to decimal and get the checksum from it given a particular MEID
                }
                else
                {
                    phoneConnect.GenerateAKeyChecksum(AKeyIn, sESN, out checksum); //Convert key to decimal and get the checksum from it given a particular ESN
                }

                // CheckSum and AKEY are set before the key is validated, so a rejected key still
                // leaves them filled.
                CheckSum = checksum;

                //fill up the structure with AKey info
                outInfo.akeyHex = AKeyIn;
                outInfo.akeyChecksum = CheckSum;
                // A key that is not valid hex or does not fit in 64 bits fails the test.
                UInt64 akeyValue;
                if (!UInt64.TryParse(outInfo.akeyHex, System.Globalization.NumberStyles.HexNumber, null, out akeyValue))
                {
                    DebugMessage.Write("Error", "AKey must be a hex number that fits in 64 bits.", TraceLevel.Error);
                    return false;
                }
                // Example: "00000000000000FF" parses to 255, and EAKEY becomes "255"; the decimal
                // string carries no leading zeros.
                outInfo.akeyDecimal = akeyValue.ToString(); //Convert to decimal

                EAKEY = outInfo.akeyDecimal;
            }
            else
            {
                if (selectMEIDorESN == MEIDorESN.ESN)
                {
                    phoneConnect.GenerateAKeyInfo(sESN, out outInfo); //generate AKey info based on ESN
                }
                else
                {
                    phoneConnect.GenerateAKeyInfo(sMEID, out outInfo); //generate AKey info based on MEID
                }

                AKEY = outInfo.akeyHex; //return AKey in hex
                EAKEY = outInfo.akeyDecimal; //return AKey in decimal
                CheckSum = outInfo.akeyChecksum; //return checksum
            }

            DebugMessage.Write("Debug", "Programming Akey",TraceLevel.Verbose);
            // The method returns true once this call returns. No try block surrounds the phone
            // calls, so an exception from any of them reaches the caller.
            phoneConnect.WriteAKeyNumber(AKEY, UnLockSPC);
            return true;
        }
 
        #endregion
    }
}
