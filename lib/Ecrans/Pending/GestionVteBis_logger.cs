// TEMPORARY (until lib/Socle lands on main): the program's log as 006 writes to it.
using System;
using System.Diagnostics;

namespace logger
{
    public class ULog
    {
        public static ULog AppLog = new ULog();

        public void Error(Exception Erreur)
        {
            Trace.TraceError(Erreur.ToString());
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " ERREUR " + Erreur);
        }
    }
}
