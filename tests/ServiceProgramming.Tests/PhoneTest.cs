using System;
using System.IO;
using Xunit;

// The tests share the environment and the current folder, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServiceProgramming.Tests
{
    /// <summary>
    /// Gives each test a phone folder of its own (QMSL_PHONE_DIR) and a work folder as the
    /// current folder, with the PDCConsole stand-in of stubs/ on PATH.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        private readonly string previousFolder = Environment.CurrentDirectory;

        /// <summary>
        /// The test's work folder, also the current folder.
        /// </summary>
        protected readonly string Work = Path.Combine(Path.GetTempPath(), "phone-test-" + Guid.NewGuid().ToString("N"));

        static PhoneTest()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "stubs", "PDCConsole")))
            {
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            }
            Environment.SetEnvironmentVariable("PATH", Path.Combine(folder, "stubs") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        protected PhoneTest()
        {
            Directory.CreateDirectory(Work);
            Environment.CurrentDirectory = Work;
            UsePhone("phone");
            File.WriteAllLines(Path.Combine(PhoneFolder, "version"), new[] { "M8960A-1.0.1", "Jan 01 2026 12:00:00" });
        }

        /// <summary>
        /// The folder of the phone in use.
        /// </summary>
        protected string PhoneFolder
        {
            get { return Environment.GetEnvironmentVariable("QMSL_PHONE_DIR"); }
        }

        /// <summary>
        /// Connects a new empty phone.
        /// </summary>
        protected void UsePhone(string name)
        {
            string folder = Path.Combine(Work, name);
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("QMSL_PHONE_DIR", folder);
        }

        /// <summary>
        /// Writes an NV item through NV_Functions.
        /// </summary>
        protected static void WriteItem(int id, string value, string type = "Hex")
        {
            NV_Functions nv = new NV_Functions { NV_ID = id, NV_InputValue = value, NV_Type = type };
            Assert.True(nv.NV_WriteItem());
        }

        /// <summary>
        /// Reads an NV item through NV_Functions, null when the read fails.
        /// </summary>
        protected static string ReadItem(int id, int numberOfBytes, string type = "Hex")
        {
            NV_Functions nv = new NV_Functions { NV_ID = id, NV_NumBytes = numberOfBytes, NV_Type = type };
            return nv.NV_ReadItem() ? nv.NV_OutputValue : null;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previousFolder;
            Environment.SetEnvironmentVariable("QMSL_PHONE_DIR", null);
            Directory.Delete(Work, true);
        }
    }
}
