/*
 * Checks device reads and writes against the phone folder PhoneTest sets up. It covers the version
 * text written by PhoneTest's constructor, a pseudo ESN and an A-key derived from a stored ESN or
 * MEID, and NV items written and read back in hex or as characters. Each test's expected values
 * follow from the values it writes at its start.
 */
using System;
using System.Globalization;
using QC.QMSLPhone;
using Xunit;

namespace ServiceProgramming.Tests
{
    /// <summary>
    /// Version, pseudo ESN, A-key and NV items.
    /// </summary>
    public class DeviceTests : PhoneTest
    {
        private const string Meid = "0xA0000012345678";

        [Fact]
        public void GetVersionReadsReleaseAndCompileDate()
        {
            GetAmssVersion version = new GetAmssVersion();

            Assert.True(version.GetVersion());
            Assert.Equal("M8960A-1.0.1", version.SW_Version);
            Assert.Equal("Jan 01 2026 12:00:00", version.CompileDate);
        }

        [Fact]
        public void JobFailsWithoutPhoneFolder()
        {
            // Pointing QMSL_PHONE_DIR at a folder that does not exist makes the job return false
            // rather than throw.
            Environment.SetEnvironmentVariable("QMSL_PHONE_DIR", Work + "/missing");

            Assert.False(new GetAmssVersion().GetVersion());
        }

        [Fact]
        public void ReadPseudoESNDerivesItFromTheMeid()
        {
            WriteItem(1943, Meid);
            ProgramPseudoESN pseudoEsn = new ProgramPseudoESN();

            Assert.True(pseudoEsn.ReadPseudoESN());
            Assert.Equal("80CAA511", pseudoEsn.PseudoESN);
        }

        [Fact]
        public void WriteAKeyGeneratesAKeyForTheEsnAndWritesIt()
        {
            WriteItem(0, "0x12345678");
            ProgramAKEY_V2 akey = new ProgramAKEY_V2 { UnLockSPC = "000000" };

            Assert.True(akey.WriteAKey(ProgramAKEY_V2.MEIDorESN.ESN));
            // sESN is 0x12345678 in decimal, and EAKEY is the generated hex A-key read as a
            // decimal number.
            Assert.Equal("305419896", akey.sESN);
            Assert.Matches("^[0-9A-F]{16}$", akey.AKEY);
            Assert.Equal(ulong.Parse(akey.AKEY, NumberStyles.HexNumber).ToString(), akey.EAKEY);
            Assert.Matches("^[0-9]{6}$", akey.CheckSum);
            Assert.Equal("0x" + akey.AKEY, ReadItem(25, 8));
        }

        [Fact]
        public void WriteAKeyTakesAManualKeyUpperCasedWithTheMeid()
        {
            WriteItem(1943, Meid);
            ProgramAKEY_V2 akey = new ProgramAKEY_V2 { UnLockSPC = "000000", ManualEntry = true, AKeyIn = "00112233aabbccdd" };
            string checksum;
            // The expected checksum comes from the phone call, given the upper-cased key and the
            // MEID in decimal; 0xA0000012345678 is 45035996579124856.
            PhoneWrapper.phone.GenerateAKeyChecksum("00112233AABBCCDD", "45035996579124856", out checksum);

            Assert.True(akey.WriteAKey(ProgramAKEY_V2.MEIDorESN.MEID));
            Assert.Equal("00112233AABBCCDD", akey.AKEY);
            Assert.Equal("4822679907192029", akey.EAKEY);
            Assert.Equal("45035996579124856", akey.sMEID);
            Assert.Equal(checksum, akey.CheckSum);
            Assert.Equal("0x00112233AABBCCDD", ReadItem(25, 8));
        }

        [Fact]
        public void NVItemWrittenInHexReadsBack()
        {
            WriteItem(4, "0x1234");
            WriteItem(6, "0x123");

            Assert.Equal("0x1234", ReadItem(4, 2));
            // A value shorter than the item's byte count is zero-padded: 0x123 read over two bytes
            // gives 0x0123, and 0x5 over one byte gives 0x05.
            Assert.Equal("0x0123", ReadItem(6, 2));
        }

        [Fact]
        public void NVItemRulesForCharSingleDigitAndUnwrittenItems()
        {
            WriteItem(5, "hello", "Char");
            WriteItem(6, "0x5");

            Assert.Equal("hello", ReadItem(5, 5, "Char"));
            Assert.Equal("0x05", ReadItem(6, 1));
            // Item 7 was never written, so the read fails and ReadItem turns that into null.
            Assert.Null(ReadItem(7, 1));
        }

        [Fact]
        public void NVEFSSyncSucceeds()
        {
            Assert.True(new NV_Functions { EFS_SyncTimeout = 10 }.NV_EFSSync());
        }
    }
}
