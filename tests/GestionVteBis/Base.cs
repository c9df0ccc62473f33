/*
 * Builds a PostgreSQL test database for the GestionVteBis screen tests and drives WinForms windows
 * the way a user would. BaseGestVte creates the database on the first construction only, using a
 * static flag, but calls Connecte on every construction; each test class constructor calls
 * Connecte again, so the static session in SGBDM and Parametre points at gestvte_test before each
 * test. Ecran reads private controls by field name and pumps the message loop until a condition
 * holds. It also answers modal windows and message boxes from timers, because ShowDialog blocks
 * the test thread. The shared Messages set keeps Pendant and Repondre from acting on a message box
 * that has already been answered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LienSGBDM;
using Npgsql;
using Xunit;

namespace Tests.GestionVteBis
{
    /// <summary>A database of its own (gestvte_test, made once) with sql/*.sql and Donnees.sql; the user works at store 1.</summary>
    public class BaseGestVte
    {
        /// <summary>
        /// Handed to the program through BACKOFFICE_IMPRESSIONS in the constructor; the folder is
        /// not created here.
        /// </summary>
        public static readonly string Impressions = Path.Combine(Path.GetTempPath(), "gestvte_test_impressions");

        /// <summary>
        /// Static, so the database is built once per process even though xUnit makes a fixture for
        /// each test class.
        /// </summary>
        static bool _Prete;

        public BaseGestVte()
        {
            // Runs before the _Prete check, so every fixture instance points the session at
            // gestvte_test even when the database already exists.
            Connecte();
            if (_Prete) return;
            _Prete = true;
            // NouvelleBase gives back the sql folder, and Donnees.sql is found from it at
            // sql/../tests/GestionVteBis/Donnees.sql.
            string sql = Tests.Ventes.BaseVentes.NouvelleBase("gestvte_test");
            // Connects again once the database exists, because Sql opens its connection from
            // SGBDM.ListeConnexions.
            Connecte();
            Sql(File.ReadAllText(Path.Combine(sql, "..", "tests", "GestionVteBis", "Donnees.sql")));
            // This variable is set process-wide, so later fixtures that skip this branch still see
            // it.
            Environment.SetEnvironmentVariable("BACKOFFICE_IMPRESSIONS", Impressions);
        }

        public static void Connecte()
        {
            SGBDM.ListeConnexions = new RepGestionSQL.ListeConnexions(Tests.Ventes.BaseVentes.Serveur + ";Database=gestvte_test");
            SGBDM.Replicateur = new RepClient.RepStream();
            // Writes the private _CurrentService field by reflection, so code that asks for the
            // current service sees store "1" without connecting to one; if the field were renamed,
            // GetField would return null and this line would throw.
            typeof(RepClient.RepStream).GetField("_CurrentService", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(SGBDM.Replicateur, new RepClient.RepMessaging.RepServerInfos { NoMagasin = "1" });
            Parametre.CurrentUser.Params = new TemplateObjet.ParamsControl.ParamsValues { No_Magasin = "1", Username = "test" };
        }

        /// <summary>
        /// Opens a new connection for each call and returns the first column of the first row. An
        /// empty result gives null, and PostgreSQL count(*) comes back as long, which is why the
        /// tests compare with 0L.
        /// </summary>
        public static object Sql(string SQL)
        {
            using (var c = SGBDM.ListeConnexions.Ouvrir())
                return new NpgsqlCommand(SQL, c).ExecuteScalar();
        }
    }

    /// <summary>Driving the windows: their private controls, waits while their work ends, answers to their messages.</summary>
    public static class Ecran
    {
        /// <summary>
        /// Walks up the base types, because GetField with Instance does not return private fields
        /// declared in a base class. It throws MissingFieldException when no type in the chain has
        /// the field, and the cast to T throws if the field has another type.
        /// </summary>
        public static T F<T>(object o, string nom)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(nom, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(nom);
        }

        public static void Clic(object o, string nom) { F<Button>(o, nom).PerformClick(); }

        /// <summary>Lets the windows run until Condition holds.</summary>
        public static void Attendre(Func<bool> Condition)
        {
            // The deadline is 15 seconds of wall-clock time, after which TimeoutException ends the
            // test.
            var fin = DateTime.Now.AddSeconds(15);
            while (!Condition())
            {
                if (DateTime.Now > fin) throw new TimeoutException();
                // DoEvents lets timer ticks from Repondre and Pendant run, along with any work the
                // windows post back to the UI thread. The 10 ms sleep keeps the loop from
                // spinning.
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>Runs Ouvrir (a modal window) and Action on the first window shown that it takes (returns true for); a failing Action closes the modal windows and is rethrown.</summary>
        public static void Pendant(Action Ouvrir, Func<Form, bool> Action)
        {
            // Set once Action has returned true or thrown; later ticks then do nothing.
            bool fait = false;
            Exception erreur = null;
            // The WinForms Timer ticks on the UI thread, and the modal loop started by Ouvrir
            // keeps pumping those ticks while Ouvrir blocks; the using block disposes the timer
            // only after Ouvrir returns.
            using (var t = new Timer { Interval = 100 })
            {
                t.Tick += (s, e) =>
                {
                    if (fait) return;
                    try
                    {
                        // ToList copies OpenForms because Action may open or close windows. Forms
                        // already in Messages are skipped, so message boxes answered by Repondre
                        // never reach Action.
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                            if (f.Visible && !Messages.Contains(f) && Action(f)) { fait = true; return; }
                    }
                    catch (Exception ex)
                    {
                        fait = true;
                        erreur = ex;
                        // Closing the modal windows ends Ouvrir's modal loop, so Ouvrir returns
                        // and the error can be rethrown after it.
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.Close();
                    }
                };
                t.Start();
                Ouvrir();
            }
            // ExceptionDispatchInfo rethrows the error with its original stack trace.
            if (erreur != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(erreur).Throw();
        }

        /// <summary>
        /// Only ever added to, so it holds every answered message box for the life of the process.
        /// </summary>
        static readonly HashSet<Form> Messages = new HashSet<Form>();

        /// <summary>Answers the next messages shown, in turn, and gives back their titles.</summary>
        public static List<string> Repondre(params DialogResult[] Reponses)
        {
            // Returned at once and filled later by the ticks; callers wait on its Count with
            // Attendre.
            var textes = new List<string>();
            var file = new Queue<DialogResult>(Reponses);
            // Not disposed by a using block: the timer disposes itself once every answer is used,
            // and keeps ticking until then.
            var t = new Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                // A message box is recognised by "MessageBox" in its type's full name. The
                // Messages check keeps a box that is still open from being answered twice.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().FullName.Contains("MessageBox") && !Messages.Contains(f)).ToList())
                {
                    Messages.Add(f);
                    textes.Add(f.Text);
                    var r = file.Dequeue();
                    // Answers are taken in order, so Repondre(Yes, OK) clicks Yes on the first box
                    // and OK on the second. When no button carries the answer, the box is closed
                    // with that DialogResult instead.
                    var b = Tous(f).OfType<Button>().FirstOrDefault(x => x.DialogResult == r);
                    if (b != null) b.PerformClick(); else { f.DialogResult = r; f.Close(); }
                    if (file.Count == 0) t.Dispose();
                }
            };
            t.Start();
            return textes;
        }

        /// <summary>
        /// Depth-first: each control is yielded before its own children.
        /// </summary>
        static IEnumerable<Control> Tous(Control c)
        {
            foreach (Control x in c.Controls) { yield return x; foreach (var y in Tous(x)) yield return y; }
        }

        /// <summary>Closes the windows of 006 still open (and the client windows they opened).</summary>
        public static void Fermer()
        {
            // Besides windows from the GestionVteBis assembly, this also closes record windows
            // holding ClientsModif. ToList is needed because Close changes OpenForms, and DoEvents
            // lets the closes finish.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Assembly.GetName().Name == "GestionVteBis"
                || (f is AvForm.VirtualForms.VirtualRecordForm v && v.GetContain() is global::Clients.ClientsModif)).ToList())
                f.Close();
            Application.DoEvents();
        }

        /// <summary>
        /// Gives the hotspot marks not yet closed, searched through all nested controls.
        /// </summary>
        public static List<AvForm.VCtrlHotSpot> Marques(Control c)
        {
            return Tous(c).OfType<AvForm.VCtrlHotSpot>().Where(h => !h.Closed).ToList();
        }
    }
}
