/*
 * Carries update process parameters between processes as Base64-encoded UTF-8 XML. CreateParams
 * serializes the instance with XmlSerializer and encodes it, GetFrom decodes and deserializes it,
 * and SaveIntoArgsFile and ReadFromArgsFile pass that single-line string through a temporary file,
 * which the reader deletes once read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace RepClient.Utilitaires
{
    [Serializable]
    public class UpdateParams
    {
        public enum ExecutingMethod
        {
            FrontEnd,
            Console,
            Service
        };

        public ExecutingMethod ExeMode = ExecutingMethod.Console;
        public string ExeFullFile = "";
        public string ServiceName ="";
        public string ConfFile = "";
        /// <summary>
        /// Captured from the process that creates the object; deserialization overwrites it with
        /// the value that was serialized.
        /// </summary>
        public int ProcessId = Process.GetCurrentProcess().Id;
        public string Host = "";
        public int Port = 3000;
        public string User = "";
        public string Password = "";
        public List<string> Patches = new List<string>();
        public string WorkingDir = "";

        /// <summary>
        /// Array view over Patches; setting it replaces the list contents, and a null value makes
        /// AddRange throw.
        /// </summary>
        public string[] Patcher
        {
            get { return Patches.ToArray(); }
            set 
            {
                Patches.Clear();
                Patches.AddRange(value);
            }
        }

        public UpdateParams()
        {
        }

        /// <summary>
        /// XML text of the fields becomes UTF-8 bytes and then a Base64 string, which has no line
        /// breaks and so fits on one line.
        /// </summary>
        public string CreateParams()
        {
            StringWriter sw = new StringWriter();
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(UpdateParams));
                serializer.Serialize(sw, this);
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(sw.GetStringBuilder().ToString()));
            }
            finally
            {
                sw.Close();
            }
        }

        /// <summary>
        /// Only the first line is read and decoded with GetFrom; the file is deleted in every case,
        /// even when reading or decoding throws.
        /// </summary>
        public static UpdateParams ReadFromArgsFile(string Filename)
        {
            try
            {
                StreamReader sr = new StreamReader(Filename, Encoding.UTF8);

                try
                {
                    return UpdateParams.GetFrom(sr.ReadLine());
                }
                finally
                {
                    sr.Close();
                }
            }
            finally
            {
                File.Delete(Filename);
            }
        }

        /// <summary>
        /// Sauve les parametres dans un fichier
        /// </summary>
        /// <returns>Le nom du fichier dont il est la charge de supprimer</returns>
        public string SaveIntoArgsFile()
        {
            // GetTempFileName creates an empty file; a write failure deletes it before rethrowing,
            // otherwise the caller must delete it.
            string tmpFileName = Path.GetTempFileName();
            try
            {
                StreamWriter sw = new StreamWriter(tmpFileName, false, Encoding.UTF8);
                try
                {
                    sw.WriteLine(CreateParams());
                }
                finally
                {
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                File.Delete(tmpFileName);
                throw e;
            }
            return tmpFileName;
        }

        public static UpdateParams GetFrom(string args)
        {
            // Invalid Base64 throws a FormatException before any XML parsing.
            StringReader sr = new StringReader(Encoding.UTF8.GetString(Convert.FromBase64String(args)));

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(UpdateParams));
                return (UpdateParams)serializer.Deserialize(sr);
            }
            finally
            {
                sr.Close();
            }
        }
    }
}
