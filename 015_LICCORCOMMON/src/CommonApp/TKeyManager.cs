/*
 * Holds one process-wide decryption key: Initialize stores it, and reading Key throws a
 * TracedException while the key is null or empty.
 */
using Campus.BaseEngine.Utils;

namespace Campus.Learning.Common
{
    public class TKeyManager
    {
        static string key= null;
        public static void Initialize(string k)
        {
            key = k;
        }

        public static string Key
        {
            get
            {
                if(string.IsNullOrEmpty(key)) throw new TracedException("Ключ для расшифровки данных не инициализирован.");
                return key;
            }
        }
    }
}
