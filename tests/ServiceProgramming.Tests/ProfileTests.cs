/*
 * Writes and reads profile data through ProgramPDR_Info objects built by Profile, each with the
 * SPC "000000" and an NAI index that defaults to 1. Separate write and read objects are used, so
 * each read sees what the phone stored rather than the writer's own fields. NaiProfile fills every
 * input field of the profile at index 2, leaving only the SPI to vary. The tests cover MDN, IMSI
 * splitting and padding, NAI profiles, the enable flag, the active profile, passwords, and a write
 * refused under a wrong SPC.
 */
using QC.StaticMethodCollection;
using Xunit;

namespace ServiceProgramming.Tests
{
    /// <summary>
    /// MDN, IMSI and NAI profiles by NAI index.
    /// </summary>
    public class ProfileTests : PhoneTest
    {
        private static ProgramPDR_Info Profile(int index = 1)
        {
            return new ProgramPDR_Info { UnLockSPC = "000000", NAI_Index = index };
        }

        private static ProgramPDR_Info NaiProfile(string spi)
        {
            ProgramPDR_Info profile = Profile(2);
            profile.NAI_NAME_IN = "profile two";
            profile.NAIActive_IN = true;
            profile.NAIProfileEnabled_IN = true;
            profile.NAI_DOMAIN_IN = "@carrier.example";
            profile.NAI_TETHERED_DOMAIN_PREFIX_IN = "tether";
            // The HA SPI is the only value callers pass in, and both "1000" and "ffff" must come
            // back exactly as given.
            profile.MN_HA_SPI_IN = spi;
            profile.MN_AAA_SPI_IN = "20";
            profile.HOME_ADDR_IN = "0.0.0.0";
            profile.PRIMARY_HA_ADDR_IN = "10.0.0.1";
            return profile;
        }

        [Fact]
        public void MDNWrittenReadsBack()
        {
            ProgramPDR_Info write = Profile();
            write.DirectoryNum = "8585551234";
            ProgramPDR_Info read = Profile();

            Assert.True(write.WriteMDN());
            Assert.True(read.ReadMDN());
            // ReadMDN fills both DirectoryNumOut and PCS_DirectoryNumberOut with the same number.
            Assert.Equal("8585551234", read.DirectoryNumOut);
            Assert.Equal("8585551234", read.PCS_DirectoryNumberOut);
        }

        [Fact]
        public void MDNInDefaultFormatEndsInTheLastFourDigitsOfThePseudoESN()
        {
            WriteItem(1943, "0xA0000012345678");
            ProgramPDR_Info write = Profile();
            // No DirectoryNum is set. The pseudo ESN 0x80CAA511 from this MEID is 2160764177 in
            // decimal, and its last four digits, 4177, are padded with zeros to ten digits.
            write.Default_Format = true;

            Assert.True(write.WriteMDN());
            Assert.Equal("2160764177", write.PseudoESNDecimal);
            Assert.Equal("0000004177", write.DirectoryNumOut);
        }

        [Fact]
        public void ProfileWriteWithAWrongSPCFailsAndKeepsTheStoredValue()
        {
            ProgramPDR_Info first = Profile();
            first.DirectoryNum = "1111";
            Assert.True(first.WriteMDN());
            // Once "123456" is written to item 85, the second write with SPC "000000" fails and
            // sets an error message. A read unlocked with "123456" still returns the first number.
            WriteItem(85, "123456", "Char");
            ProgramPDR_Info second = Profile();
            second.DirectoryNum = "2222";
            ProgramPDR_Info read = Profile();
            read.UnLockSPC = "123456";

            Assert.False(second.WriteMDN());
            Assert.NotEqual("", second.ErrorMsg);
            Assert.True(read.ReadMDN());
            Assert.Equal("1111", read.DirectoryNumOut);
        }

        [Fact]
        public void IMSIWrittenIsSplitAndReadsBack()
        {
            ProgramPDR_Info write = Profile();
            write.IMSI = "310004123456789";
            ProgramPDR_Info read = Profile();

            Assert.True(write.WriteIMSI());
            Assert.True(read.ReadIMSI());
            // The fifteen digits split into MCC 310, ELEVEN_TWELVE 00, MIN2 412 and MIN1 3456789.
            // IMSI_S is the last ten digits, and ACCOL is the last digit.
            Assert.Equal(new[] { "310", "00", "412", "3456789", "4123456789", "9" },
                new[] { read.MCC, read.ELEVEN_TWELVE, read.MIN2, read.MIN1, read.IMSI_S, read.ACCOL });
        }

        [Fact]
        public void ShortIMSIIsPaddedToFifteenDigits()
        {
            ProgramPDR_Info write = Profile();
            write.IMSI = "12345";

            Assert.True(write.WriteIMSI());
            // The padded value is written back into IMSI on the write object, so the split is
            // checked there without a read.
            Assert.Equal("000000000012345", write.IMSI);
            Assert.Equal(new[] { "000", "00", "000", "0012345", "0000012345", "5" },
                new[] { write.MCC, write.ELEVEN_TWELVE, write.MIN2, write.MIN1, write.IMSI_S, write.ACCOL });
        }

        [Fact]
        public void NAIProfileWrittenReadsBack()
        {
            ProgramPDR_Info read = Profile(2);

            Assert.True(NaiProfile("1000").WriteNAI());
            Assert.True(read.ReadNAI());
            Assert.Equal("profile two", read.NAI_NAME);
            Assert.True(read.NAIActive);
            Assert.True(read.NAIProfileEnabled);
            Assert.Equal("@carrier.example", read.NAI_DOMAIN);
            Assert.Equal("1000", read.MN_HA_SPI);
            Assert.Equal("20", read.MN_AAA_SPI);
            Assert.Equal("10.0.0.1", read.PRIMARY_HA_ADDR);
        }

        [Fact]
        public void NAIProfileKeepsANegativeSPIAndTheTetheredPrefix()
        {
            ProgramPDR_Info read = Profile(2);
            NAI_Info stored;
            string errorMessage;

            Assert.True(NaiProfile("ffff").WriteNAI());
            Assert.True(read.ReadNAI());
            Assert.Equal("ffff", read.MN_HA_SPI);
            // The tethered prefix is checked on the NAI_Info read straight from the phone, because
            // ProgramPDR_Info is not asked for it here.
            PhoneWrapper.phone.ReadPDR_NAI_Info(2, "000000", out stored, out errorMessage);
            Assert.Equal("tether", stored.nai_tethered_domain_prefix);
        }

        [Fact]
        public void ReadNAIFailsForAProfileNeverWritten()
        {
            // Index 3 was never written on this fresh phone, so the read fails.
            Assert.False(Profile(3).ReadNAI());
        }

        [Fact]
        public void NAIProfileEnableReadsBack()
        {
            ProgramPDR_Info enable = Profile();
            enable.NAIProfileEnabled_IN = true;
            ProgramPDR_Info read = Profile();

            Assert.True(enable.EnableNAIProfile());
            Assert.True(read.ReadNAIProfileEnable());
            Assert.True(read.NAIProfileEnabled);
        }

        [Fact]
        public void NAIActiveProfileReadsBack()
        {
            ProgramPDR_Info write = Profile();
            write.NAIActiveProfile_IN = 3;
            ProgramPDR_Info read = Profile();

            // The active profile number is written through index 1's object and read back as the
            // integer 3.
            Assert.True(write.WriteNAIActiveProfile());
            Assert.True(read.ReadNAIActiveProfile());
            Assert.Equal(3, read.NAIActiveProfile);
        }

        [Fact]
        public void NAIPasswordsReadBack()
        {
            ProgramPDR_Info write = Profile();
            write.NAI_HA_Password_IN = "ha secret";
            write.NAI_AAA_Password_IN = "aaa secret";
            ProgramPDR_Info read = Profile();

            Assert.True(write.WriteNAIPassword());
            Assert.True(read.ReadNAIPassword());
            Assert.Equal("ha secret", read.NAI_HA_Password);
            Assert.Equal("aaa secret", read.NAI_AAA_Password);
        }
    }
}
