/*
 * Records and checks a fingerprint of a document file: its name, last write time and a 32-bit
 * checksum of its bytes, plus the check date, a version string and a template number. Create
 * builds a record from a file on disk, and Save flattens it into key/value rows of a TransportDS.
 * The constructors rebuild a record from such rows, or from an archive read by
 * SerialDS.DeSerialize. Check then compares a file's name and checksum with the record and throws
 * InvalidIntegrityException on a mismatch.
 */
using System;
using System.Collections;
using Campus.CheckRequirements.Common.DataSets;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Globalization;

namespace Campus.CheckRequirements.Common
{
    public class TransportService
    {
        private DateTime _CheckDate;
        private DateTime _DocumentLastWriteTime;
        private string _DocumentFileName;
        private int _DocumentHash;
        private string _DllVersion;
        private int _WorkTemlateID;

        public DateTime CheckDate { get { return _CheckDate; } }
        public DateTime DocumentLastWriteTime { get { return _DocumentLastWriteTime; } }
        public string DocumentFileName { get { return _DocumentFileName; } }
        public int DocumentHash { get { return _DocumentHash; } }
        public string DllVersion { get { return _DllVersion; } }
        public int WorkTemlateID { get { return _WorkTemlateID; } }

        public TransportService(TransportDS ds)
        {
            Init(ds);
        }

        public TransportService(string FileName, string zip7ZExePath = "")
        {
            TransportDS ds = new TransportDS();
            SerialDS.DeSerialize(ds, FileName, zip7ZExePath);
            Init(ds);
        }

        /// <summary>
        /// Used only by Create, which fills the fields directly.
        /// </summary>
        private TransportService() { }

        /// <summary>
        /// Values are written with the invariant culture to match the parsing in Init, and dates in
        /// the invariant general format keep whole seconds only. Hashtable order is not fixed, so
        /// rows may come out in any order; Init tolerates this because it dispatches on each key.
        /// </summary>
        public TransportDS Save()
        {
            Hashtable ht = new Hashtable();
            ht.Add("CheckDate", CheckDate.ToString(CultureInfo.InvariantCulture));
            ht.Add("DocumentLastWriteTime", DocumentLastWriteTime.ToString(CultureInfo.InvariantCulture));
            ht.Add("DocumentFileName", DocumentFileName);
            ht.Add("DocumentHash", DocumentHash.ToString(CultureInfo.InvariantCulture));
            ht.Add("DllVersion", DllVersion);
            ht.Add("WorkTemlateID", WorkTemlateID.ToString(CultureInfo.InvariantCulture));

            TransportDS ds = new TransportDS();
            foreach (string key in ht.Keys)
            {
                TransportDS.Element t = (TransportDS.Element)ds.Elements.NewElement();
                t.Key = key;
                t.Value = (string)ht[key];
                ds.Elements.AddElement(t);
            }
            ds.AcceptChanges();
            return ds;
        }

        /// <summary>
        /// Only the file name without its directory and the checksum are compared. The stored last
        /// write time and check date play no part.
        /// </summary>
        public void Check(string FileName)
        {
            FileInfo fi = new FileInfo(FileName);
            if (fi.Name != DocumentFileName)
                throw new InvalidIntegrityException(
                    "Имя файла в хранилище «" + fi.Name
                    + "» отличается от имени проверенного файла «" + DocumentFileName
                    + "»");
            if (GetHash(fi) != DocumentHash)
                throw new InvalidIntegrityException("Содержимое файла в хранилище отличается от содержимого проверенного файла");
        }

        private void Init(TransportDS ds)
        {
            // A missing key, or a value that fails to parse, leaves the field at its default
            // (DateTime.MinValue or 0) and only writes a trace line. If a key repeats, the last
            // row wins.
            foreach (DataRow dr in ds.Elements.Select())
            {
                TransportDS.Element el = (TransportDS.Element)dr;
                switch (el.Key)
                {
                    case "CheckDate":
                        try
                        {
                            _CheckDate = DateTime.Parse(el.Value, CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            Trace.WriteLine("TransportService.Init: Element «CheckDate» parse error");
                        }
                        break;
                    case "DocumentLastWriteTime":
                        try
                        {
                            _DocumentLastWriteTime = DateTime.Parse(el.Value, CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            Trace.WriteLine("TransportService.Init: Element «DocumentLastWriteTime» parse error");
                        }
                        break;
                    case "DocumentFileName":
                        _DocumentFileName = el.Value;
                        break;
                    case "DocumentHash":
                        try
                        {
                            _DocumentHash = int.Parse(el.Value, CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            Trace.WriteLine("TransportService.Init: Element «DocumentHash» parse error");
                        }
                        break;
                    case "DllVersion":
                        _DllVersion = el.Value;
                        break;
                    case "WorkTemlateID":
                        try
                        {
                            _WorkTemlateID = int.Parse(el.Value, CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            Trace.WriteLine("TransportService.Init: Element «WorkTemlateID» parse error");
                        }
                        break;
                    default:
                        Trace.WriteLine("TransportService.Init: Element unknown «" + el.Key + "»");
                        break;
                }
            }
        }

        /// <summary>
        /// Any failure, such as a missing or unreadable file when the hash is computed, is traced
        /// and returned as null rather than thrown.
        /// </summary>
        public static TransportService Create(string FileName, string DllVersion, int WorkTemplateID)
        {
            try
            {
                TransportService Ret = new TransportService();

                Ret._CheckDate = DateTime.Now;
                Ret._DllVersion = DllVersion;
                Ret._WorkTemlateID = WorkTemplateID;
                FileInfo info = new FileInfo(FileName);
                Ret._DocumentLastWriteTime = info.LastWriteTime;
                Ret._DocumentFileName = info.Name;
                Ret._DocumentHash = GetHash(info);
                return Ret;
            }
            catch (Exception err)
            {
                Trace.WriteLine("TransportService.Create: " + err.Message);
                return null;
            }
        }

        /// <summary>
        /// The file is read into a buffer rounded up to a multiple of 4, so trailing bytes are
        /// zero-padded: a 5-byte file gives an 8-byte buffer. Each 4-byte group is taken as a
        /// big-endian int and XORed into the running hash after the hash is rotated left by one
        /// bit.
        /// </summary>
        private static int GetHash(FileInfo Info)
        {
            byte[] buff = new byte[0];
            using (FileStream file = Info.OpenRead())
            {
                int len = (int)file.Length;
                buff = new byte[(len + 3) / 4 * 4];
                file.Read(buff, 0, len);
            }
            int hash = 0;
            for (int i = 0; i < buff.Length; i += 4)
            {
                // (hash >> 31) & 1 takes the top bit that the left shift drops and puts it back at
                // bit 0. Example: hash 0x80000001 rotates to 0x00000003, and XOR with the word
                // 0x00000003 gives 0. An empty file leaves the hash at 0.
                hash = ((hash << 1) | ((hash >> 31) & 0x01)) ^ (
                    (buff[i] << 24) |
                    (buff[i + 1] << 16) |
                    (buff[i + 2] << 8) |
                    (buff[i + 3] << 0));
            }
            return hash;
        }
    }
}
