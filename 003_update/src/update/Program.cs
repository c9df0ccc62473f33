/*
 * Applies a patch directory to an installed program. Main decodes UpdateParams from its arguments,
 * then runs _DoUpdate either on a worker thread behind the FrontEndUpdate window or directly on
 * the main thread. _DoUpdate takes the first patch directory and waits for or forces the target
 * process or service to stop. It renames each target file to a backup, copies in the new files
 * with an MD5 check, and then either restores the backups or deletes them along with any DLL whose
 * name is not in the patch. If patch directories remain and no error occurred, it starts the
 * updater again with the rest of the list; otherwise it restarts the target.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using RepClient.Utilitaires;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.ServiceProcess;


namespace update
{
    static class Program
    {
        /// <summary>
        /// Set only in front-end mode. While it is non-null, Logs sends text to the window instead
        /// of the console and log file, and _DoUpdate reports progress to it.
        /// </summary>
        public static FrontEndUpdate feUpdate = null;
        public static UpdateParams Params;
        /// <summary>
        /// Exit code returned by Main once the update ends; StopUpdate sets it to 0 or -1.
        /// </summary>
        public static int ReturnValue = 0;
        /// <summary>
        /// _DoUpdate blocks on this before doing any work. Console and service modes set it just
        /// before calling _DoUpdate, so the wait returns at once.
        /// </summary>
        public static readonly AutoResetEvent GeneralSignal = new AutoResetEvent(false);
        /// <summary>
        /// Named shared memory used only in front-end mode: byte 0 is written by this updater and
        /// byte 1 is read as a state flag.
        /// </summary>
        public static MemoryMappedFile MemoryMappedFile = null;

        /// <summary>
        /// Returns the 14 digits after the last slash, or "" when there is no match. For
        /// "abc/12345678901234", Regex.Split with capture groups yields ["", "abc",
        /// "12345678901234", ""], so index 2 holds the digits.
        /// </summary>
        public static string GrabTag(string Filename)
        {
            Regex r = new Regex("^(.*)/([0-9]{14})$", RegexOptions.IgnoreCase);
            if (r.IsMatch(Filename))
            {
                string[] z = r.Split(Filename);
                return z[2];
            }
            return "";
        }

        /// <summary>
        /// Filename is relative to ToPath and starts with a separator. For "/sub/a.dll" the name
        /// has length 5, so Rep = Substring(0, 10-5-1) = "/sub" and ToPath+"/sub" is created;
        /// "/a.dll" gives Rep "" and no directory. Any existing target is renamed to the backup
        /// name after an older backup is deleted; paths containing "fonts" (any case) are left
        /// unbacked. It makes up to five attempts 15 seconds apart and returns true only if the
        /// last attempt failed.
        /// </summary>
        private static bool BackupFile(string Filename, string ToPath)
        {
            string Rep = "";
            int NameSize = Path.GetFileName(Filename).Length;
            if (Filename.Length>NameSize)
                Rep = Filename.Substring(0, Filename.Length-NameSize-1);

            if (Rep != "")
            {
                Rep = ToPath + Rep;
                if (!Directory.Exists(Rep))
                    Directory.CreateDirectory(Rep);
            }

            bool reessai = true;
            int tentative = 0;
            while (reessai && (tentative < 5))
            {
                tentative++;
                reessai = false;
                Logs(string.Format("Copie de sauvegarde de «{0}» / Tentative n°{1}", ToPath + Filename, tentative), false);
                try
                {
                    if (File.Exists(ToPath + Filename) && (ToPath + Filename).ToLower().IndexOf("fonts")<0)
                    {
                        File.Delete(ToPath + Filename + ".update-backup-point");
                        File.Move(ToPath + Filename, ToPath + Filename + ".update-backup-point");
                    }
                    Logs("OK!");
                }
                catch (Exception e)
                {
                    Logs("ERR : " + e.Message);
                    reessai = true;
                    Logs("Attente libération ressources...");
                    Thread.Sleep(15000);
                }
            }

            return reessai;
        }

        /// <summary>
        /// Copies the backup over the target rather than moving it, so the backup remains. Files
        /// that had no backup keep the patched version, and errors are only logged.
        /// </summary>
        private static void RevertFile(string Filename, string ToPath)
        {
            Logs(string.Format("Reversion de «{0}»...", ToPath + Filename), false);
            try
            {
                if (File.Exists(ToPath + Filename + ".update-backup-point"))
                    File.Copy(ToPath + Filename + ".update-backup-point", ToPath + Filename, true);
                Logs("OK!");
            }
            catch (Exception e)
            {
                Logs("ERR : " + e.Message);
            }
        }

        /// <summary>
        /// Deletes the backup made by BackupFile once the update has succeeded; errors are only
        /// logged.
        /// </summary>
        private static void ConfirmFile(string Filename, string ToPath)
        {
            Logs(string.Format("Confirmation de «{0}»...", ToPath + Filename), false);
            try
            {
                if (File.Exists(ToPath + Filename + ".update-backup-point"))
                    File.Delete(ToPath + Filename + ".update-backup-point");
                Logs("OK!");
            }
            catch (Exception e)
            {
                Logs("ERR : " + e.Message);
            }
        }


        /// <summary>
        /// Returns true only when all five attempts, one second apart, failed. On Unix, files named
        /// "mono.*" are skipped and reported as success. Each attempt hashes the source, copies it
        /// and hashes the destination; a mismatch throws into the retry. A failure on a path
        /// containing "fonts" ends the loop and counts as success.
        /// </summary>
        private static bool UpdateFile(string Filename, string FromPath, string ToPath)
        {
            string Rep = "";
            string F = Path.GetFileName(Filename);

            if (Environment.OSVersion.Platform == System.PlatformID.Unix && F.ToLower().StartsWith("mono."))
                return false;

            int NameSize = F.Length;
            if (Filename.Length > NameSize)
                Rep = Filename.Substring(0, Filename.Length - NameSize - 1);

            if (Rep != "")
            {
                Rep = ToPath + Rep;
                if (!Directory.Exists(Rep))
                    Directory.CreateDirectory(Rep);
            }

            bool reessai = true;
            int tentative=0;
            while (reessai && (tentative<5))
            {
                tentative++;
                reessai = false;
                Logs(string.Format("Copie de «{0}» vers «{1}»... / Tentative n°{2}", FromPath + Filename, ToPath + Filename, tentative), false);
                try
                {
                    string hash = Md5Hash.FormatHash(Md5Hash.Hash(FromPath + Filename), false);

                    File.Copy(FromPath + Filename, ToPath + Filename, true);
                    if (Md5Hash.FormatHash(Md5Hash.Hash(ToPath + Filename), false) != hash)
                        throw new Exception("La copie a échouée, MD5 non correct !!");

                    Logs("OK!");
                }
                catch (Exception e)
                {
                    Logs("ERR : " + e.Message);
                    if ((ToPath+ Filename).ToLower().IndexOf("fonts") < 0)
                    {
                        reessai = true;
                        Thread.Sleep(1000);
                    }
                }
            }

            return reessai;
        }

        /// <summary>
        /// Takes the text between the first two double quotes of the command line as the executable
        /// path and returns its directory. This relies on the command line starting with a quoted
        /// path.
        /// </summary>
        public static string PatchExe()
        {
            int FirstSep = Environment.CommandLine.IndexOf('"', 1);
            FileInfo fi = new FileInfo(Environment.CommandLine.Substring(1, FirstSep-1));
            return fi.DirectoryName;
        }

        /// <summary>
        /// On Windows the path is relative, so the log lands in whatever the current directory is
        /// at run time.
        /// </summary>
        static private string GetLogFileName()
        {
            string name = "";
            if (Environment.OSVersion.Platform == System.PlatformID.Unix)
                name = "/var/log" + Path.DirectorySeparatorChar + "update-polaris.log";
            else
                name = "." + Path.DirectorySeparatorChar + "update-polaris.txt";
            return name;
        }

        /// <summary>
        /// Empties the log once it passes 1 MiB (1048576 bytes); a missing file or any other error
        /// is ignored.
        /// </summary>
        static private void PurgeLogs()
        {
            try
            {
                string Filename = GetLogFileName();

                bool purge = false;

                Stream s = File.OpenRead(Filename);
                try
                {
                    if (s.Length > 1048576)
                        purge = true;
                }
                finally
                {
                    s.Close();
                }
                if (purge)
                    File.Open(Filename, FileMode.Create).Close();
            }
            catch
            {
            }
        }

        static private void Logs(string Txt)
        {
            Logs(Txt, true);
        }

        /// <summary>
        /// EndLine false is used for a step whose "OK!" or "ERR" follows on the same console line;
        /// the file still gets each piece as its own timestamped line. In window mode only Step is
        /// set and nothing reaches the file, and write errors are swallowed.
        /// </summary>
        static private void Logs(string Txt, bool EndLine)
        {
            if (feUpdate != null)
            {
                feUpdate.Step = Txt;
                return;
            }

            try
            {
                StreamWriter sw=new StreamWriter(GetLogFileName(),true);
                try
                {
                    if (EndLine)
                        Console.WriteLine(Txt);
                    else
                        Console.Write(Txt);
                    sw.WriteLine(DateTime.Now.ToString() + " - " + Txt);
                }
                finally
                {
                    sw.Flush();
                    sw.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Arguments are either "argfile &lt;path&gt;" or one Base64 token. Missing or undecodable
        /// arguments end with -1 before any update step.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            try
            {
                Application.EnableVisualStyles();
            }
            catch
            {
            }

            try
            {
                Application.SetCompatibleTextRenderingDefault(false);
            }
            catch
            {
            }

            try
            {
                if (args[0] == "argfile")
                    Params = UpdateParams.ReadFromArgsFile(args[1]);
                else
                    Params = UpdateParams.GetFrom(args[0]);
            }
            catch (Exception e)
            {
                Logs("Erreur à l'ouverture des paramètres de mise à jour : " + e.Message);
                return -1;
            }
            
            // If the shared block already exists, a value of 2 in byte 1 makes this run exit with
            // -1. The value is checked both before and 3 seconds after this run writes 1 into byte
            // 0. If the block does not exist, FileNotFoundException leads to creating it.
            if (Params.ExeMode == UpdateParams.ExecutingMethod.FrontEnd)
            {
                try
                {
                    MemoryMappedFile = MemoryMappedFile.OpenExisting("update_db_vega");
                    byte state = 0;
                    byte state2 = 1;
                    using (MemoryMappedViewAccessor viewACC = MemoryMappedFile.CreateViewAccessor())
                    {
                        viewACC.Read(1, out state);
                    }
                    if (state == 2)
                        return -1;
                    using (MemoryMappedViewAccessor viewACC = MemoryMappedFile.CreateViewAccessor())
                    {
                        viewACC.Write(0, ref state2);
                    }
                    System.Threading.Thread.Sleep(3000);
                    using (MemoryMappedViewAccessor viewACC = MemoryMappedFile.CreateViewAccessor())
                    {
                        viewACC.Read(1, out state);
                    }
                    if (state == 2)
                        return -1;
                }
                catch (FileNotFoundException)
                {
                    // A new block is 1024 bytes, although only the first two bytes are used here.
                    MemoryMappedFile = MemoryMappedFile.CreateOrOpen("update_db_vega", 1024, MemoryMappedFileAccess.ReadWrite);
                }

                // Both flag bytes are reset to 0 before the update starts, whichever branch ran
                // above.
                using (MemoryMappedViewAccessor viewACC = MemoryMappedFile.CreateViewAccessor())
                {
                    byte state = 0;
                    viewACC.Write(0,ref state);
                    viewACC.Write(1, ref state);
                }

                // The window runs on the STA main thread through Application.Run, while the update
                // runs on its own thread and reaches the window through Step, Progress and
                // StopUpdate's BeginInvoke. Main returns only after the window closes.
                feUpdate = new FrontEndUpdate();
                (new Thread(new ThreadStart(_DoUpdate))).Start();
                Application.Run(feUpdate);
            }
            else
            {
                // Set before the call so the WaitOne at the top of _DoUpdate returns at once on
                // this same thread.
                GeneralSignal.Set();
                Program._DoUpdate();
            }
            return Program.ReturnValue;
        }

        /// <summary>
        /// Closing the window on its own thread through BeginInvoke ends Application.Run in Main,
        /// which then returns ReturnValue. Without a window, only the code is recorded.
        /// </summary>
        static private void StopUpdate(int ReturnCode)
        {
            ReturnValue = ReturnCode;
            if (feUpdate != null)
                feUpdate.BeginInvoke(new ThreadStart(() => 
                               {
                                   feUpdate.Close();
                                   feUpdate = null;
                               }
                            ));
                
        }

        static private void _DoUpdate()
        {
            GeneralSignal.WaitOne();
            try
            {
                PurgeLogs();
            }
            catch
            {
            }
            Logs("---");
            Logs("Mise à jour du " + DateTime.Now.ToString());

            string Rep = "";
            try
            {
                // The first patch directory is handled by this run, and Patches keeps the rest for
                // the next one: [A, B, C] gives Rep = A and Patches = [B, C]. An empty list throws
                // here and ends the run with -1.
                Rep = Params.Patches[0];

                List<string> nouvLst = new List<string>();

                for (int i = 1; i < Params.Patches.Count; i++)
                    nouvLst.Add((string)Params.Patches[i]);

                Params.Patches = nouvLst;

                // GetProcessById throws when the process has already exited; p then stays null and
                // all the waiting below is skipped.
                Process p = null;
                try
                {
                    Logs("Attente de la fermeture de l'application...");
                    p = Process.GetProcessById(Params.ProcessId);
                }
                catch
                {
                }

                if (p != null)
                {
                    Logs("Fermeture du programme à mettre à jour...");

                    // Asks the service to stop, then loops: it waits up to 10 seconds for Stopped,
                    // refreshes the status and asks again. After 10 minutes it kills the process,
                    // and an InvalidOperationException from Kill, which means the process is
                    // already gone, also ends the loop. Any other Kill error becomes a
                    // TimeoutException.
                    if (Params.ExeMode == UpdateParams.ExecutingMethod.Service)
                    {
                        Logs(string.Format("Attente de la fermeture du service existant {0}...",Params.ServiceName));

                        ServiceController sc = new ServiceController(Params.ServiceName);

                        try
                        {
                            sc.Stop();
                        }
                        catch (Exception e)
                        {
                            Logs("WRN : " + e.Message);
                        }
                        DateTime startTime = DateTime.Now;
                        while (true)
                        {
                            TimeSpan timeWait = DateTime.Now - startTime;
                            if (timeWait.TotalMinutes > 10)
                            {
                                Logs("Impossible d'arrêter le service ! Kill du service");
                                try
                                {
                                    p.Kill();
                                    break;
                                }
                                catch (InvalidOperationException)
                                {
                                    break;
                                }
                                catch
                                {
                                    throw new System.TimeoutException();
                                }
                            }

                            try
                            {
                                sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 10));
                            }
                            catch (Exception e)
                            {
                                Logs("WRN : " + e.Message);
                            }
                            sc.Refresh();
                            if (sc.Status == ServiceControllerStatus.Stopped)
                            {
                                try
                                {
                                    sc.Close();
                                    break;
                                }
                                catch
                                {
                                    break;
                                }
                            }
                            try
                            {
                                sc.Stop();
                            }
                            catch (Exception e)
                            {
                                Logs("WRN : " + e.Message);
                            }
                        }

                        Logs("Service arrêté...");
                        Logs("Attente libération ressources...");

                        // Even once the service reports Stopped, its process gets up to 5 minutes
                        // (300000 ms) to exit before it is killed.
                        if (!p.WaitForExit(300000))
                        {
                            try
                            {
                                p.Kill();
                            }
                            catch (InvalidOperationException)
                            {
                            }
                            catch
                            {
                                throw new System.TimeoutException();
                            }
                        }
                    }
                    else if (Params.ExeMode == UpdateParams.ExecutingMethod.Console)
                    {
                        // On Unix this is a fixed 20-second pause. On Windows the process gets 10
                        // seconds, then a close request to its main window and 5 more minutes, and
                        // is then killed.
                        Logs("Attente libération ressources...");
                        if (Environment.OSVersion.Platform == System.PlatformID.Unix)
                            Thread.Sleep(20000);
                        else if (!p.WaitForExit(10000))
                        {
                            try
                            {
                                p.CloseMainWindow();
                            }
                            catch
                            {
                            }
                            if (!p.WaitForExit(300000))
                            {
                                try
                                {
                                    p.Kill();
                                }
                                catch (InvalidOperationException)
                                {
                                }
                                catch
                                {
                                    throw new System.TimeoutException();
                                }
                            }
                        }
                    }
                    else if (Params.ExeMode == UpdateParams.ExecutingMethod.FrontEnd )
                    {
                        // Same sequence as console mode, but only 60 seconds follow the close
                        // request before the kill.
                        Logs("Attente libération ressources...");
                        if (Environment.OSVersion.Platform == System.PlatformID.Unix)
                            Thread.Sleep(20000);
                        else if (!p.WaitForExit(10000))
                        {
                            try
                            {
                                p.CloseMainWindow();
                            }
                            catch
                            {
                            }
                            if (!p.WaitForExit(60000))
                            {
                                try
                                {
                                    p.Kill();
                                }
                                catch (InvalidOperationException)
                                {
                                }
                                catch
                                {
                                    throw new System.TimeoutException();
                                }
                            }
                        }
                    }
                    // A fixed 10-second pause after the process is gone, in every mode.
                    Thread.Sleep(10000);
                    try
                    {
                        foreach (Thread t in p.Threads)
                            try
                            {
                                t.Abort();
                                t.Join();
                            }
                            catch
                            {
                            }
                    }
                    catch
                    {
                    }
                }

                // Exactly one top-level "var" folder in the patch is handled apart. For console
                // and service runs with a config file, its files (except the log file) are copied
                // into each ZonePath listed in that file, keeping their relative layout. The
                // folder is then deleted, so it is never copied into WorkingDir.
                string[] vars = Directory.GetDirectories(Rep, "var", SearchOption.TopDirectoryOnly);
                if (vars.Length == 1)
                {
                    if (Params.ConfFile!=null && Params.ConfFile!="" && Params.ExeMode!= UpdateParams.ExecutingMethod.FrontEnd)
                    {
                        foreach (string varname in GetRepConfigVars(Params.ConfFile))
                        {
                            string vname = varname;
                            if (!vname.EndsWith(Path.DirectorySeparatorChar.ToString()))
                                vname += Path.DirectorySeparatorChar.ToString();

                            List<string> nouvelLst = new List<string>();
                            nouvelLst.AddRange(Directory.GetFiles(vars[0], "*.*", SearchOption.AllDirectories));
                            nouvelLst.RemoveAll(f => Path.GetFileName(f) == "update-polaris.txt");

                            foreach (string F in nouvelLst)
                            {
                                string dest = F.Replace(vars[0], vname);
                                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                                File.Copy(F, dest, true);
                            }
                        }
                    }
                    Directory.Delete(vars[0], true);
                }

                // All patch files except any named like the log file. F.Replace(Rep, "") makes
                // them relative: with Rep "P", "P/sub/a.dll" becomes "/sub/a.dll", which is then
                // appended to WorkingDir.
                List<string> Lst = new List<string>();

                Lst.AddRange(Directory.GetFiles(Rep, "*.*", SearchOption.AllDirectories));
                    Lst.RemoveAll(f => Path.GetFileName(f) == "update-polaris.txt");

                Logs("Création point de restauration...");

                // Every file is backed up before any is replaced. The first backup failure skips
                // replacement entirely, and the revert below still runs over the whole list, where
                // only files with a backup change.
                bool Error = false;
                foreach (string F in Lst)
                {
                    if (BackupFile(F.Replace(Rep, ""), Params.WorkingDir))
                    {
                        Error = true;
                        break;
                    }
                }

                if (!Error)
                {
                    // Progress is computed before each copy: file 3 of 12 gives 3*100/12 = 25.
                    // Every file is attempted even after an earlier one failed.
                    int i = 0;

                    Logs("Remplacement des fichiers...");
                    foreach (string F in Lst)
                    {
                        if (feUpdate != null)
                            feUpdate.Progress = i * 100 / Lst.Count;

                        if (UpdateFile(F.Replace(Rep, ""), Rep, Params.WorkingDir))
                            Error = true;

                        i++;
                    }
                }


                // On any error, every listed file is restored from its backup and the backups are
                // kept. On success, stray DLLs are purged and the backups deleted.
                if (Error)
                {
                    Logs("Echec de la mise à jour, procédure de restauration enclenchée...");
                    foreach (string F in Lst)
                        RevertFile(F.Replace(Rep, ""), Params.WorkingDir);
                }
                else
                {
                    Logs("Purge du DLL...");
                    // Lower-case names of all patch files. A DLL anywhere under WorkingDir is
                    // deleted when its name is not in this set; only names are compared, so a DLL
                    // whose name appears anywhere in the patch is kept in any subdirectory.
                    HashSet<string> Lst2 = new HashSet<string>();

                    foreach (string F in Lst)
                    {
                        FileInfo fi = new FileInfo(F);
                        if (!Lst2.Contains(fi.Name.ToLower()))
                            Lst2.Add(fi.Name.ToLower());
                    }
                    string[] Killed = Directory.GetFiles(Params.WorkingDir, "*.dll", SearchOption.AllDirectories);
                    foreach (string F in Killed)
                    {
                        FileInfo fi = new FileInfo(F);
                        if (!Lst2.Contains(fi.Name.ToLower()))
                        {
                            Logs(string.Format("Confirmation de «{0}»...", F), false);
                            try
                            {
                                if (File.Exists(F))
                                    File.Delete(F);
                                Logs("OK!");
                            }
                            catch (Exception e)
                            {
                                Logs("ERR : " + e.Message);
                            }
                        }
                    }

                    Logs("Purge du point de restauration...");
                    foreach (string F in Lst)
                        ConfirmFile(F.Replace(Rep, ""), Params.WorkingDir);
                }

                // Runs whatever the outcome and deletes fixed names relative to the current
                // directory, not WorkingDir.
                SuppressionFile();

                // The target is restarted when no patch directory remains or an error occurred.
                // After an error, the remaining patch directories are not applied in this chain.
                if ((nouvLst.Count < 1) || Error)
                {
                    switch (Params.ExeMode)
                    {
                        case UpdateParams.ExecutingMethod.FrontEnd:
                        case UpdateParams.ExecutingMethod.Console:
                            {
                                ProcessStartInfo si = new ProcessStartInfo();
                                si.FileName = Params.ExeFullFile;
                                if (Environment.OSVersion.Platform == System.PlatformID.Unix)
                                {
                                    // Mono is started with the program as its first argument;
                                    // relative executables are resolved against the working dir.
                                    if (si.FileName.StartsWith("/"))
                                        si.Arguments = "\"" + si.FileName + "\" ";
                                    else
                                        si.Arguments = "\"" + Params.WorkingDir + si.FileName + "\" ";
                                    si.FileName = "mono";
                                }

                                // Connection details go only to a front end with a host set, and
                                // the config path only to a console program with one set.
                                if ((Params.ExeMode== UpdateParams.ExecutingMethod.FrontEnd) && (Params.Host!=""))
                                  si.Arguments += string.Format("\"host={0}\" port={1} \"user={2}\" \"pass={3}\"", Params.Host, Params.Port, Params.User, Params.Password);
                                if ((Params.ExeMode == UpdateParams.ExecutingMethod.Console)&&(Params.ConfFile!=""))
                                    si.Arguments += string.Format("\"conf={0}\"", Params.ConfFile);

                                Logs(string.Format("Lancement «{0}»...", si.FileName));
                                Process.Start(si);
                                break;
                            }
                        // A failure to start the service is logged but leaves the exit code at 0.
                        case UpdateParams.ExecutingMethod.Service:
                            {
                                try
                                {
                                    Logs("Lancement du service...");
                                    ServiceController sc = new ServiceController(Params.ServiceName);
                                    sc.Start();
                                    sc.Close();
                                }
                                catch (Exception e)
                                {
                                    Logs("ERR : " + Params.ServiceName+" : "+e.ToString());
                                }
                                break;
                            }

                    }

                    Logs("Lancement effectué !");
                }
                else
                {
                    // Patches[0] is now the next patch directory. Its update.exe is used when
                    // present, otherwise the one in WorkingDir, and the remaining parameters are
                    // passed through a temporary argument file.
                    Logs("Renvoi UPDATE.EXE pour autre mise à jour...");
                    string upd = "update.exe";
                    string workupd=Params.Patches[0] + "/" + upd;
                    if (!File.Exists(workupd))
                        workupd = Params.WorkingDir + upd;

                    ProcessStartInfo upsi = new ProcessStartInfo();
                    if (Environment.OSVersion.Platform == System.PlatformID.Unix)
                    {
                        upsi.Arguments = "\"" + workupd + "\" ";
                        workupd = "mono";
                    }
                    upsi.FileName = workupd;

                    try
                    {
                        upsi.Arguments += "argfile \"" + Params.SaveIntoArgsFile() + "\"";
                    }
                    catch(Exception e)
                    {
                        throw new Exception("Erreur à la compilation des paramètres de mise à jour", e);
                    }
                    Process.Start(upsi);
                }
            }
            catch (Exception e)
            {
              // Any exception ends the run with exit code -1. The finally block still deletes the
              // processed patch directory afterwards.
              Logs("ERR : " + e.Message);
              StopUpdate(-1);
                return;
            }
            finally
            {
                // The applied patch directory is deleted whether or not the run succeeded. Rep
                // stays "" when reading Patches[0] failed, so nothing is deleted then.
                try
                {
                    if (Rep != "")
                        Directory.Delete(Rep, true);
                }
                catch
                {
                }
            }
            // Reached only when no exception escaped, so the exit code is 0 even after a reverted
            // update.
            StopUpdate(0);
        }

        static private void SuppressionFile()
        {
            try
            {
                File.Delete("tpe.dll");
            }
            catch
            {
            }

            try
            {
                File.Delete("upgrade_db.exe.Config");
            }
            catch
            {

            }
            try
            {
                File.Delete("piu-Private.dll");
            }
            catch
            {
            }
            try
            {
                File.Delete("Private.dll");
            }
            catch
            {
            }
        }


        /// <summary>
        /// Returns the text of the node after each ZonePath start tag, so
        /// &lt;ZonePath&gt;/data/z1&lt;/ZonePath&gt; gives "/data/z1". A missing file gives an
        /// empty array, and an XML error keeps the values read so far.
        /// </summary>
        public static string[] GetRepConfigVars(string repdconffile)
        {
            List<string> z=new List<string>();
            if (File.Exists(repdconffile))
            {
                try
                {
                    using(FileStream fs = File.Open(repdconffile, FileMode.Open))
                    {
                        using(XmlReader xr = XmlReader.Create(fs))
                        {
                            while (xr.ReadToFollowing("ZonePath"))
                            {
                                xr.Read();
                                z.Add(xr.Value);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            return z.ToArray();
        }

    }


}
