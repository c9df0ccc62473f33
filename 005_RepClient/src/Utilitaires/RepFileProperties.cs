/*
 * Keeps per-file properties in a sidecar XML file named after the target plus ".properties", e.g.
 * "a.zip" maps to "a.zip.properties". Set writes the sidecar, Get reads it and Clean deletes it.
 */
using TemplateObjet;
using System.IO;

namespace RepClient.Utilitaires
{
    public class RepFileProperties: SerializableXml<RepFileProperties>
    {
        public const string Extension = @".properties";

        public string AutoDeleteAfterDownloadBySlot = "";

        public void Set(string Filename)
        {
            base.SaveToXmlFile(Filename + Extension);
        }

        public static RepFileProperties Get(string Filename)
        {
            // A missing sidecar, or any exception while loading, yields a new instance with
            // default values.
            try
            {
                if (File.Exists(Filename + Extension))
                    return RepFileProperties.LoadFromXmlFile(Filename + Extension);
                else
                    return new RepFileProperties();
            }
            catch
            {
                return new RepFileProperties();
            }
        }

        public static void Clean(string Filename)
        {
            // Deletion is skipped when no sidecar exists.
            if (File.Exists(Filename + Extension))
                File.Delete(Filename + Extension);
        }
    }
}
