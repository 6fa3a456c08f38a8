/*
 * Wraps phone programming reads and writes as test methods that a test framework can call by name.
 * Every test method first checks the phone connection, then makes one call on the shared Phone
 * object, passing the NAI index and the unlock SPC taken from input properties. It copies what the
 * phone returns into output properties and returns true only when the phone's error text is empty
 * and no exception was thrown. A caller sets the input properties, invokes a method, then reads
 * the outputs. ErrorMsg and the naiInfo object are kept on the instance and are reused from one
 * call to the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Diagnostics;
using QC.QTMDotNetKernelInterface;
using QC.StaticMethodCollection;
using QC.QMSLPhone;
using System.Windows;
using System.Windows.Forms;

namespace ServiceProgramming
{
    /// <summary>
    /// The TestList entries in the parameter attributes below match the names of this class's
    /// public bool methods, tying each property to the tests that read or fill it.
    /// </summary>
    [QTMTestClass()]
    class ProgramPDR_Info
    {
        /// <summary>
        /// Phone connection used by every test method; taken from PhoneWrapper.phone in the
        /// constructor instead of being created here.
        /// </summary>
        Phone phoneConnect;
        /// <summary>
        /// Helper used only by WriteIMSI to turn the padded IMSI text into the byte array the phone
        /// call takes.
        /// </summary>
        Utilities util;
        /// <summary>
        /// NAI profile record shared by ReadNAI and WriteNAI: ReadNAI replaces it with the record
        /// the phone returns, and WriteNAI fills its members from the inputs before sending it.
        /// </summary>
        NAI_Info naiInfo;

        //PDR Parameters
        [QTMParameter(ParameterIOType.Input, Description = "SPC used to unlock phone", NumberOfElements = 1, DefaultValue = "000000", TestList="ReadIMSI,WriteIMSI,ReadMDN,WriteMDN,ReadNAI,WriteNAI,EnableNAIProfile,ReadNAIProfileEnable,ReadNAIPassword,WriteNAIPassword,ReadNAIActiveProfile,WriteNAIActiveProfile")]   
        public string UnLockSPC
        {
            get { return unlockSpc; }
            set { unlockSpc = value; }
        }
        /// <summary>
        /// Passed as the unlock code to every phone read and write in this class; none of the
        /// methods check its length or content.
        /// </summary>
        private string unlockSpc;

        [QTMParameter(ParameterIOType.Input, TestList="EnableNAIProfile,ReadIMSI,WriteIMSI,ReadMDN,WriteMDN,ReadNAI,WriteNAI,ReadNAIPassword,WriteNAIPassword", NumberOfElements = 1, Description = "Index of NAI", DefaultValue="")]
        public int NAI_Index { get { return naiIndex; } set { naiIndex = value; } }
        /// <summary>
        /// Chooses the profile slot for the index-based calls; ReadNAIActiveProfile and
        /// WriteNAIActiveProfile do not send it to the phone and use it only in log text.
        /// </summary>
        private int naiIndex;

        // MDN
        [QTMParameter(ParameterIOType.Input, TestList="WriteMDN", NumberOfElements = 1, Description = "Directory Number", DefaultValue="")]
        public string DirectoryNum { get { return dirNum; } set { dirNum = value; } }
        /// <summary>
        /// Number sent by WriteMDN. When Default_Format is true, WriteMDN overwrites this property
        /// with a derived number, so any value set by the caller is lost.
        /// </summary>
        private string dirNum;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteMDN", NumberOfElements = 1, Description = "Flag whether MDN is fixed or follows Default format(e.g. Default is 000000xxxx where last four digits are from ESN)", DefaultValue = "False")]
        public bool Default_Format { get { return default_Format; } set { default_Format = value; } }
        /// <summary>
        /// Switches WriteMDN between sending DirectoryNum as given (false) and building it from the
        /// pseudo-ESN (true).
        /// </summary>
        private bool default_Format;

        [QTMParameter(IOType = ParameterIOType.Output, NumberOfElements = 1, Description = "Directory Number", TestList="WriteMDN,ReadMDN", DefaultValue="")]
        public string DirectoryNumOut { get { return dirNumOut; } set { dirNumOut = value; } }
        /// <summary>
        /// Set by ReadMDN from the phone and by WriteMDN to the number it sent; both methods clear
        /// it to "" when an exception is caught.
        /// </summary>
        private string dirNumOut;

        [QTMParameter(IOType = ParameterIOType.Output, NumberOfElements = 1, Description = "PCS Directory Number", TestList="ReadMDN" , DefaultValue="")]
        public string PCS_DirectoryNumberOut { get { return pcsDirNumOut; } set { pcsDirNumOut = value; } }
        private string pcsDirNumOut;

        [QTMParameter(IOType = ParameterIOType.Output, NumberOfElements = 1, Description = "PsuedoESN in Decimal", TestList = "WriteMDN", DefaultValue = "0")]
        public string PseudoESNDecimal { get { return pseudoESNDecimal; } set { pseudoESNDecimal = value; } }
        /// <summary>
        /// Decimal text of the pseudo-ESN, filled only when WriteMDN runs with Default_Format true
        /// and cleared to "" when WriteMDN fails.
        /// </summary>
        private string pseudoESNDecimal;

        //NAI Active Profile write
        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAIActiveProfile", NumberOfElements = 1, Description = "NAI Profile to set as active", DefaultValue="0")]
        public int NAIActiveProfile_IN { get { return naiActiveProfile_in; } set { naiActiveProfile_in = value; } }
        /// <summary>
        /// WriteNAIActiveProfile reads this backing field directly rather than through the
        /// property.
        /// </summary>
        private int naiActiveProfile_in;

        // NAI Profile write and read
        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAIActiveProfile", NumberOfElements = 1, Description = "The active NAI Profile", DefaultValue="")]        
        public int NAIActiveProfile { get { return naiActiveProfile; } set { naiActiveProfile = value; } }
        /// <summary>
        /// Left unchanged when the phone returns error text; set to -9999 when ReadNAIActiveProfile
        /// catches an exception.
        /// </summary>
        private int naiActiveProfile;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "NAI Profile Name", DefaultValue = "")]        
        public string NAI_NAME_IN { get { return nai_name_in; } set { nai_name_in = value; } }
        private string nai_name_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "flag to set NAI Profile as active profile", DefaultValue = "false")]
        public bool NAIActive_IN { get { return naiActive_in; } set { naiActive_in = value; } }
        private bool naiActive_in;

        [QTMParameter(ParameterIOType.Input, TestList="EnableNAIProfile, WriteNAI", NumberOfElements = 1, Description = "NAI Profile Enable Flag", DefaultValue="false")]
        public bool NAIProfileEnabled_IN { get { return naiProfileEnabled_in; } set { naiProfileEnabled_in = value; } }
        /// <summary>
        /// One value drives two tests: EnableNAIProfile sends it through the field, and WriteNAI
        /// copies it into naiInfo.enabled through the property.
        /// </summary>
        private bool naiProfileEnabled_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "Define wheter to use prefix or just NAI DOMAIN IN exclusively", DefaultValue = "false")]
        public bool UseNAIPrefix { get { return usePrefix; } set { usePrefix = value; } }
        /// <summary>
        /// Copied as-is into naiInfo.usePrefix; WriteNAI does not join prefix and domain itself.
        /// </summary>
        private bool usePrefix;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "Define wheter to use prefix or just NAI TETHERED DOMAIN IN exclusively", DefaultValue = "false")]
        public bool UseNAITetheredPrefix { get { return useTetheredPrefix; } set { useTetheredPrefix = value; } }
        /// <summary>
        /// Copied as-is into naiInfo.useTetheredPrefix, alongside the tethered prefix and domain
        /// strings.
        /// </summary>
        private bool useTetheredPrefix;

        //INPUT=>Provisional String variables required to Write NAI Domain field to the phone
        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "NAI domain prefix.  Will prepend string domain input param before @", DefaultValue = "")]
        public string NAI_DOMAIN_PREFIX_IN { get { return nai_domain_prefix_in; } set { nai_domain_prefix_in = value; } }
        private string nai_domain_prefix_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "NAI Tethered domain prefix.  Will prepend string domain input param before @", DefaultValue = "")]
        public string NAI_TETHERED_DOMAIN_PREFIX_IN { get { return nai_tethered_domain_prefix_in; } set { nai_tethered_domain_prefix_in = value; } }
        private string nai_tethered_domain_prefix_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "NAI domain.  Will prepend with PREFIX input param", DefaultValue = " @hcm.carrier.example")]
        public string NAI_DOMAIN_IN { get { return nai_domain_in; } set { nai_domain_in = value; } }
        private string nai_domain_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "NAI Tethered domain.  Will prepend with PREFIX input param", DefaultValue = " @hcm.carrier.example")]
        public string NAI_TETHERED_DOMAIN_IN { get { return nai_tethered_domain_in; } set { nai_tethered_domain_in = value; } }
        private string nai_tethered_domain_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "", DefaultValue = "")]
        public bool MN_HA_SPI_ENABLE_IN { get { return mn_ha_spi_enable_in; } set { mn_ha_spi_enable_in = value; } }
        private bool mn_ha_spi_enable_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "", DefaultValue = "")]
        public string MN_HA_SPI_IN { get { return mn_ha_spi_in; } set { mn_ha_spi_in = value; } }
        /// <summary>
        /// Hex text that WriteNAI parses as a 16-bit number, for example "1F4" becomes 500; text
        /// that isn't valid hex makes WriteNAI throw, catch and return false.
        /// </summary>
        private string mn_ha_spi_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "", DefaultValue = "")]
        public bool MN_AAA_SPI_ENABLE_IN { get { return mn_aaa_spi_enable_in; } set { mn_aaa_spi_enable_in = value; } }
        private bool mn_aaa_spi_enable_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "", DefaultValue = "")]
        public string MN_AAA_SPI_IN { get { return mn_aaa_spi_in; } set { mn_aaa_spi_in = value; } }
        /// <summary>
        /// Parsed the same way as MN_HA_SPI_IN, so the same hex format and the same failure rules
        /// apply.
        /// </summary>
        private string mn_aaa_spi_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAIPassword", NumberOfElements = 1, Description = "NAI Password (MN_HA_Shared Secret)", DefaultValue = "")]
        public string NAI_HA_Password_IN { get { return nai_ha_password_in; } set { nai_ha_password_in = value; } }
        /// <summary>
        /// Sent to the phone unchanged, together with NAI_AAA_Password_IN, in a single
        /// WriteNAIPassword call.
        /// </summary>
        private string nai_ha_password_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAIPassword", NumberOfElements = 1, Description = "NAI Password (MN_AAA_Shared Secret)", DefaultValue = "")]
        public string NAI_AAA_Password_IN { get { return nai_aaa_password_in; } set { nai_aaa_password_in = value; } }
        private string nai_aaa_password_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "", DefaultValue = "")]
        public bool REV_TUNNEL_PREFFERED_IN { get { return rev_tunnel_in; } set { rev_tunnel_in = value; } }
        private bool rev_tunnel_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "Mobile IP Address", DefaultValue = "0.0.0.0")]
        public string HOME_ADDR_IN { get { return home_addr_in; } set { home_addr_in = value; } }
        /// <summary>
        /// This and the two HA address inputs are copied into naiInfo as plain strings with no
        /// parsing here.
        /// </summary>
        private string home_addr_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "Primary HA Address", DefaultValue = "255.255.255.255")]
        public string PRIMARY_HA_ADDR_IN { get { return primary_ha_addr_in; } set { primary_ha_addr_in = value; } }
        private string primary_ha_addr_in;

        [QTMParameter(ParameterIOType.Input, TestList = "WriteNAI", NumberOfElements = 1, Description = "Secondary HA Address", DefaultValue = "255.255.255.255")]
        public string SECONDARY_HA_ADDR_IN { get { return secondary_ha_addr_in; } set { secondary_ha_addr_in = value; } }
        private string secondary_ha_addr_in;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAI", NumberOfElements = 1, Description = "NAI Profile Name", DefaultValue = "")]
        public string NAI_NAME { get { return nai_name_out; } set { nai_name_out = value; } }
        private string nai_name_out;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAI", NumberOfElements = 1, Description = "Flag stating whether the NAI Profile is the active one", DefaultValue = "")]
        public bool NAIActive { get { return naiActive; } set { naiActive = value; } }
        /// <summary>
        /// Cleared to false whenever ReadNAI fails, whether the phone returned error text or an
        /// exception was caught.
        /// </summary>
        private bool naiActive;

        [QTMParameter(ParameterIOType.Output, TestList="ReadNAIProfileEnable,ReadNAI", NumberOfElements = 1, Description = "NAI Profile Enable Flag", DefaultValue = "")]
        public bool NAIProfileEnabled { get { return naiProfileEnabled; } set { naiProfileEnabled = value; } }
        private bool naiProfileEnabled;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAI", NumberOfElements = 1, Description = "NAI", DefaultValue = "")]
        public int NAI_LENGTH { get { return nai_length_out; } set { nai_length_out = value; } }
        /// <summary>
        /// Set to -9999 when ReadNAI fails. WriteNAI also copies this output into naiInfo.length,
        /// so the length it sends is whatever the last ReadNAI in this instance left here, or the
        /// field's initial value if none ran.
        /// </summary>
        private int nai_length_out;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAI", NumberOfElements = 1, Description = "NAI", DefaultValue = "")]
        public string NAI_DOMAIN { get { return nai_domain_out; } set { nai_domain_out = value; } }
        /// <summary>
        /// Cleared to null, not "", when ReadNAI fails; the same holds for the SPI text and address
        /// outputs below.
        /// </summary>
        private string nai_domain_out;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAI", NumberOfElements = 1, Description = "", DefaultValue = "")]
        public bool MN_HA_SPI_ENABLE { get { return mn_ha_spi_enable_out; } set { mn_ha_spi_enable_out = value; } }
        private bool mn_ha_spi_enable_out;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAI", NumberOfElements = 1, Description = "", DefaultValue = "")]
        public string MN_HA_SPI { get { return mn_ha_spi_out; } set { mn_ha_spi_out = value; } }
        /// <summary>
        /// Lowercase hex text made by Convert.ToString with base 16, for example 500 becomes "1f4";
        /// WriteNAI accepts the same text back.
        /// </summary>
        private string mn_ha_spi_out;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAI", NumberOfElements = 1, Description = "", DefaultValue = "")]
        public bool MN_AAA_SPI_ENABLE { get { return mn_aaa_spi_enable_out; } set { mn_aaa_spi_enable_out = value; } }
        private bool mn_aaa_spi_enable_out;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAI", NumberOfElements = 1, Description = "", DefaultValue = "")]
        public string MN_AAA_SPI { get { return mn_aaa_spi_out; } set { mn_aaa_spi_out = value; } }
        private string mn_aaa_spi_out;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAIPassword", NumberOfElements = 1, Description = "NAI Password (MN_HA_Shared Secret)", DefaultValue = "" )]
        public string NAI_HA_Password { get { return nai_ha_password_out; } set { nai_ha_password_out = value; } }
        /// <summary>
        /// Both password outputs are set only after a successful ReadNAIPassword and cleared when
        /// the phone returns error text.
        /// </summary>
        private string nai_ha_password_out;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAIPassword", NumberOfElements = 1, Description = "NAI Password (MN_AAA_Shared Secret)", DefaultValue = "")]
        public string NAI_AAA_Password { get { return nai_aaa_password_out; } set { nai_aaa_password_out = value; } }
        private string nai_aaa_password_out;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAI", NumberOfElements = 1, Description = "", DefaultValue = "")]
        public bool REV_TUNNEL_PREFFERED { get { return rev_tunnel_out; } set { rev_tunnel_out = value; } }
        private bool rev_tunnel_out;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAI", NumberOfElements = 1, Description = "Home Address", DefaultValue = "")]
        public string HOME_ADDR { get { return home_addr_out; } set { home_addr_out = value; } }
        private string home_addr_out;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAI", NumberOfElements = 1, Description = "Primary HA Address", DefaultValue = "")]
        public string PRIMARY_HA_ADDR { get { return primary_ha_addr_out; } set { primary_ha_addr_out = value; } }
        private string primary_ha_addr_out;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAI", NumberOfElements = 1, Description = "Secondary HA Address", DefaultValue = "")]
        public string SECONDARY_HA_ADDR { get { return secondary_ha_addr_out; } set { secondary_ha_addr_out = value; } }
        private string secondary_ha_addr_out;

        //OTHER Write and Read parameters
        [QTMParameter(ParameterIOType.Input, TestList = "WriteIMSI", NumberOfElements = 1, Description = "IMSI to write to phone", DefaultValue = "")]
        public string IMSI
        {
            get
            { return imsi; }
            set
            { imsi = value; }
        }
        /// <summary>
        /// WriteIMSI replaces this value with its zero-padded 15-character form, so reading it
        /// after WriteIMSI returns the padded text.
        /// </summary>
        private string imsi;

        [QTMParameter(ParameterIOType.Output, TestList="ReadIMSI,WriteIMSI", NumberOfElements = 1, Description = "Length of IMSI", DefaultValue = "")]
        public string IMSI_Length
        {
            get
            { return imsi_len; }
            set 
            { imsi_len = value; }
        }
        private string imsi_len;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadIMSI,WriteIMSI", NumberOfElements = 1, Description = "Country Code from MSID", DefaultValue = "")]
        public string MCC
        {
            get
            { return mcc; }
            set
            { mcc = value; }
        }
        private string mcc;

        [QTMParameter(ParameterIOType.Output, TestList="ReadIMSI,WriteIMSI", NumberOfElements = 1, Description = "11_12", DefaultValue = "")]
        public string ELEVEN_TWELVE
        {
            get
            {
               return eleven_twelve;
            }
            set
            {
                eleven_twelve = value;
            }
        }
        private string eleven_twelve;

        [QTMParameter(ParameterIOType.Output, TestList="ReadIMSI,WriteIMSI", NumberOfElements = 1, Description = "IMSI", DefaultValue = "")]
        public string IMSI_S
        {
            get
            {
                return imsi_s;
            }
            set
            {
                imsi_s = value;
            }
        }

        /// <summary>
        /// Built by joining MIN2 and MIN1, with MIN2 first, after each IMSI read or write; cleared
        /// with the other IMSI outputs when an exception is caught.
        /// </summary>
        private string imsi_s;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadIMSI,WriteIMSI", NumberOfElements = 1, Description = "Last 7 digits of IMSI", DefaultValue = "")]
        public string MIN1
        {
            get
            {
                return min1;
            }
            set
            {
                min1 = value;
            }
        }

        private string min1;

        [QTMParameter(ParameterIOType.Output, TestList="ReadIMSI,WriteIMSI", NumberOfElements = 1, Description = "Area code of IMSI", DefaultValue = "")]
        public string MIN2
        {
            get
            {
                return min2;
            }
            set
            {
                min2 = value;
            }
        }

        private string min2;

        [QTMParameter(ParameterIOType.Output, TestList="ReadIMSI,WriteIMSI", NumberOfElements = 1, Description = "Last Digit of IMSI", DefaultValue = "")]
        public string ACCOL { get { return accol; } set { accol = value; } }

        private string accol;

        [QTMParameter(ParameterIOType.Output, TestList = "ReadNAI,WriteNAI,ReadNAIActiveProfile,WriteNAIActiveProfile", UnitOfMeasure = "")]
        public string ErrorMsg { get { return errMsg; } set { errMsg = value; } }
        /// <summary>
        /// Shared by every test method: each one stores the error text the phone call returned, so
        /// an empty string means the last call succeeded. The catch paths do not set it, so after
        /// an exception it still holds the text from the previous call.
        /// </summary>
        private string errMsg;

        // Constructor - initiate phone connection
        public ProgramPDR_Info()
        {
            // Uses the Phone object exposed by PhoneWrapper instead of opening a connection in
            // this class.
            phoneConnect = PhoneWrapper.phone;
            util = new Utilities();
            // Gives WriteNAI a record to fill even if ReadNAI has never run.
            naiInfo = new NAI_Info();
        }

        /// <summary>
        /// This is the function that implements QTM cell test read MDN.
        /// </summary>
        public bool ReadMDN()
        {
            // errMsg starts as "" so the out argument has a known value before the call.
            string direcNumOut, directoryNumberPCS, errMsg = "";

            // Every test method returns false right away when no phone is connected, leaving all
            // outputs as they were.
            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            try
            {
                // One call returns both directory numbers and the error text.
                phoneConnect.ReadMDN(NAI_Index, UnLockSPC, out direcNumOut, out directoryNumberPCS, out errMsg);

                // The outputs are copied before the error check, so when the phone reports an
                // error they still hold whatever the phone returned.
                DirectoryNumOut = direcNumOut;
                PCS_DirectoryNumberOut = directoryNumberPCS;
                ErrorMsg = errMsg;

                if (ErrorMsg != "")
                {
                    DebugMessage.Write("Error", "Error reading MDN: " + ErrorMsg, TraceLevel.Error);
                    return false;
                }
            }
            catch (Exception e)
            {
                // Only the two number outputs are cleared on an exception; ErrorMsg keeps its
                // previous value.
                DirectoryNumOut = "";
                PCS_DirectoryNumberOut = "";

                DebugMessage.Write("Error", "Excpetion reading MDN: " + e.Message, TraceLevel.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// This is the function that implements QTM cell test write MDN.
        /// </summary>
        public bool WriteMDN()
        {
            string errMsg = "";

            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            try
            {
                // The default format is "000000" followed by the last four decimal digits of the
                // pseudo-ESN value, giving ten characters.
                if (Default_Format == true)
                {
                    string numberDecimal = "";
                    int pseudoESNLength = 0;
                    long placeValue = 0;
                    long digitValue = 0;
                    long pseudoESNValue = 0;
                    // A separate ProgramPseudoESN instance reads the pseudo-ESN; the hex text used
                    // below comes from its PseudoESN property after that read.
                    ProgramPseudoESN pseudoESN = new ProgramPseudoESN();
                    pseudoESN.ReadPseudoESN();

                    pseudoESNLength = pseudoESN.PseudoESN.Length;

                    int[] numberArray = new int[pseudoESNLength];

                    for (int index = 0; index < pseudoESNLength; index++)
                    {
                        // Each character is parsed on its own as one hex digit (0 to 15); a
                        // character that isn't hex throws FormatException, which the catch below
                        // turns into a false result.
                        numberArray[index] = int.Parse(pseudoESN.PseudoESN[index].ToString(), System.Globalization.NumberStyles.HexNumber);
                    }

                    // Walks from the last digit to the first while i counts up the power of 16.
                    // For example, "1A2B" gives 11·1 + 2·16 + 10·256 + 1·4096 = 6699.
                    for (int index = pseudoESNLength - 1, i = 0; index >= 0; index--, i++)
                    {
                        // Math.Pow returns a double, which is converted back to a whole place
                        // value before multiplying.
                        placeValue = Convert.ToInt64(Math.Pow(16, i));
                        digitValue = numberArray[index] * placeValue;
                        pseudoESNValue += digitValue;
                    }

                    // The decimal text is saved as an output before the directory number is built
                    // from it.
                    numberDecimal = pseudoESNValue.ToString();
                    PseudoESNDecimal = numberDecimal;

                    DirectoryNum = "000000";

                    // Appends the last four decimal digits: 6699 gives "0000006699". A value below
                    // 1000 has fewer than four digits, so the index starts below zero, the read
                    // throws, and the method returns false with both outputs cleared.
                    for (int i = numberDecimal.Length - 4; i < numberDecimal.Length; i++)
                    {
                        DirectoryNum = DirectoryNum + numberDecimal[i];
                    }
                }
                // Runs on both paths, so with Default_Format false the caller's DirectoryNum is
                // sent unchanged.
                phoneConnect.WriteMDN(NAI_Index, UnLockSPC, DirectoryNum, out errMsg);
                ErrorMsg = errMsg;

                // On an error reported by the phone, both outputs are cleared even though the
                // derived pseudo-ESN value was computed correctly.
                if ( ErrorMsg != "" )
                {
                    DebugMessage.Write("Error", "Error writing MDN: " + ErrorMsg, TraceLevel.Error);
                    DirectoryNumOut = "";
                    PseudoESNDecimal = "";
                    return false;
                }
                
                // The output repeats the number that was sent; it is not read back from the phone.
                DirectoryNumOut = DirectoryNum;
            }
            catch (Exception e)
            {
                DebugMessage.Write("Error", "Exception writing MDN: " + e.Message, TraceLevel.Error);
                DirectoryNumOut = "";
                PseudoESNDecimal = "";
                return false;
            }
            return true;
        }

        /// <summary>
        /// This is the function that implements QTM cell test read IMSI.
        /// </summary>
        public bool ReadIMSI()
        {
            string errMsg;
            string outMcc, outElevenTwelve, outMin1, outMin2, outAccol;

            // The out locals start empty before the call.
            outMcc = "";
            outElevenTwelve = "";
            outMin1 = "";
            outMin2 = "";
            outAccol = "";

            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            try
            {
                // The phone returns the IMSI in parts (MCC, ELEVEN_TWELVE, MIN1, MIN2, ACCOL)
                // rather than as one string.
                phoneConnect.ReadPDR_IMSI(NAI_Index, UnLockSPC, out outMcc, out outElevenTwelve, out outMin1, out outMin2, out outAccol, out errMsg);

                MCC = outMcc;
                ELEVEN_TWELVE = outElevenTwelve;
                MIN1 = outMin1;
                MIN2 = outMin2;
                // IMSI_S is derived here by joining MIN2 then MIN1; the phone does not return it
                // as a single value.
                IMSI_S = MIN2 + MIN1;
                ACCOL = outAccol;
                ErrorMsg = errMsg;

                // As in ReadMDN, the outputs are already set when the error text is checked, so
                // they keep the returned values on this path.
                if (ErrorMsg != "")
                {
                    DebugMessage.Write("Error", "Error writing MSID " + ErrorMsg, TraceLevel.Error);
                    return false;
                }
            }
            catch (Exception)
            {
                // On an exception all six IMSI outputs are cleared, but ErrorMsg is not changed.
                DebugMessage.Write("Error", "Exception writing MSID", TraceLevel.Error);
                MCC = "";
                ELEVEN_TWELVE = "";
                MIN1 = "";
                MIN2 = "";
                ACCOL = "";
                IMSI_S = "";

                return false;
            }
            return true;
        }

        /// <summary>
        /// This is the function that implements QTM cell test write IMSI.
        /// </summary>
        public bool WriteIMSI()
        {
            string outErrMsg;
            string outMcc, outElevenTwelve, outMin1, outMin2, outAccol;

            outMcc = "";
            outElevenTwelve = "";
            outMin1 = "";
            outMin2 = "";
            outAccol = "";

            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            try
            {
                // Pads the input on the left with zeros to 15 characters, so "12345" becomes
                // "000000000012345". Input already 15 or more characters long is left as is, and a
                // null IMSI throws inside the try, so the method returns false.
                if (IMSI.Length < 15)
                {
                    string zeros = "";
                    for (int i = 0; i < 15 - IMSI.Length; ++i)
                        zeros += "0";
                    // Writes the padded text back into the IMSI property itself, not into a local
                    // copy.
                    IMSI = zeros + IMSI;
                }

                // The byte length passed is the padded string length, 15 for any input that was
                // shorter.
                byte[] msidInput = util.ConvertStringToByteArray(IMSI, IMSI.Length);

                // The write call hands back the same IMSI parts that ReadIMSI returns, so the
                // outputs are filled the same way.
                phoneConnect.WritePDR_IMSI(NAI_Index, msidInput, UnLockSPC, out outMcc, out outElevenTwelve, out outMin1, out outMin2, out outAccol, out outErrMsg);

                MCC = outMcc;
                ELEVEN_TWELVE = outElevenTwelve;
                MIN1 = outMin1;
                MIN2 = outMin2;
                // Same join as in ReadIMSI, with MIN2 first.
                IMSI_S = MIN2 + MIN1;
                ACCOL = outAccol;

                ErrorMsg = outErrMsg;

                if (ErrorMsg != "")
                {
                    DebugMessage.Write("Error", "Error writing MSID: " + ErrorMsg, TraceLevel.Error);
                    return false;
                }
            }
            catch (Exception msg)
            {
                DebugMessage.Write("Error", "Exception writing MSID" + msg.Message, TraceLevel.Error);
                MCC = "";
                ELEVEN_TWELVE = "";
                MIN1 = "";
                MIN2 = "";
                ACCOL = "";
                IMSI_S = "";

                return false;
            }

            return true;
        }
       
        /// <summary>
        /// This function implements QTM cell test Read NAI Profile Enable.
        /// </summary>
        /// <returns>True if read NAI Enable succeeded</returns>
        public bool ReadNAIProfileEnable()
        {
            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            // Assigned by the out argument inside the try and copied to the output only after the
            // error check passes.
            bool profileEnabled;

            try
            {
                string Errmsg = "";

                //Read profile enable for the selected index
                phoneConnect.ReadNAIEnable(NAI_Index, UnLockSPC, out profileEnabled, out Errmsg);

                ErrorMsg = Errmsg;

                // On error text NAIProfileEnabled keeps its earlier value; only the exception path
                // forces it to false.
                if (ErrorMsg != "")
                {
                    DebugMessage.Write("Error", "Error reading NAI Profile index " + NAI_Index.ToString() + ": " + ErrorMsg, TraceLevel.Error);
                    return false;
                }
            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Exception Reading NAI Profile Enable", TraceLevel.Error);
                NAIProfileEnabled = false;
                return false;
            }

            // Reached only when the call succeeded with empty error text.
            NAIProfileEnabled = profileEnabled;

            return true;
        }

        /// <summary>
        /// This function implements QTM cell test Enable NAI Profile.
        /// </summary>
        /// <returns>True if writing NAI Enable succeeded</returns>
        public bool EnableNAIProfile()
        {

            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            string errMsg;

            // The enable flag sent is the NAIProfileEnabled_IN input, which WriteNAI also uses.
            try
            {
                //Enable/Disable a profile at an index
                phoneConnect.WriteNAIEnable(NAI_Index, UnLockSPC, naiProfileEnabled_in, out errMsg);

                ErrorMsg = errMsg;

                if (ErrorMsg != "")
                {
                    // The log uses the NAI_Index property while the catch below uses the naiIndex
                    // field; both hold the same value.
                    DebugMessage.Write("Error", "Error writing NAI Profile index " + NAI_Index.ToString() + "; " + ErrorMsg, TraceLevel.Error);
                    return false;
                }
            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Exception Enabling NAI Profile " + naiIndex.ToString(), TraceLevel.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// This function implements QTM cell test Read NAI Active Profile.
        /// </summary>
        /// <returns>True if Reading Active NAI succeeded</returns>
        public bool ReadNAIActiveProfile()
        {
            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            int activeProfileOut;

            try
            {
                string Errmsg = "";

                // The active-profile read takes no index, so NAI_Index has no effect on which
                // value comes back.
                phoneConnect.ReadActiveNAIProfile(UnLockSPC, out activeProfileOut, out Errmsg);

                ErrorMsg = Errmsg;

                if (ErrorMsg != "")
                {
                    DebugMessage.Write("Error", "Error reading Active NAI Profile index " + NAI_Index.ToString() + ": " + ErrorMsg, TraceLevel.Error);
                    return false;
                }
            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Exception Reading Active NAI Profile", TraceLevel.Error);
                // -9999 marks a failed read caused by an exception; a failure reported through
                // error text leaves the previous value in place.
                NAIActiveProfile = -9999;
                return false;
            }

            // Reached only when the call succeeded with empty error text.
            NAIActiveProfile = activeProfileOut;

            return true;
        }

        /// <summary>
        /// This function implements QTM cell test Write Active NAI Profile.
        /// </summary>
        /// <returns>True if writing Active NAI succeeded</returns>
        public bool WriteNAIActiveProfile()
        {

            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            string errMsg;

            // Sends NAIActiveProfile_IN as the profile number; the phone call takes no NAI index.
            try
            {
                //Write active NAI Profile
                phoneConnect.WriteActiveNAIProfile(UnLockSPC, naiActiveProfile_in, out errMsg);

                ErrorMsg = errMsg;

                if (ErrorMsg != "")
                {
                    DebugMessage.Write("Error", "Error writing Active NAI Profile index " + NAI_Index.ToString() + "; " + ErrorMsg, TraceLevel.Error);
                    return false;
                }
            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Exception Activating NAI Profile " + naiIndex.ToString(), TraceLevel.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// This is the function that implements QTM cell test read NAI password.
        /// </summary>
        /// <returns>True if reding NAI password succeeded</returns>
        public bool ReadNAIPassword()
        {
            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            string naiHaPasswordOut;
            string naiAaaPasswordOut;

            try
            {
                string Errmsg = "";

                // One call returns both shared-secret strings for the chosen index.
                phoneConnect.ReadNAIPassword(NAI_Index, UnLockSPC, out naiHaPasswordOut, out naiAaaPasswordOut, out Errmsg);

                ErrorMsg = Errmsg;

                if (ErrorMsg != "")
                {
                    DebugMessage.Write("Error", "Error reading NAI Password at index " + NAI_Index.ToString() + ": " + ErrorMsg, TraceLevel.Error);
                    // On error text both password outputs are cleared.
                    NAI_HA_Password = "";
                    NAI_AAA_Password = "";

                    return false;
                }
            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Exception Reading NAI Password", TraceLevel.Error);
                // On an exception only the AAA password output is cleared, and NAI_HA_Password
                // keeps its earlier value.
                NAI_AAA_Password = "";

                return false;
            }

            // Both outputs are copied only after a successful call.
            NAI_AAA_Password = naiAaaPasswordOut;            
            NAI_HA_Password = naiHaPasswordOut;
           
           return true;
        }

        /// <summary>
        /// This function implements QTM cell test write NAI password.
        /// </summary>
        /// <returns>True if writing NAI Password succeeded</returns>
        public bool WriteNAIPassword() 
        {
            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            string errMsg;

            try
            {
                // Both passwords are written in one call, so there is no way to write only one of
                // them through this method.
                phoneConnect.WriteNAIPassword(NAI_Index, UnLockSPC, NAI_HA_Password_IN, NAI_AAA_Password_IN, out errMsg);

                ErrorMsg = errMsg;

                if (ErrorMsg != "")
                {
                    DebugMessage.Write("Error", "Error writing NAI Password at index " + NAI_Index.ToString() + ": " + ErrorMsg, TraceLevel.Error);
                    return false;
                }
            }
            catch (Exception)
            {
                DebugMessage.Write("Error", "Exception writing NAI password at index " + naiIndex.ToString(), TraceLevel.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// This is the function that implements QTM cell test read NAI and NAI Profile - Pass in NAI Index.
        /// </summary>
        /// <returns>True if reading NAI succeeded</returns>
        public bool ReadNAI()
        {
            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            try
            {
                string Errmsg;

                // Replaces the shared naiInfo reference with the record the phone returns, so a
                // later WriteNAI starts from this record.
                phoneConnect.ReadPDR_NAI_Info(NAI_Index, UnLockSPC, out naiInfo, out Errmsg);

                ErrorMsg = Errmsg;

                if (ErrorMsg != "")
                {
                    DebugMessage.Write("Error", ErrorMsg, TraceLevel.Error);

                    // The error-text path and the exception path clear the same set of outputs,
                    // using "", false, -9999 or null depending on the property type.
                    NAI_NAME = "";
                    NAIActive = false;
                    NAIProfileEnabled = false;

                    // -9999 marks a failed read for the length, in the same way as
                    // NAIActiveProfile.
                    NAI_LENGTH = -9999;

                    NAI_DOMAIN = null;

                    MN_HA_SPI_ENABLE = false;
                    MN_HA_SPI = null;

                    MN_AAA_SPI_ENABLE = false;
                    MN_AAA_SPI = null;

                    REV_TUNNEL_PREFFERED = false;

                    HOME_ADDR = null;
                    PRIMARY_HA_ADDR = null;
                    SECONDARY_HA_ADDR = null;

                    return false;
                }
            }
            catch (Exception e)
            {
                // Unlike the error-text path, ErrorMsg is not set here, so it still holds the
                // previous call's text.
                DebugMessage.Write("Error", "Exception Reading NAI: " + e.Message, TraceLevel.Error);

                NAI_NAME = "";
                NAIActive = false;
                NAIProfileEnabled = false;

                NAI_LENGTH = -9999;

                NAI_DOMAIN = null;

                MN_HA_SPI_ENABLE = false;
                MN_HA_SPI = null;

                MN_AAA_SPI_ENABLE = false;
                MN_AAA_SPI = null;

                REV_TUNNEL_PREFFERED = false;

                HOME_ADDR = null;
                PRIMARY_HA_ADDR = null;
                SECONDARY_HA_ADDR = null;

                return false;
            }
  
            // Copying starts only after the error check, so partial results never reach the
            // outputs.
            NAI_NAME = naiInfo.name;
            NAIActive = naiInfo.active;
            NAIProfileEnabled = naiInfo.enabled;

            NAI_LENGTH = naiInfo.length;
                                               
            NAI_DOMAIN = naiInfo.nai_domain;

            MN_HA_SPI_ENABLE = naiInfo.mn_ha_spi_enable;
            // The SPI values are turned into lowercase hex text, in the same form that WriteNAI
            // parses back with base 16.
            MN_HA_SPI = Convert.ToString(naiInfo.mn_ha_spi, 16);

            MN_AAA_SPI_ENABLE = naiInfo.mn_aaa_spi_enable;
            MN_AAA_SPI = Convert.ToString(naiInfo.mn_aaa_spi, 16);

            REV_TUNNEL_PREFFERED = naiInfo.rev_tunnel_enable;

            HOME_ADDR = naiInfo.home_addr;
            PRIMARY_HA_ADDR = naiInfo.primary_ha_addr;
            SECONDARY_HA_ADDR = naiInfo.secondary_ha_addr;

            return true;
        }

        /// <summary>
        /// This is the function that implements QTM cell test write NAI and NAI Profilen - Pass in NAI_Index.
        /// </summary>
        /// <returns>True if writing NAI succeeded</returns>
        public bool WriteNAI()
        {
            string errMsg;

            if (!phoneConnect.IsPhoneConnected())
            {
                DebugMessage.Write("Error", "Phone not connected", TraceLevel.Error);
                return false;
            }

            try
            {
                // Fills the shared naiInfo in place. Any NAI_Info members not assigned here keep
                // the values they had from construction or from an earlier ReadNAI.
                naiInfo.name = NAI_NAME_IN;
                naiInfo.active = NAIActive_IN;
                naiInfo.enabled = NAIProfileEnabled_IN;

                naiInfo.usePrefix = UseNAIPrefix;
                naiInfo.useTetheredPrefix = UseNAITetheredPrefix;

                // The length comes from the NAI_LENGTH output property, not from an input, so it
                // carries over from the last ReadNAI.
                naiInfo.length = NAI_LENGTH;
                naiInfo.nai_domain_prefix = NAI_DOMAIN_PREFIX_IN;
                naiInfo.nai_tethered_domain_prefix = NAI_TETHERED_DOMAIN_PREFIX_IN;
                naiInfo.nai_domain = NAI_DOMAIN_IN;
                naiInfo.nai_tethered_domain = NAI_TETHERED_DOMAIN_IN;

                naiInfo.mn_ha_spi_enable = MN_HA_SPI_ENABLE_IN;
                // Parsed as a 16-bit two's-complement hex value: "FFFF" gives -1, and more than
                // four hex digits overflow and throw, so the method returns false before anything
                // is sent.
                naiInfo.mn_ha_spi = Convert.ToInt16(MN_HA_SPI_IN, 16);

                naiInfo.mn_aaa_spi_enable = MN_AAA_SPI_ENABLE_IN;
                naiInfo.mn_aaa_spi = Convert.ToInt16(MN_AAA_SPI_IN, 16);

                naiInfo.rev_tunnel_enable = REV_TUNNEL_PREFFERED_IN;

                naiInfo.home_addr = HOME_ADDR_IN;
                naiInfo.primary_ha_addr = PRIMARY_HA_ADDR_IN;
                naiInfo.secondary_ha_addr = SECONDARY_HA_ADDR_IN;

                // Only this call sends data to the phone; if a parse above throws, nothing is
                // written.
                phoneConnect.WritePDR_NAI_Info(NAI_Index, UnLockSPC, naiInfo, out errMsg);

                ErrorMsg = errMsg;

                // Only the phone's error text is logged here, with no prefix, as in ReadNAI.
                if (ErrorMsg != "")
                {
                    DebugMessage.Write("Error", ErrorMsg, TraceLevel.Error);
                    return false;
                }
            }
            catch (Exception e)
            {
                DebugMessage.Write("Error", "Exception writing NAI: " + e.Message, TraceLevel.Error);
                return false;
            }

            return true;
        }
    }
}
