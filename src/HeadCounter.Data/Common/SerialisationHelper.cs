/*
 * Reads and writes any XML-serialisable type to a file with XmlSerializer, so the settings and
 * model classes can be saved to disk and loaded back.
 */
using System.IO;
using System.Xml.Serialization;

namespace ZentaRen.HeadCounter.Data.Common
{
    internal static class SerialisationHelper
    {
        public static T Load<T>(string filename)
        {
            // A missing path is reported with the filename before any serialiser is built.
            if(!File.Exists(filename))
                throw new FileNotFoundException("Could not find options file " + filename);

            T result;
            var serialiser = new XmlSerializer(typeof(T));
            using (Stream fileStream = File.OpenRead(filename))
            {
                result = (T)serialiser.Deserialize(fileStream);
            }
            return result;
        }

        public static void Save<T>(string filename, T data)
        {
            var serialiser = new XmlSerializer(typeof(T));
            // File.Create replaces any existing file at this path.
            using (Stream fileStream = File.Create(filename))
            {
                serialiser.Serialize(fileStream, data);
            }
        }
    }
}
