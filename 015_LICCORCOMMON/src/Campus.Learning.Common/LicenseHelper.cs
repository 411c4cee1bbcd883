/*
 * Exposes the Base64-decoded bytes of Key as one static in-memory stream, so every caller shares
 * its position.
 */
using System;
using Campus.BaseEngine.Utils;
using Campus.Learning.Special;

namespace Campus.Learning.Common
{
    public static class LicenseHelper
    {
        static public System.IO.Stream LStream = new System.IO.MemoryStream(Convert.FromBase64String(Key));

        public const string Key = "UExBQ0VIT0xERVI=";
    }
}
