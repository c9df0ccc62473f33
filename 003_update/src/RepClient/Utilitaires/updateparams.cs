/*
 * Carries the settings an updater run needs and turns them into one token that fits on a command
 * line. The settings are how the target program runs, where it lives, its process id, connection
 * details and an ordered list of patch directories. CreateParams serializes the object with
 * XmlSerializer, encodes the XML as UTF-8 and then as Base64, and GetFrom reverses those steps.
 * SaveIntoArgsFile writes the same token to a temporary file, and ReadFromArgsFile reads its first
 * line back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Xml.Serialization;

namespace RepClient.Utilitaires
{
    [Serializable]
    public class UpdateParams
    {
        public enum ExecutingMethod { FrontEnd, Console, Service}

        /// <summary>
        /// Chooses how the updater stops and later restarts the target: through the service
        /// controller, or by waiting on the process and starting the executable again.
        /// </summary>
        public ExecutingMethod ExeMode;
        public string WorkingDir="";
        public string ExeFullFile="";
        public string ServiceName="";
        public string ConfFile="";
        /// <summary>
        /// The constructor sets this to the current process id, so parameters built inside the
        /// program being updated name that program as the one the updater waits for.
        /// </summary>
        public int ProcessId=0;

        public string Host="";
        public int Port=3000;
        public string User="";
        public string Password="";

        /// <summary>
        /// Array view of Patches. The getter returns a copy, and the setter replaces the list's
        /// contents in place rather than the list reference.
        /// </summary>
        public string[] Patcher
        {
            get
            {
                return Patches.ToArray();
            }
            set
            {
                Patches.Clear();
                Patches.AddRange(value);
            }
        }
        public List<string> Patches = new List<string>();


        public UpdateParams()
        {
            ProcessId = Process.GetCurrentProcess().Id;
        }

        /// <summary>
        /// The Base64 result holds only letters, digits, '+', '/' and '=', so it needs no quoting
        /// as a single command-line argument.
        /// </summary>
        public string CreateParams()
        {
            StringWriter txtwriter = new StringWriter();

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(UpdateParams));
                serializer.Serialize(txtwriter, this);
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(txtwriter.GetStringBuilder().ToString()));
            }
            finally
            {
                txtwriter.Close();
            }
        }

        /// <summary>
        /// Only the first line is read; SaveIntoArgsFile writes the token with no line break, so
        /// the whole token sits on that line.
        /// </summary>
        public static UpdateParams ReadFromArgsFile(string Filename)
        {
            StreamReader arg = new StreamReader(Filename, Encoding.UTF8);
            try
            {
                return UpdateParams.GetFrom(arg.ReadLine());
            }
            finally
            {
                arg.Close();
            }
        }

        /// <summary>
        /// The caller gets either the path of a fully written temporary file or an exception; on a
        /// write failure the file is deleted before rethrowing. Nothing here deletes the file after
        /// success.
        /// </summary>
        public string SaveIntoArgsFile()
        {
            string Result = Path.GetTempFileName();

            try
            {
                StreamWriter sw = new StreamWriter(Result, false, Encoding.UTF8);
                try
                {
                    sw.Write(CreateParams());
                }
                finally
                {
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                File.Delete(Result);
                throw e;
            }

            return Result;
        }

        /// <summary>
        /// Throws FormatException when args is not valid Base64, and InvalidOperationException when
        /// the XML does not deserialize; Main turns either into exit code -1.
        /// </summary>
        public static UpdateParams GetFrom(string args)
        {
            StringReader txtreader = new StringReader(Encoding.UTF8.GetString(Convert.FromBase64String(args)));
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(UpdateParams));
                return (UpdateParams)serializer.Deserialize(txtreader);
            }
            finally
            {
                txtreader.Close();
            }
        }
    }
}
