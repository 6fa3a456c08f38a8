/*
 * Exercises the PRL and QCN backup steps, with files kept under the relative upper-case folders
 * PRL and QCN of the per-test work folder. PrlFunctions and QcnFunctions build the step objects
 * with the SPC "000000". Each test prepares files or NV items, runs a step, and checks both its
 * bool result and the files or items it leaves behind. QCN restores run after UsePhone switches to
 * an empty phone, so any value read back must have come from the file.
 */
using System;
using System.IO;
using Xunit;

namespace ServiceProgramming.Tests
{
    /// <summary>
    /// PRL and QCN files between this machine and the phone. The restore steps upper-case their
    /// whole path, so the folders are relative and upper-case.
    /// </summary>
    public class BackupTests : PhoneTest
    {
        private static readonly byte[] Prl = { 0x00, 0x08, 0x01, 0x2C, 0x10, 0x20, 0x30, 0x40 };

        private static PRL_Functions PrlFunctions(string fileName)
        {
            // Only the file name varies between PRL tests. The folder is already upper-case, so
            // the path still matches after the steps upper-case it.
            return new PRL_Functions { PRLPathFileName = "PRL", FileName = fileName, SPC = "000000" };
        }

        private static QCN_Functions QcnFunctions(string fileName)
        {
            return new QCN_Functions { QCNPathFileName = "QCN", FileName = fileName, SPC = "000000", UseSpecificFilename = true, SkipReset = true };
        }

        [Fact]
        public void ReadPRLVersionTakesBytesThreeAndFour()
        {
            File.WriteAllBytes("v.prl", Prl);
            // The folder "." points at the work folder, so v.prl is read from where it was just
            // written.
            PRL_Functions prl = new PRL_Functions { PRLPathFileName = ".", FileName = "v.prl" };

            Assert.True(prl.ReadPRLVersion());
            Assert.Equal(300, prl.PRLVersion);
        }

        [Fact]
        public void PRLDownloadedToThePhoneUploadsBackWithExtensionAdded()
        {
            Directory.CreateDirectory("PRL");
            File.WriteAllBytes("PRL/IN.PRL", Prl);

            // The lower-case "in.prl" finds PRL/IN.PRL. The extensionless "back" is written as
            // PRL/BACK.prl, which must then hold the same bytes as Prl.
            Assert.True(PrlFunctions("in.prl").PRLDownloadFile());
            Assert.True(PrlFunctions("back").PRLUploadFile());
            Assert.Equal(Prl, File.ReadAllBytes("PRL/BACK.prl"));
        }

        [Fact]
        public void PRLStepsRefuseMissingFilesFoldersAndExtensions()
        {
            Assert.False(new PRL_Functions { PRLPathFileName = ".", FileName = "none.prl" }.ReadPRLVersion());
            Assert.False(PrlFunctions("in.prl").PRLDownloadFile());
            Directory.CreateDirectory("PRL");
            File.WriteAllBytes("PRL/IN", Prl);
            // A name without an extension fails even though PRL/IN exists.
            Assert.False(PrlFunctions("in").PRLDownloadFile());
        }

        [Fact]
        public void QCNCreatedFromOnePhoneRestoresOntoAnEmptyOne()
        {
            WriteItem(4, "0x1234");
            WriteItem(5, "hello", "Char");
            QCN_Functions create = QcnFunctions("b1");
            Assert.True(create.QCNCreateFile());
            // "b1" comes back upper-cased with ".qcn" appended.
            Assert.Equal("B1.qcn", create.FileName_Out);

            UsePhone("empty");
            Assert.True(QcnFunctions("b1").QCNRestoreFile());
            Assert.Equal("0x1234", ReadItem(4, 2));
            Assert.Equal("hello", ReadItem(5, 5, "Char"));
        }

        [Fact]
        public void QCNRestoreFileWithFullPathRestoresTheItems()
        {
            WriteItem(4, "0x1234");
            Assert.True(QcnFunctions("B2.QCN").QCNCreateFile());

            UsePhone("empty");
            // The full path is given in the case the file was created in, with the SPC and flag
            // passed directly rather than through properties.
            Assert.True(new QCN_Functions().QCNRestoreFileWithFullPath("QCN/B2.QCN", "000000", true));
            Assert.Equal("0x1234", ReadItem(4, 2));
        }

        [Fact]
        public void QCNRestoreFileFailsForAMissingFolder()
        {
            Assert.False(QcnFunctions("b1").QCNRestoreFile());
        }

        [Fact]
        public void QCNNamedAfterSerialNumberAndTimestamp()
        {
            WriteItem(4, "0x1234");
            QCN_Functions byDefault = QcnFunctions("");
            byDefault.UseSpecificFilename = false;
            byDefault.SerialNumber = "";
            byDefault.AddTimestamp = true;
            // The date is taken before the calls, so the expected MMddyyyy part matches the name
            // built on the same day.
            DateTime now = DateTime.Now;
            QCN_Functions bySerial = QcnFunctions("");
            bySerial.UseSpecificFilename = false;
            bySerial.SerialNumber = "sn42";

            Assert.True(byDefault.QCNCreateFile());
            Assert.True(bySerial.QCNCreateFile());
            // With no specific name and an empty serial number, the name starts with N00000000_
            // plus the date. A serial of "sn42" gives SN42.qcn instead.
            Assert.StartsWith("N00000000_" + now.ToString("MMddyyyy"), byDefault.FileName_Out);
            Assert.True(File.Exists("QCN/" + byDefault.FileName_Out));
            Assert.Equal("SN42.qcn", bySerial.FileName_Out);
        }

        [Fact]
        public void GetQCNNvItemCountCountsTheItems()
        {
            WriteItem(4, "0x1234");
            WriteItem(5, "0x56");
            Assert.True(QcnFunctions("b1").QCNCreateFile());
            // The count step is given the upper-case name, without extension, that the create step
            // produced.
            QCN_Functions count = QcnFunctions("B1");
            count.ExpectedNVItemCount = 2;

            Assert.True(count.GetQCNNvItemCount());
            Assert.Equal(2, count.ActualNVItemCount);
        }

        [Fact]
        public void GetQCNNvItemCountFailsBelowExpectedOrForAMissingFile()
        {
            WriteItem(4, "0x1234");
            Assert.True(QcnFunctions("b1").QCNCreateFile());
            QCN_Functions tooFew = QcnFunctions("B1");
            tooFew.ExpectedNVItemCount = 2;

            // A file holding one item is below the expected 2, and a file that does not exist also
            // fails.
            Assert.False(tooFew.GetQCNNvItemCount());
            Assert.False(QcnFunctions("none").GetQCNNvItemCount());
        }
    }
}
