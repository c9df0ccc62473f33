/*
 * Chooses a setup download URL by operating system bitness and downloads the file with the
 * project's HttpClient into the given path.
 */
using System.IO;
using TemplateObjet;
using NetworkLayer.Utilitaires;

namespace RepClient.Utilitaires
{
    public static class PostgreSqlDownloader
    {
        public static string GetDownloadUrl()
        {
            string url = "";
            // The two URLs differ only in the get64bits query value, 1 on a 64-bit OS and 0
            // otherwise.
            if (OsVersionHelper.Is64BitOperatingSystem())
                url = @"http://files.example/sgbdm.php?get64bits=1";
            else
                url = @"http://files.example/sgbdm.php?get64bits=0";
            return url;
        }
        /// <summary>
        /// Téléchargement de la dernière version de POSTGRESQL
        /// </summary>
        /// <param name="downloadTraitment"></param>
        /// <param name="OutPath"></param>
        /// <returns></returns>
        public static string DownloadLastPostgreSqlSetup(ProgressTraitment downloadTraitment, string OutPath)
        {
            // downloadTraitment and OutPath are passed straight to Download, and the Path of its
            // result is returned.
            HttpClient.DownloadedFile downloadResult = new HttpClient().Download(downloadTraitment, GetDownloadUrl(), OutPath, true, 10);
            return downloadResult.Path;
        }
    }
}
