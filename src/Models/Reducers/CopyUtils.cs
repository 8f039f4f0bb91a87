/*
 * Copies an object by serializing it to XML in memory with XmlSerializer and reading it back, so
 * the result shares no references with the source. Only the members XmlSerializer handles are
 * carried over.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace RoleSettingApp.Models.Reducers
{
    public class CopyUtils
    {
        public static T DeepCopy<T>(T src)
        {
            T result = default;

            // A null source is not serialized; default is returned instead.
            if (src != null)
            {
                using (var ms = new MemoryStream())
                {
                    var xs = new XmlSerializer(typeof(T));
                    xs.Serialize(ms, src);
                    ms.Position = 0;
                    var settings = new XmlReaderSettings { IgnoreWhitespace = false };
                    using (var reader = XmlReader.Create(ms, settings))
                    {
                        result = (T)xs.Deserialize(reader);
                    }
                }
            }

            return result;
        }
    }
}
