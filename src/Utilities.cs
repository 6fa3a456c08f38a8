using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;

namespace ServiceProgramming
{
    /// <summary>
    /// Conversions and file functions the test classes share.
    /// </summary>
    class Utilities
    {
        /// <summary>
        /// Returns length hex digit values, least significant first: element 0 is the value of
        /// the last digit, and elements past the text are zero. Throws on a character that is not
        /// a hex digit.
        /// </summary>
        public byte[] ConvertStringToByteArray(string text, int length)
        {
            byte[] values = new byte[length];
            for (int i = 0; i < length && i < text.Length; i++)
            {
                values[i] = byte.Parse(text[text.Length - 1 - i].ToString(), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            }
            return values;
        }

        /// <summary>
        /// The first count bytes as upper-case two-digit hex.
        /// </summary>
        public void ConvertByteArrayToHexString(byte[] bytes, int count, out string text)
        {
            text = BitConverter.ToString(bytes, 0, count).Replace("-", "");
        }

        /// <summary>
        /// The MD5 of a file as upper-case hex.
        /// </summary>
        public void GetFileChecksum(string path, out string text)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                text = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
            }
        }
    }
}
