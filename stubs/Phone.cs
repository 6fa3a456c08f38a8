// Stand-in for the phone library (QC.QMSLPhone) and the phone behind it. The phone is a device and
// is not rebuilt: Phone simulates one whose whole state lives in the folder named by the
// environment variable QMSL_PHONE_DIR. Every call reads and writes that folder and nothing is
// cached, so separate runs of the station see one phone.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using QC.StaticMethodCollection;

namespace QC.QMSLPhone
{
    /// <summary>
    /// NV item ids; other ids are cast from their numbers.
    /// </summary>
    public enum nv_items_enum_type
    {
        NV_ESN_I = 0,
        NV_MEID_I = 1943
    }

    /// <summary>
    /// An A-key in hex and decimal with its checksum.
    /// </summary>
    public struct AKey_Info
    {
        public string akeyHex;
        public string akeyDecimal;
        public string akeyChecksum;
    }

    /// <summary>
    /// The simulated phone.
    /// </summary>
    public class Phone
    {
        /// <summary>
        /// Result of reading NV items from a QCN file.
        /// </summary>
        public enum QMSL_NV_RESULT_CODE
        {
            NV_SUCCESS = 0,
            NV_FILE_NOT_FOUND = 1,
            NV_FILE_MALFORMED = 2
        }

        private const int SpcItem = 85;
        private const int AKeyItem = 25;
        private const int MaxItemLength = 128;

        #region Phone folder

        /// <summary>
        /// True while QMSL_PHONE_DIR names an existing folder.
        /// </summary>
        public bool IsPhoneConnected()
        {
            string folder = Environment.GetEnvironmentVariable("QMSL_PHONE_DIR");
            return !string.IsNullOrEmpty(folder) && Directory.Exists(folder);
        }

        private string PhonePath(params string[] parts)
        {
            if (!IsPhoneConnected())
            {
                throw new InvalidOperationException("Phone not connected");
            }
            return Path.Combine(Environment.GetEnvironmentVariable("QMSL_PHONE_DIR"), Path.Combine(parts));
        }

        private string ItemPath(nv_items_enum_type item)
        {
            return PhonePath("nv", ((int)item).ToString(CultureInfo.InvariantCulture));
        }

        private string EfsPath(string efsPath)
        {
            string root = PhonePath("efs");
            Directory.CreateDirectory(root);
            return Path.Combine(root, efsPath.TrimStart('/'));
        }

        private bool Load<T>(string name, out T value)
        {
            string file = PhonePath("pdr", name + ".xml");
            value = default(T);
            if (!File.Exists(file))
            {
                return false;
            }
            using (FileStream stream = File.OpenRead(file))
            {
                value = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
            return true;
        }

        private void Save<T>(string name, T value)
        {
            string file = PhonePath("pdr", name + ".xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (FileStream stream = File.Create(file))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }
        }

        /// <summary>
        /// The phone's SPC is NV item 85 as six ASCII digits, 000000 while it was never written.
        /// </summary>
        private bool SpcAccepted(string spc, out string errorMessage)
        {
            string file = ItemPath((nv_items_enum_type)SpcItem);
            string phoneSpc = File.Exists(file) ? Encoding.ASCII.GetString(File.ReadAllBytes(file).Take(6).ToArray()) : "000000";
            errorMessage = spc == phoneSpc ? "" : "SPC rejected";
            return errorMessage == "";
        }

        #endregion

        #region Version and NV items

        /// <summary>
        /// The first and second lines of the phone's version file.
        /// </summary>
        public void GetPhoneVersionInfo(out string amssRelease, out string compileDate)
        {
            string[] lines = File.ReadAllLines(PhonePath("version"));
            amssRelease = lines[0];
            compileDate = lines[1];
        }

        /// <summary>
        /// Stores the first length bytes as the item.
        /// </summary>
        public void NVWrite(nv_items_enum_type item, byte[] data, short length)
        {
            if (length < 0 || length > MaxItemLength)
            {
                throw new ArgumentOutOfRangeException("length", "An NV item holds at most 128 bytes");
            }
            string file = ItemPath(item);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, data.Take(length).ToArray());
        }

        /// <summary>
        /// Copies the stored item into the buffer, zeros after it.
        /// </summary>
        public void NVRead(nv_items_enum_type item, byte[] buffer, short length)
        {
            string file = ItemPath(item);
            if (!File.Exists(file))
            {
                throw new IOException("NV item " + item + " was never written");
            }
            byte[] stored = File.ReadAllBytes(file);
            int count = Math.Min(length, buffer.Length);
            Array.Clear(buffer, 0, count);
            Array.Copy(stored, buffer, Math.Min(stored.Length, count));
        }

        /// <summary>
        /// The stand-in writes everything at once, so there is nothing to wait for.
        /// </summary>
        public void EFS_SyncWithWait(int timeout)
        {
            PhonePath();
        }

        /// <summary>
        /// 80 followed by the last 3 bytes of the SHA-1 of the MEID.
        /// </summary>
        public void ReadPseudoESN(out string pesn)
        {
            byte[] meid = new byte[7];
            NVRead(nv_items_enum_type.NV_MEID_I, meid, 7);
            Array.Reverse(meid);
            byte[] hash;
            using (SHA1 sha = SHA1.Create())
            {
                hash = sha.ComputeHash(meid);
            }
            pesn = "80" + BitConverter.ToString(hash, hash.Length - 3).Replace("-", "");
        }

        #endregion

        #region A-key

        /// <summary>
        /// A plain stand-in for the CAVE A-key checksum, which is not rebuilt: six decimal digits
        /// taken from a SHA-1 of the key and the ESN or MEID.
        /// </summary>
        public void GenerateAKeyChecksum(string akeyHex, string esnOrMeid, out string checksum)
        {
            byte[] hash;
            using (SHA1 sha = SHA1.Create())
            {
                hash = sha.ComputeHash(Encoding.ASCII.GetBytes(akeyHex + "/" + esnOrMeid));
            }
            checksum = (BitConverter.ToUInt32(hash, 0) % 1000000).ToString("D6", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A random 64-bit A-key with its checksum.
        /// </summary>
        public void GenerateAKeyInfo(string esnOrMeid, out AKey_Info info)
        {
            byte[] random = new byte[8];
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(random);
            }
            ulong key = BitConverter.ToUInt64(random, 0);
            info = new AKey_Info();
            info.akeyHex = key.ToString("X16", CultureInfo.InvariantCulture);
            info.akeyDecimal = key.ToString(CultureInfo.InvariantCulture);
            GenerateAKeyChecksum(info.akeyHex, esnOrMeid, out info.akeyChecksum);
        }

        /// <summary>
        /// Stores the key as NV item 25, least significant byte first.
        /// </summary>
        public bool WriteAKeyNumber(string akeyHex, string spc)
        {
            string errorMessage;
            if (!SpcAccepted(spc, out errorMessage))
            {
                return false;
            }
            ulong key = ulong.Parse(akeyHex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            NVWrite((nv_items_enum_type)AKeyItem, BitConverter.GetBytes(key), 8);
            return true;
        }

        #endregion

        #region EFS

        /// <summary>
        /// Creates an EFS folder whose parent exists.
        /// </summary>
        public void EFSCreateDirectory(string efsPath)
        {
            string folder = EfsPath(efsPath).TrimEnd('/');
            if (Directory.Exists(folder) || File.Exists(folder))
            {
                throw new IOException(efsPath + " already exists");
            }
            if (!Directory.Exists(Path.GetDirectoryName(folder)))
            {
                throw new DirectoryNotFoundException("The parent of " + efsPath + " does not exist");
            }
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// Removes an empty EFS folder.
        /// </summary>
        public void EFSRemoveDirectory(string efsPath)
        {
            Directory.Delete(EfsPath(efsPath), false);
        }

        /// <summary>
        /// Removes an EFS folder with all it holds.
        /// </summary>
        public void EFSRemoveTree(string efsPath)
        {
            Directory.Delete(EfsPath(efsPath), true);
        }

        /// <summary>
        /// Throws unless the EFS folder exists.
        /// </summary>
        public void EFSVerifyDirectory(string efsPath)
        {
            if (!Directory.Exists(EfsPath(efsPath)))
            {
                throw new DirectoryNotFoundException(efsPath + " does not exist");
            }
        }

        /// <summary>
        /// Copies a local file into an existing EFS folder.
        /// </summary>
        public void EFSWriteFile(string localPath, string efsPath)
        {
            File.Copy(localPath, EfsPath(efsPath), true);
        }

        /// <summary>
        /// Copies an EFS file to the local path.
        /// </summary>
        public void EFSReadFile(string localPath, string efsPath)
        {
            File.Copy(EfsPath(efsPath), localPath, true);
        }

        /// <summary>
        /// Deletes an EFS file.
        /// </summary>
        public void EFSDeleteFile(string efsPath)
        {
            string file = EfsPath(efsPath);
            if (!File.Exists(file))
            {
                throw new FileNotFoundException(efsPath + " does not exist");
            }
            File.Delete(file);
        }

        /// <summary>
        /// Copies a local item file into EFS, creating its folders.
        /// </summary>
        public void EFS_Put_ItemFile(string localPath, string efsPath)
        {
            string file = EfsPath(efsPath);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.Copy(localPath, file, true);
        }

        /// <summary>
        /// Copies an EFS item file of the given size to the local path.
        /// </summary>
        public void EFS_Get_ItemFile(string localPath, string efsPath, byte length)
        {
            string file = EfsPath(efsPath);
            if (new FileInfo(file).Length != length)
            {
                throw new IOException(efsPath + " is not " + length + " bytes long");
            }
            File.Copy(file, localPath, true);
        }

        /// <summary>
        /// Copies the whole EFS into localFolder and sets 0, once in the phone's life; every later
        /// call sets 1 and copies nothing.
        /// </summary>
        public void EFS_Make_GoldenCopy(string localFolder, ref long result)
        {
            string mark = PhonePath("golden");
            if (File.Exists(mark))
            {
                result = 1;
                return;
            }
            string root = EfsPath("");
            Directory.CreateDirectory(localFolder);
            foreach (string folder in Directory.GetDirectories(root, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.Combine(localFolder, folder.Substring(root.Length + 1)));
            }
            foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, Path.Combine(localFolder, file.Substring(root.Length + 1)), true);
            }
            File.WriteAllText(mark, DateTime.Now.ToString("o"));
            result = 0;
        }

        #endregion

        #region PRL

        /// <summary>
        /// Takes a PRL file whose first two bytes hold its length as the NAM's PRL.
        /// </summary>
        public bool RestorePRLFile(string path, string spc, int nam, out string errorMessage)
        {
            if (!SpcAccepted(spc, out errorMessage))
            {
                return false;
            }
            byte[] prl = File.ReadAllBytes(path);
            if (prl.Length < 2 || (prl[0] << 8 | prl[1]) != prl.Length)
            {
                errorMessage = "The PRL's first two bytes do not give its length";
                return false;
            }
            string file = PhonePath("prl", nam.ToString(CultureInfo.InvariantCulture));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, prl);
            return true;
        }

        /// <summary>
        /// Writes the NAM's PRL to path.
        /// </summary>
        public bool BackupPRLFile(string path, string spc, int nam, out string errorMessage)
        {
            if (!SpcAccepted(spc, out errorMessage))
            {
                return false;
            }
            string file = PhonePath("prl", nam.ToString(CultureInfo.InvariantCulture));
            if (!File.Exists(file))
            {
                errorMessage = "NAM " + nam + " holds no PRL";
                return false;
            }
            File.Copy(file, path, true);
            return true;
        }

        #endregion

        #region QCN

        /// <summary>
        /// Reads a QCN file of the stand-in's format: one item a line, decimal id, a space, hex
        /// bytes. Throws FormatException for a malformed line.
        /// </summary>
        private static List<KeyValuePair<int, byte[]>> ReadQcnFile(string path)
        {
            List<KeyValuePair<int, byte[]>> items = new List<KeyValuePair<int, byte[]>>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split(' ');
                if (parts.Length != 2 || parts[1].Length % 2 != 0 || parts[1].Length > 2 * MaxItemLength)
                {
                    throw new FormatException("Malformed QCN line: " + line);
                }
                byte[] data = new byte[parts[1].Length / 2];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = byte.Parse(parts[1].Substring(2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
                }
                items.Add(new KeyValuePair<int, byte[]>(int.Parse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture), data));
            }
            return items;
        }

        /// <summary>
        /// Writes every NV item of the phone to path.
        /// </summary>
        public bool CreateQCNFile(string path, string spc, out string errorMessage)
        {
            if (!SpcAccepted(spc, out errorMessage))
            {
                return false;
            }
            string folder = PhonePath("nv");
            Directory.CreateDirectory(folder);
            IEnumerable<string> lines = Directory.GetFiles(folder)
                .OrderBy(file => int.Parse(Path.GetFileName(file), CultureInfo.InvariantCulture))
                .Select(file => Path.GetFileName(file) + " " + BitConverter.ToString(File.ReadAllBytes(file)).Replace("-", ""));
            File.WriteAllLines(path, lines);
            return true;
        }

        /// <summary>
        /// Writes each item of a QCN file to the phone, or nothing when the file is missing or
        /// malformed. The simulated phone needs no reset, so skipReset changes nothing.
        /// </summary>
        public bool RestoreQCNFile(string path, string spc, bool skipReset, out string errorMessage)
        {
            if (!SpcAccepted(spc, out errorMessage))
            {
                return false;
            }
            List<KeyValuePair<int, byte[]>> items;
            try
            {
                items = ReadQcnFile(path);
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
            foreach (KeyValuePair<int, byte[]> item in items)
            {
                NVWrite((nv_items_enum_type)item.Key, item.Value, (short)item.Value.Length);
            }
            return true;
        }

        /// <summary>
        /// Counts the items of a QCN file.
        /// </summary>
        public void LoadNVsFromQCN(string path, ref int count, out int result)
        {
            if (!File.Exists(path))
            {
                result = (int)QMSL_NV_RESULT_CODE.NV_FILE_NOT_FOUND;
                return;
            }
            try
            {
                count = ReadQcnFile(path).Count;
                result = (int)QMSL_NV_RESULT_CODE.NV_SUCCESS;
            }
            catch (FormatException)
            {
                result = (int)QMSL_NV_RESULT_CODE.NV_FILE_MALFORMED;
            }
        }

        #endregion

        #region Profiles by NAI index

        /// <summary>
        /// Stores the directory number of an index: digits only, at most 15.
        /// </summary>
        public void WriteMDN(int index, string spc, string mdn, out string errorMessage)
        {
            if (!SpcAccepted(spc, out errorMessage))
            {
                return;
            }
            if (string.IsNullOrEmpty(mdn) || mdn.Length > 15 || !mdn.All(c => c >= '0' && c <= '9'))
            {
                errorMessage = "An MDN is 1 to 15 digits";
                return;
            }
            Save("mdn_" + index, mdn);
        }

        /// <summary>
        /// The stored directory number, as both numbers.
        /// </summary>
        public void ReadMDN(int index, string spc, out string mdn, out string pcsMdn, out string errorMessage)
        {
            mdn = "";
            if (SpcAccepted(spc, out errorMessage) && !Load("mdn_" + index, out mdn))
            {
                errorMessage = "No MDN at NAI index " + index;
            }
            mdn = mdn ?? "";
            pcsMdn = mdn;
        }

        /// <summary>
        /// MCC digits 1-3, 11_12 digits 4-5, MIN2 digits 6-8, MIN1 digits 9-15, ACCOL the last
        /// digit; all empty without an IMSI.
        /// </summary>
        private static void SplitIMSI(string imsi, out string mcc, out string elevenTwelve, out string min1, out string min2, out string accol)
        {
            mcc = elevenTwelve = min1 = min2 = accol = "";
            if (imsi == null || imsi.Length != 15)
            {
                return;
            }
            mcc = imsi.Substring(0, 3);
            elevenTwelve = imsi.Substring(3, 2);
            min2 = imsi.Substring(5, 3);
            min1 = imsi.Substring(8, 7);
            accol = imsi.Substring(14, 1);
        }

        /// <summary>
        /// Stores the 15 IMSI digits, given least significant first, and answers their split.
        /// </summary>
        public void WritePDR_IMSI(int index, byte[] digits, string spc, out string mcc, out string elevenTwelve, out string min1, out string min2, out string accol, out string errorMessage)
        {
            string imsi = "";
            if (SpcAccepted(spc, out errorMessage))
            {
                if (digits == null || digits.Length != 15 || digits.Any(digit => digit > 9))
                {
                    errorMessage = "An IMSI is 15 decimal digits";
                }
                else
                {
                    imsi = string.Concat(digits.Reverse().Select(digit => digit.ToString(CultureInfo.InvariantCulture)));
                    Save("imsi_" + index, imsi);
                }
            }
            SplitIMSI(imsi, out mcc, out elevenTwelve, out min1, out min2, out accol);
        }

        /// <summary>
        /// The split of the stored IMSI.
        /// </summary>
        public void ReadPDR_IMSI(int index, string spc, out string mcc, out string elevenTwelve, out string min1, out string min2, out string accol, out string errorMessage)
        {
            string imsi = "";
            if (SpcAccepted(spc, out errorMessage) && !Load("imsi_" + index, out imsi))
            {
                errorMessage = "No IMSI at NAI index " + index;
            }
            SplitIMSI(imsi, out mcc, out elevenTwelve, out min1, out min2, out accol);
        }

        /// <summary>
        /// Stores the profile; when it is active, its index becomes the active profile.
        /// </summary>
        public void WritePDR_NAI_Info(int index, string spc, NAI_Info info, out string errorMessage)
        {
            if (!SpcAccepted(spc, out errorMessage))
            {
                return;
            }
            Save("nai_" + index, info);
            Save("enabled_" + index, info.enabled);
            if (info.active)
            {
                Save("active", index);
            }
        }

        /// <summary>
        /// The stored profile, active only for the active index.
        /// </summary>
        public void ReadPDR_NAI_Info(int index, string spc, out NAI_Info info, out string errorMessage)
        {
            info = new NAI_Info();
            if (!SpcAccepted(spc, out errorMessage))
            {
                return;
            }
            if (!Load("nai_" + index, out info))
            {
                info = new NAI_Info();
                errorMessage = "No NAI profile at index " + index;
                return;
            }
            Load("enabled_" + index, out info.enabled);
            int active;
            Load("active", out active);
            info.active = active == index;
        }

        /// <summary>
        /// Sets the profile's enabled flag.
        /// </summary>
        public void WriteNAIEnable(int index, string spc, bool enabled, out string errorMessage)
        {
            if (SpcAccepted(spc, out errorMessage))
            {
                Save("enabled_" + index, enabled);
            }
        }

        /// <summary>
        /// The profile's enabled flag, false when never set.
        /// </summary>
        public void ReadNAIEnable(int index, string spc, out bool enabled, out string errorMessage)
        {
            enabled = false;
            if (SpcAccepted(spc, out errorMessage))
            {
                Load("enabled_" + index, out enabled);
            }
        }

        /// <summary>
        /// Sets the phone's active profile index.
        /// </summary>
        public void WriteActiveNAIProfile(string spc, int index, out string errorMessage)
        {
            if (SpcAccepted(spc, out errorMessage))
            {
                Save("active", index);
            }
        }

        /// <summary>
        /// The phone's active profile index, 0 when never set.
        /// </summary>
        public void ReadActiveNAIProfile(string spc, out int index, out string errorMessage)
        {
            index = 0;
            if (SpcAccepted(spc, out errorMessage))
            {
                Load("active", out index);
            }
        }

        /// <summary>
        /// Stores the HA and AAA shared secrets of an index.
        /// </summary>
        public void WriteNAIPassword(int index, string spc, string haSecret, string aaaSecret, out string errorMessage)
        {
            if (SpcAccepted(spc, out errorMessage))
            {
                Save("password_" + index, new string[] { haSecret, aaaSecret });
            }
        }

        /// <summary>
        /// The HA and AAA shared secrets of an index.
        /// </summary>
        public void ReadNAIPassword(int index, string spc, out string haSecret, out string aaaSecret, out string errorMessage)
        {
            string[] secrets = null;
            if (SpcAccepted(spc, out errorMessage) && !Load("password_" + index, out secrets))
            {
                errorMessage = "No NAI password at index " + index;
            }
            haSecret = secrets == null ? "" : secrets[0];
            aaaSecret = secrets == null ? "" : secrets[1];
        }

        #endregion
    }
}
