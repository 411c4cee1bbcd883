using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Campus.BaseEngine.Utils;

namespace Campus.Learning.Common
{
    /// <summary>
    /// Хранитель внутренних строк
    /// - поддерживает схему сериализации для объекта DataRow
    /// Дополнительные поля таблицы хранятся в виде зашифрованного (DES) блоба, который
    /// сохраняется в пользовательской колонке этой же таблицы
    /// </summary>
    public class TInnerRowGuard
    {
        /// <summary>
        /// The IV is derived from the class name. Renaming the class changes the IV, and blobs
        /// already stored no longer decrypt.
        /// </summary>
        static readonly byte[] ivec =
            MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(typeof(TInnerRowGuard).Name));

        /// <summary>
        /// Ограничивает набор типов, допустимых при десериализации полей строки
        /// </summary>
        private sealed class RowDataBinder : SerializationBinder
        {
            /// <summary>
            /// Only these types, primitives and UnitySerializationHolder are accepted.
            /// UnitySerializationHolder is how DBNull values are serialized, so it must pass as
            /// well.
            /// </summary>
            static readonly Type[] allowed = new Type[] {
                typeof(string), typeof(decimal), typeof(DateTime), typeof(DateTimeOffset), typeof(TimeSpan),
                typeof(Guid), typeof(DBNull), typeof(byte[]), typeof(object[]), typeof(object[][]) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type t = Type.GetType(typeName + ", " + assemblyName);
                if (t != null && (t.IsPrimitive || Array.IndexOf(allowed, t) >= 0 || t.FullName == "System.UnitySerializationHolder"))
                    return t;
                // Any other type stops deserialization; Restore reports this as a decryption
                // error.
                throw new SerializationException(typeName);
            }
        }

        /// <summary>
        /// Достать из строки поля данных, за исключением DataColumn col
        /// </summary>
        /// <param name="row">строка</param>
        /// <param name="col">пользовательская колонка</param>
        /// <returns>массив объектов (ключ-имя поля/значение-значение поля)</returns>
        static IEnumerable<KeyValuePair<string, object>> StoreFields(DataRow row, DataColumn col)
        {
            // Sorting by column name makes the serialized bytes, and therefore the hashes,
            // independent of the table's column order.
            SortedDictionary<string, object> dict = new SortedDictionary<string, object>();

            foreach (DataColumn item in row.Table.Columns)
            {
                //если поле не datacolumn для хранения данных и не содержит в себе выражение для расчетного поля
                if (item != col && item.Expression == "")
                    dict.Add(item.ColumnName, row[item]);
            }

            return dict;
        }

        /// <summary>
        /// Возвратить в строку поля данных
        /// </summary>
        /// <param name="row">строка</param>
        /// <param name="Data">массив сохраненных данных</param>
        static void RestoreFields(DataRow row, IEnumerable<KeyValuePair<string, object>> Data)
        {
            foreach (KeyValuePair<string, object> item in Data)
            {
                // Names no longer in the table and read-only columns are skipped, so a blob from
                // an older schema restores only the matching fields.
                if (row.Table.Columns.Contains(item.Key) && !row.Table.Columns[item.Key].ReadOnly)
                    row[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// Бинарная сериализация
        /// </summary>
        /// <param name="row"> Выходной пакет данных</param>
        /// <returns></returns>
        static byte[] BinarySerialize(IEnumerable<KeyValuePair<string, object>> row)
        {
            var resparray = new List<object[]>();
            foreach (var itm in row)
            {
                object data = itm.Value;
                // DateTime values are cut to whole seconds, for example 10:15:30.750 becomes
                // 10:15:30. Hashes therefore ignore sub-second differences.
                if (data.GetType() == typeof(DateTime))
                {
                    var d = (DateTime)data;
                    data = d.Date.AddHours(d.Hour).AddMinutes(d.Minute).AddSeconds(d.Second);
                }
                // Each field becomes a two-element object[] {name, value}. BinaryDeserialize
                // expects exactly this object[][] shape.
                resparray.Add(new object[] { itm.Key, data });
            }
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(ms, resparray.ToArray());
                return ms.ToArray();
            };
        }

        /// <summary>
        /// Бинарная десериализация
        /// </summary>
        /// <param name="rowdata">Буфер "сырых" данных</param>
        /// <returns> выходной массив</returns>
        static IEnumerable<KeyValuePair<string, object>> BinaryDeserialize(byte[] rowdata)
        {
            SortedDictionary<string, object> dict = new SortedDictionary<string, object>();
            using (MemoryStream ms = new MemoryStream(rowdata))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new RowDataBinder();
                // The cast fails if the data is not object[][]. A duplicate field name throws from
                // Add.
                object[][] aarr = (object[][])bf.Deserialize(ms);
                foreach (object[] item in aarr)
                    dict.Add((string)item[0], item[1]);
            }
            return dict;
        }

        /// <summary>
        /// The argument order here is (key, data), while InnerDecrypt takes (data, key).
        /// </summary>
        static byte[] InnerEncrypt(byte[] key, byte[] rowdata)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                CryptoStream cs = new CryptoStream(ms, new DESCryptoServiceProvider().CreateEncryptor(key, ivec), CryptoStreamMode.Write);
                cs.Write(rowdata, 0, rowdata.Length);
                cs.Flush();
                // Close writes the final padded block. ms.ToArray must come after it, or the last
                // block is lost.
                cs.Close();
                rowdata = ms.ToArray();
                ms.Close();
            }

            return rowdata;
        }

        static byte[] InnerDecrypt(byte[] rowdata, byte[] key)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // A wrong key usually fails at Close with a padding error. The public callers wrap
                // this in TracedException.
                CryptoStream cs = new CryptoStream(ms, (new DESCryptoServiceProvider()).CreateDecryptor(key, ivec), CryptoStreamMode.Write);
                cs.Write(rowdata, 0, rowdata.Length);
                cs.Flush();
                cs.Close();
                rowdata = ms.ToArray();
                ms.Close();
            }
            return rowdata;
        }

        /// <summary>
        /// Сохранить поля строки
        /// </summary>
        /// <param name="row">строка</param>
        /// <param name="col">внутренняя колонка данных</param>
        /// <param name="key">ключ для шифрования</param>
        public static void Save(DataRow row, DataColumn col, byte[] key)
        {
            // The blob column must belong to the row's table and hold byte[].
            if (row.Table != col.Table || (col.DataType != typeof(byte[])))
                throw new TracedException("Неправильные параметры строки или столбца");

            IEnumerable<KeyValuePair<string, object>> Rowdata = StoreFields(row, col);

            row[col] = Encrypt(Rowdata, key);
        }

        /// <summary>
        /// Восстановить поля строки
        /// </summary>
        /// <param name="row">строка с данными и внутренней колонкой</param>
        /// <param name="col">колонка данных, из которой берется источник</param>
        /// <param name="key">ключ для расшифровки</param>

        public static void Restore(DataRow row, DataColumn col, byte[] key)
        {
            // Unlike Save, Restore also rejects a row whose blob cell is null.
            if (row.Table != col.Table || (col.DataType != typeof(byte[])) || row.IsNull(col))
                throw new TracedException("Неправильные параметры строки или столбца");

            try
            {
                IEnumerable<KeyValuePair<string, object>> data = Decrypt((byte[])row[col], key);
                RestoreFields(row, data);
            }
            catch (Exception ex)
            {
                throw new TracedException("ошибка расшифровки строки", ex);
            }
        }

        /// <summary>
        /// Зашифровывает строку и возвращает массив байт
        /// </summary>
        /// <param name="row"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static byte[] Encrypt(IEnumerable<KeyValuePair<string, object>> row, byte[] key)
        {
            byte[] rowdata;
            try
            {
                rowdata = BinarySerialize(row);
                rowdata = InnerEncrypt(key, rowdata);
            }
            catch (Exception ex)
            {
                throw new TracedException("Ошибка шифрования строки", ex);
            }
            return rowdata;
        }

        /// <summary>
        /// Расшифровывает строку, возвращая untyped структуру данных
        /// </summary>
        /// <param name="rowdata"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static IEnumerable<KeyValuePair<string, object>> Decrypt(byte[] rowdata, byte[] key)
        {
            try
            {
                rowdata = InnerDecrypt(rowdata, key);
                return BinaryDeserialize(rowdata);
            }
            catch (Exception ex)
            {
                throw new TracedException("ошибка расшифровки строки", ex);
            }
        }

        #region ComputeHash

        /// <summary>
        /// Рассчитать MD5 без расшифровки, в качестве аргумента принимает
        /// сам внутренний буфер данных
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] ComputeHash(byte[] data, byte[] key) 
        {
            // This hashes the decrypted serialized bytes. It equals ComputeHash(row, col) only
            // while the row's fields are unchanged since Save.
            return MD5.Create().ComputeHash(InnerDecrypt(data, key));
        }

        /// <summary>
        /// Рассчитать MD5 без шифровки, в качестве аргумента принимает
        /// сериализованный набор данных
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static byte[] ComputeHash(IEnumerable<KeyValuePair<string, object>> row)
        {
            var rowdata = BinarySerialize(row);
            return MD5.Create().ComputeHash(rowdata);
        }

        /// <summary>
        /// Рассчитать MD5, в качестве аргумента принимает строку,
        /// при этом не включая в расчет ее внутренний буфер данных
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public static byte[] ComputeHash(DataRow row, DataColumn col)
        {
            if (row.Table != col.Table || (col.DataType != typeof(byte[])))
                throw new TracedException("Неправильные параметры строки или столбца");

            var Rowdata = StoreFields(row, col);
            var data = BinarySerialize(Rowdata);
            return MD5.Create().ComputeHash(data);
        }

        /// <summary>
        /// Возможность получить ключ для шифрования внутреннего
        /// буфера по некоторому значению
        /// </summary>
        /// <param name="value">Некоторое значение для вычисления ключа</param>
        /// <returns>Массив байт</returns>
        public static byte[] GetKey(Guid value)
        {
            // The DES key is 8 bytes: the first 8 of the 16-byte MD5 digest.
            byte[] key = new byte[8];
            Array.Copy(MD5.Create().ComputeHash(value.ToByteArray()), key, 8);
            return key;
        }

        /// <summary>
        /// Возможность получить ключ для шифрования внутреннего
        /// буфера по некоторому значению
        /// </summary>
        /// <param name="value">Некоторое значение для вычисления ключа</param>
        /// <returns>Массив байт</returns>
        public static byte[] GetKey(string value)
        {
            byte[] key = new byte[8];
            // The string is hashed as UTF-8; a null value throws.
            Array.Copy(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(value)), key, 8);
            return key;
        }

        /// <summary>
        /// Возможность получить ключ для шифрования внутреннего
        /// буфера по некоторому значению
        /// </summary>
        /// <param name="value">Некоторое значение для вычисления ключа</param>
        /// <returns>Массив байт</returns>
        public static byte[] GetKey(int value)
        {
            // Goes through ToString, so GetKey(42) yields the same key as GetKey("42").
            return GetKey(value.ToString());
        }
        #endregion
    }
}
