// STAND-IN for the printer (a device that cannot be had here): the document sent to print is
// rendered as plain text into a file, one file per print, in the folder named by the setting
// BACKOFFICE_IMPRESSIONS (else <temp>/BackOffice/Impressions). Nothing else of a print
// environment (printer choice, preview, paper) is stood in for.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CustomReports;
using LienSGBDM;
using RepGestionBase;

namespace LienSGBDM.Impressions
{
    public static class VReporter
    {
        public static string Dossier
        {
            get { return Environment.GetEnvironmentVariable("BACKOFFICE_IMPRESSIONS") ?? Path.Combine(Path.GetTempPath(), "BackOffice", "Impressions"); }
        }

        /// <summary>The last file printed to.</summary>
        public static string DernierFichier { get; private set; }

        /// <summary>Builds the document (Document, in a business context) and prints it.</summary>
        public static void LoadPrintEnvAndLaunch(Control Owner, Func<ContexteMetier, CustomReportFormater> Document)
        {
            CustomReportFormater f;
            using (var ctx = new ContexteFrontEnd(null)) f = Document(ctx);
            if (f == null) return;
            Directory.CreateDirectory(Dossier);
            string fichier = Path.Combine(Dossier, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
            File.WriteAllText(fichier, f.Titre + Environment.NewLine + string.Join(Environment.NewLine + "\f" + Environment.NewLine, f.Pages.Select(p => string.Join(Environment.NewLine, p))) + Environment.NewLine);
            DernierFichier = fichier;
        }
    }
}
