/*
 * Carries one link's caption, link type, ids, theme name, url and file name, and turns it into
 * UTF-8 XML bytes and back. ToByteArray and FromByteArray are the two halves of that round trip.
 */
using System;
using System.Text;

using System.Xml.Serialization;
using System.IO;

namespace Campus.Learning.Summary
{
    [Serializable]
    public class ReferatLinkInfo
    {
        public string TPCaption { get; set; }
        public ELinkType LinkType { get; set; }

        public int TPID { get; set; }
        public int ResourceID { get; set; }
        public string ThemeName { get; set; }

        /// <summary>
        /// XmlSerializer writes the public properties and both public fields as XML text, which is
        /// then encoded as UTF-8.
        /// </summary>
        public byte[] ToByteArray()
        {
            var serializer = new XmlSerializer(this.GetType());
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, this);
                return Encoding.UTF8.GetBytes(writer.ToString());
            }
        }

        /// <summary>
        /// Reverses ToByteArray by decoding the UTF-8 text and parsing the XML. Malformed XML makes
        /// Deserialize throw InvalidOperationException.
        /// </summary>
        public static ReferatLinkInfo FromByteArray(byte[] data)
        {
            var serializer = new XmlSerializer(typeof(ReferatLinkInfo));
            using (var reader = new StringReader(Encoding.UTF8.GetString(data)))
            {
                return (ReferatLinkInfo)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// As public fields, url and fileName are serialized along with the properties.
        /// </summary>
        public string url;
        public string fileName;
    }
}
