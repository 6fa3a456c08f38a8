/*
 * Drives the EFS steps on the per-test phone folder. It covers directories being created, checked
 * and removed; files copied both ways with an MD5 checksum; NV item files; a one-time golden
 * backup; and MBN configuration loads. Verify wraps EFSVerifyDirectory, and Download loads a.mbn
 * under a given description with fixed options, so tests vary only the folder or the description.
 * Later asserts in a test depend on the phone state that earlier steps left.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Xunit;

namespace ServiceProgramming.Tests
{
    /// <summary>
    /// Folders, files and item files on the phone's EFS, its golden backup and MBN configurations.
    /// </summary>
    public class EfsTests : PhoneTest
    {
        private static bool Verify(string folder, bool invertLogic = false)
        {
            return new EFS_Functions { DirectoryName = folder, InvertLogic = invertLogic }.EFSVerifyDirectory();
        }

        private static bool Download(string description)
        {
            // The three SelectOption values are the same in every download here, so only the
            // description and the contents of a.mbn differ between calls.
            return new EFS_Functions().DownloadMBNConfiguration("a.mbn", description,
                EFS_Functions.SelectOption.Yes, EFS_Functions.SelectOption.No, EFS_Functions.SelectOption.Yes);
        }

        [Fact]
        public void EFSDirectoriesAreCreatedVerifiedAndRemoved()
        {
            Assert.True(new EFS_Functions { DirectoryName = "/data" }.EFSCreateDirectory());
            // The parent is created first. The child is then removed alone, created again, and
            // finally removed together with its parent by EFSRemoveTree.
            Assert.True(new EFS_Functions { DirectoryName = "/data/sub" }.EFSCreateDirectory());
            Assert.True(Verify("/data/sub"));
            Assert.True(new EFS_Functions { DirectoryName = "/data/sub" }.EFSRemoveDirectory());
            Assert.False(Verify("/data/sub"));
            Assert.True(new EFS_Functions { DirectoryName = "/data/sub" }.EFSCreateDirectory());
            Assert.True(new EFS_Functions { DirectoryName = "/data" }.EFSRemoveTree());
            Assert.False(Verify("/data"));
        }

        [Fact]
        public void EFSVerifyDirectoryWithInvertLogicPassesOnlyForAMissingFolder()
        {
            // With InvertLogic the check passes while /data is absent and fails once the folder
            // exists.
            Assert.True(Verify("/data", true));
            Assert.True(new EFS_Functions { DirectoryName = "/data" }.EFSCreateDirectory());
            Assert.False(Verify("/data", true));
        }

        [Fact]
        public void EFSFileIsWrittenReadWithItsChecksumAndDeleted()
        {
            File.WriteAllText("a.txt", "service data");
            string checksum;
            using (MD5 md5 = MD5.Create())
            {
                // The expected checksum is the MD5 of the local file as upper-case hex without
                // dashes, which is the form FileCheckSum is compared in.
                checksum = BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes("a.txt"))).Replace("-", "");
            }
            EFS_Functions read = new EFS_Functions { LocalPathFileName = "b.txt", EFSPathFileName = "/a.txt" };

            Assert.True(new EFS_Functions { FileName = "a.txt", EFSPathFileName = "/a.txt" }.EFSWriteFile());
            Assert.True(read.EFSReadFile());
            Assert.Equal("service data", File.ReadAllText("b.txt"));
            Assert.Equal(checksum, read.FileCheckSum);
            // EFSDeleteFile takes the phone path in FileName. The read after it fails because
            // /a.txt is gone.
            Assert.True(new EFS_Functions { FileName = "/a.txt" }.EFSDeleteFile());
            Assert.False(new EFS_Functions { LocalPathFileName = "c.txt", EFSPathFileName = "/a.txt" }.EFSReadFile());
        }

        [Fact]
        public void EFSNvItemFileIsPutAndGotBackAtItsLength()
        {
            File.WriteAllBytes("item", new byte[] { 1, 2, 3, 4 });

            Assert.True(new EFS_Functions { LocalPathFileName = "item", EFSPathFileName = "/nv/item_files/x" }.EFS_Put_NvItem());
            Assert.True(new EFS_Functions { LocalPathFileName = "got", EFSPathFileName = "/nv/item_files/x", EfsFileLength = 4 }.EFS_Get_NvItem());
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes("got"));
            // Asking for 5 bytes of the 4-byte item file fails.
            Assert.False(new EFS_Functions { LocalPathFileName = "other", EFSPathFileName = "/nv/item_files/x", EfsFileLength = 5 }.EFS_Get_NvItem());
        }

        [Fact]
        public void EfsGoldenBackupIsMadeOnceInAPhonesLife()
        {
            File.WriteAllText("a.txt", "golden");
            Assert.True(new EFS_Functions { FileName = "a.txt", EFSPathFileName = "/a.txt" }.EFSWriteFile());

            Assert.True(new EFS_Functions { EFS_GoldenBackup = "gold" }.EfsCreateGoldenBackup());
            Assert.Equal("golden", File.ReadAllText("gold/a.txt"));
            // A second backup fails even under a different folder name, because this phone already
            // has one.
            Assert.False(new EFS_Functions { EFS_GoldenBackup = "again" }.EfsCreateGoldenBackup());
        }

        [Fact]
        public void DownloadMBNConfigurationLoadsAndActivatesTheChosenSubscriptions()
        {
            File.WriteAllText("a.mbn", "Carrier A\nconfiguration\n");

            Assert.True(Download("Carrier A"));
            // configs lists the loaded description, and active holds the two lines produced by the
            // helper's options.
            Assert.Equal(new[] { "Carrier A" }, File.ReadAllLines(Path.Combine(PhoneFolder, "pdc", "configs")));
            Assert.Equal(new[] { "0 0", "2 0" }, File.ReadAllLines(Path.Combine(PhoneFolder, "pdc", "active")));
        }

        [Fact]
        public void DownloadMBNConfigurationLoadsOnceAndFailsForAnUnknownDescription()
        {
            // "Carrier AB" is loaded first. The configs list then shows "Carrier A" added as an
            // entry of its own rather than matched to the longer name, and only once despite two
            // loads.
            File.WriteAllText("a.mbn", "Carrier AB\n");
            Assert.True(Download("Carrier AB"));
            File.WriteAllText("a.mbn", "Carrier A\nconfiguration\n");

            Assert.True(Download("Carrier A"));
            Assert.True(Download("Carrier A"));
            Assert.Equal(new[] { "Carrier AB", "Carrier A" }, File.ReadAllLines(Path.Combine(PhoneFolder, "pdc", "configs")));
            // a.mbn now describes Carrier A, so asking for Carrier B fails.
            Assert.False(Download("Carrier B"));
        }
    }
}
