/*
 * Turns a Base64 string into a ProcessItem array. The bytes are read as UTF-8 text, and that XML
 * is deserialized with one XmlSerializer created in the static constructor and reused by every
 * call.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using SelraNia.Common.Types;


namespace SelraNia.Web.Enhancements.ProcessExplorer.Helpers
{
    public class ParametersDeserializer
    {
        private static readonly XmlSerializer serializer;

        static ParametersDeserializer()
        {
            serializer = new XmlSerializer(typeof(ProcessItem[]));
        }


        public static ProcessItem[] Deserialize(string s)
        {
            ProcessItem[] p;

            // Invalid Base64 throws FormatException, and malformed XML throws from Deserialize;
            // neither is caught here.
            byte[] data = System.Convert.FromBase64String(s);
            string decodedString = System.Text.Encoding.UTF8.GetString(data, 0, data.Length);

            using (MemoryStream ms = new MemoryStream())
            {
                using (StreamWriter sw = new StreamWriter(ms))
                {
                    sw.Write(decodedString);
                    sw.Flush();
                    // The writer re-encodes the text into the stream, which must be rewound to 0
                    // before the serializer reads it.
                    ms.Position = 0;
                    p = serializer.Deserialize(ms) as ProcessItem[];
                    sw.Close();
                }
                ms.Close();
            }

            return p;
        }
    }
}
