/*
 * Turns a preferences file or stream into an OpCoPreferences. Instead of null, it returns a
 * default-constructed object whenever the path is null, the file is missing or the XML does not
 * deserialize.
 */
namespace RalnoRen
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    internal static class OpCoPreferencesBuilder
    {
        #region Class Methods

        internal static OpCoPreferences CreatePreferences(Path path)
        {
            if (path != null && File.Exists(path.GetPath()))
            {
                // The whole file is read into memory first, so the file itself is not held open
                // while the serializer parses.
                Stream reader = new MemoryStream(File.ReadAllBytes(path.GetPath()));
                return CreatePreferences(reader);
            }

            return new OpCoPreferences();
        }

        internal static OpCoPreferences CreatePreferences(Stream stream)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(OpCoPreferences));
                var retValue = serializer.Deserialize(stream) as OpCoPreferences;
                return retValue;
            }
            catch (Exception)
            {
                // Reached for malformed XML or a root element other than OpCoPreferences.
                return new OpCoPreferences();
            }
        }

        #endregion
    }
}
