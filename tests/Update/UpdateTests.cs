/*
 * Runs update.exe in-process by calling its entry point with "argfile" and a parameters file
 * written by UpdateParams. It works over fresh temporary work, patch and zone folders, then checks
 * the files left. The tests cover applying a patch with the purge of old dlls, rollback after a
 * failed copy, a second patch handled by a relaunched updater, and copying a patch's var folder
 * into each zone path of a config file. The extern alias reaches update.exe's types through the
 * update:: prefix.
 */
extern alias update;
using System;
using System.IO;
using System.Threading;
using Xunit;
using UpdateParams = update::RepClient.Utilitaires.UpdateParams;

namespace Tests.Update
{
    /// <summary>update.exe's jobs, run through its Main as "argfile F" (U1, U2, U3, U6).</summary>
    public class UpdateTests
    {
        /// <summary>
        /// The updater's path on disk, taken from its loaded assembly; U3 copies it into the work
        /// folder.
        /// </summary>
        static readonly string UpdateExe = typeof(update::update.Md5Hash).Assembly.Location;

        /// <summary>
        /// Names and contents come in pairs, so the count must be even; folders inside a name such
        /// as "sub/keep.dll" are created first.
        /// </summary>
        static string NewDir(string root, string name, params string[] files)
        {
            string dir = Path.Combine(root, name);
            Directory.CreateDirectory(dir);
            for (int i = 0; i < files.Length; i += 2)
            {
                string f = Path.Combine(dir, files[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(f));
                File.WriteAllText(f, files[i + 1]);
            }
            return dir;
        }

        static int Run(string work, string conf, params string[] patches)
        {
            // Console mode with WorkingDir ending in "/"; the patch folders are added in the order
            // given.
            var p = new UpdateParams { ExeMode = UpdateParams.ExecutingMethod.Console, ExeFullFile = "update.exe", WorkingDir = work + "/", ConfFile = conf, ProcessId = int.MaxValue };
            p.Patches.AddRange(patches);
            // Main is reached as the assembly's EntryPoint and invoked with the argfile path; its
            // int result is the exit code.
            return (int)typeof(update::update.Md5Hash).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "argfile", p.SaveIntoArgsFile() } });
        }

        static string Root()
        {
            // A GUID-named root keeps runs apart; nothing is deleted afterwards.
            string root = Path.Combine(Path.GetTempPath(), "upd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            return root;
        }

        /// <summary>
        /// old.dll, absent from the patch, must be removed, while sub/keep.dll, which the patch
        /// carries, takes the new content; no backup-point file may remain and the patch folder
        /// itself is removed.
        /// </summary>
        [Fact]
        public void U1_AppliesPatch_PurgesDll_ConfirmsBackups()
        {
            string root = Root();
            string work = NewDir(root, "work", "a.txt", "old", "old.dll", "x", "sub/keep.dll", "v1");
            string patch = NewDir(root, "patch", "a.txt", "new", "sub/keep.dll", "v2");

            Assert.Equal(0, Run(work, "", patch));

            Assert.Equal("new", File.ReadAllText(work + "/a.txt"));
            Assert.Equal("v2", File.ReadAllText(work + "/sub/keep.dll"));
            Assert.False(File.Exists(work + "/old.dll"));
            Assert.Empty(Directory.GetFiles(work, "*.update-backup-point", SearchOption.AllDirectories));
            Assert.False(Directory.Exists(patch));
        }

        /// <summary>
        /// b.txt exists in the work folder as a directory, so copying the patch's b.txt fails;
        /// a.txt must be back to "old" and lib.dll, which the patch does not carry, must still
        /// exist. The exit code is not checked.
        /// </summary>
        [Fact]
        public void U2_FailedCopy_RevertsEveryFile()
        {
            string root = Root();
            string work = NewDir(root, "work", "a.txt", "old", "lib.dll", "x");
            Directory.CreateDirectory(work + "/b.txt");
            string patch = NewDir(root, "patch", "a.txt", "new", "b.txt", "b");

            Run(work, "", patch);

            Assert.Equal("old", File.ReadAllText(work + "/a.txt"));
            Assert.True(File.Exists(work + "/lib.dll"));
        }

        /// <summary>
        /// A copy of update.exe sits in the work folder; the first run applies p1 and returns 0,
        /// and p2 is applied later, so b.txt and p2's removal are polled for up to 60 seconds.
        /// </summary>
        [Fact]
        public void U3_SecondPatch_AppliedByUpdaterStartedAgain()
        {
            string root = Root();
            string work = NewDir(root, "work", "a.txt", "old");
            File.Copy(UpdateExe, work + "/update.exe");
            string p1 = NewDir(root, "p1", "a.txt", "one");
            string p2 = NewDir(root, "p2", "b.txt", "two");

            Assert.Equal(0, Run(work, "", p1, p2));
            Assert.Equal("one", File.ReadAllText(work + "/a.txt"));

            for (int i = 0; i < 120 && !(File.Exists(work + "/b.txt") && !Directory.Exists(p2)); i++)
                Thread.Sleep(500);
            Assert.Equal("two", File.ReadAllText(work + "/b.txt"));
        }

        [Fact]
        public void U6_VarFolder_CopiedIntoEachZonePath()
        {
            string root = Root();
            string work = NewDir(root, "work", "a.txt", "old");
            string z1 = NewDir(root, "zone1"), z2 = NewDir(root, "zone2");
            string conf = Path.Combine(root, "rep.conf");
            // One zone path is written with a trailing slash and one without, so both forms must
            // work.
            File.WriteAllText(conf, "<Conf><Zone><ZonePath>" + z1 + "</ZonePath></Zone><Zone><ZonePath>" + z2 + "/</ZonePath></Zone></Conf>");
            // The var folder, subfolder included, must reach each zone and not stay in the work
            // folder; the text file at the patch root must not be copied into it either.
            string patch = NewDir(root, "patch", "a.txt", "new", "var/zone.cfg", "cfg", "var/sous/zone.cfg", "sous", "update-polaris.txt", "journal");

            Assert.Equal(0, Run(work, conf, patch));

            Assert.Equal("cfg", File.ReadAllText(z1 + "/zone.cfg"));
            Assert.Equal("cfg", File.ReadAllText(z2 + "/zone.cfg"));
            Assert.Equal("sous", File.ReadAllText(z2 + "/sous/zone.cfg"));
            Assert.False(File.Exists(work + "/var/zone.cfg"));
            Assert.False(File.Exists(work + "/update-polaris.txt"));
        }
    }
}
