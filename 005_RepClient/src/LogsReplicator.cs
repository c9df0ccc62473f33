/*
 * Replicates each local log track, keyed by a non-zero NUR, to a supervisor through the
 * RepStream's web API. A timer fires every 10 seconds and queues SendLogs on the thread pool
 * unless a run is already pending. For each track SendLogs keeps a LogReader; when the track has a
 * new file or its last send failed, it asks Logs.RetrievePosition for the last line the supervisor
 * holds and places the reader after it. It then posts the following lines to Logs.Propagate in
 * chunks, and walks every track again while a chunk was cut short.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Threading;
using TemplateObjet;
using logger;
using System.Collections.Generic;
using NetworkLayer;
using NetworkLayer.Utilitaires;

namespace RepClient
{
    internal class LogsReplicator : IDisposable
    {
        public class Position : SerializableXml<Position>
        {
            public int Index;
            public int Ligne;

            /// <summary>
            /// "3.42" gives Index 3 and Ligne 42. Any other count of dot-separated parts leaves
            /// both at 0, while two non-numeric parts make Convert.ToInt32 throw.
            /// </summary>
            public static Position CreateFromString(string str)
            {
                Position p = new Position();

                string[] splitPos = str.Split(new char[] { '.' });

                if (splitPos.Length == 2)
                {
                    p.Index = Convert.ToInt32(splitPos[0]);
                    p.Ligne = Convert.ToInt32(splitPos[1]);
                }

                return p;
            }
        }

        /// <summary>
        /// DateChanged starting at now and DateLoaded at MinValue make the first pass ask the
        /// supervisor for its position; moving DateChanged later forces that again.
        /// </summary>
        private class Work
        {
            public logger.LogReader LogReader;
            public DateTime DateChanged = DateTime.UtcNow;
            public DateTime DateLoaded = DateTime.MinValue;
        }

        private readonly ULogSystem _LogSystem;
        private readonly RepStream _Replicateur;
        private ConcurrentDictionary<int, Work> _Positions = new ConcurrentDictionary<int, Work>();
        private Timer _RecurrentSendTimer;
        private bool _Sending;
        private ProgressTraitment _Traitment;

        public LogsReplicator(ULogSystem logSystem, RepStream repStream)
        {
            int RecurrentDelayMS = 10000;

            _LogSystem = logSystem;
            _Replicateur = repStream;
            _Traitment = new ProgressTraitment(ULog.AppLog.CreateLogOperation("send-logs"));

            using (_Traitment.Logs.Do("Initialisation du système d'envoi de journalisation"))
            {
                _LogSystem.LogFileOpened += _LogSystem_LogFileOpened;

                // Track 0 is skipped here and in the file-opened handler, so it is never
                // replicated.
                foreach (int nur in _Traitment.Logs.LogSystem.ListLogNURs())
                    if (nur != 0)
                        _Positions.TryAdd(nur, new Work());
            }

            // The _Sending check stops the timer from queueing a second SendLogs while one is
            // pending or running; SendLogs itself lowers the flag.
            _RecurrentSendTimer = new Timer(o =>
            {
                if (_Sending == false)  // pour éviter d'envoyer en même temps (attention a envoyer dans un autre thread !)
                {
                    _Sending = true;
                    ThreadPool.QueueUserWorkItem(SendLogs);
                }
            }	/*user data */ ,null,
                RecurrentDelayMS,			// premier appel différé
                RecurrentDelayMS			// relance a interval régulier
                );
        }

        private void _LogSystem_LogFileOpened(ULogSystem logSystem, ULogSystem.OpenedLogFileEventArgs args)
        {
            try
            {
                // A new file only marks the track changed, and the reader is rebuilt on the next
                // pass. GetOrAdd also starts tracking a track first opened after construction.
                if (args.IsNewFile && args.NUR != 0)
                    _Positions.GetOrAdd(args.NUR, new Work()).DateChanged = DateTime.UtcNow;
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            // Nulling the timer makes a second Dispose do nothing. SystemCancel targets the
            // operation that SendLogs polls through CancelCheck and CancelableSleep.
            if (_RecurrentSendTimer != null)
            {
                _LogSystem.LogFileOpened -= _LogSystem_LogFileOpened;
                _RecurrentSendTimer.Dispose();
                _Traitment.SystemCancel();
                _RecurrentSendTimer = null;
            }
        }

        // cet objet permet de verrouiller les opérations d'envoi pour éviter d'en lancer deux en //
        // (lors d'un simple retard dans la récupération de la position)
        private static object _MultiExecPreventObj = new object();

        private void SendLogs(object obj) // appelé par un timer donc un autre thread
        {
            const bool cestBon = true;

            using (_Traitment.Logs.Do("Envoi des journaux au superviseur"))
            {
                try
                {
                    if ((_Replicateur.LinkState & Constantes.RepLinkStatus.Connected) != Constantes.RepLinkStatus.Connected)
                    {
                        // This return skips the flag reset at the end of the method, so the flag
                        // is lowered here.
                        _Sending = false;
                        return; // nous n'envoyons les journaux que si la liaison est connectée
                    }

                    _Traitment.Logs.DoStep("attente dispo");
                    // The lock object is static, so sends from every LogsReplicator in the process
                    // run one at a time.
                    lock (_MultiExecPreventObj)
                    {
                        HttpClient connection = _Replicateur.WebAPI.GetHttpClient();

                        _Traitment.Logs.LogSystem.Flush();   // ne pas envoyer ce qu'on n'a pas encore écrit !

                        bool stillLogToSend = true; // si par exemple on pousse plus de 10000 lignes on boucle ici 
                        while (stillLogToSend)
                        {
                            _Traitment.Logs.DoStep("init.");

                            // Reset each round; a track whose chunk was cut short sets it again,
                            // and all tracks are walked once more.
                            stillLogToSend = false;

                            try
                            {
                                foreach (KeyValuePair<int, Work> idx2Position in _Positions)
                                {
                                    try
                                    {
                                        _Traitment.CancelCheck();

                                        LogReader logReader = idx2Position.Value.LogReader;
                                        // A reader is rebuilt when the track has none yet or
                                        // DateChanged has moved past the last load, as after a new
                                        // file or a failed send.
                                        if (logReader == null || idx2Position.Value.DateChanged > idx2Position.Value.DateLoaded)
                                        {
                                            // Stamped before asking, so a new-file event during
                                            // the question leaves DateChanged later and causes
                                            // another reload.
                                            idx2Position.Value.DateLoaded = DateTime.UtcNow;

                                            _Traitment.Logs.DoStep("question superviseur sur les journaux à envoyer");

                                            string result2 = _Replicateur.WebAPI.GetString(_Traitment,string.Format("Logs.RetrievePosition?NUR={0}",idx2Position.Key) );

                                            // An empty reply means the supervisor holds nothing
                                            // for this track, so the reader starts from index 0
                                            // with no date and the whole track is resent.
                                            if (result2 == "")
                                            {
                                                ULog.ThreadLog.Warning("piste de journalisation non trouvé sur le service de réplication parent, nous renvoyons tout !");
                                                logReader = LogReader.CreateForNUR(_Traitment.Logs.LogSystem, idx2Position.Key, 0, null, null);
                                            }
                                            else
                                            {
                                                _Traitment.Logs.DoStep("calcul des journaux à envoyer");

                                                // The reply is the last line the supervisor holds.
                                                // The reader jumps to its date, then moves on until
                                                // it passes that date or finds the identical line,
                                                // so a line is not sent twice; a line past that date
                                                // is placed before, so the send loop sends it.
                                                ULogParsedLine derniereLigne = new ULogParsedLine(result2, 1.0);
                                                logReader = LogReader.CreateForNUR(_Traitment.Logs.LogSystem, idx2Position.Key, 0, derniereLigne.Date, null);
                                                logReader.JumpToDateTime(derniereLigne.Date);

                                                // avance jusqu'à la dernière ligne déjà reçue par le superviseur
                                                if (logReader.CurrentParsedLine != null)
                                                    while (logReader.CurrentParsedLine.Date <= derniereLigne.Date && logReader.CurrentParsedLine.OriginalLine != derniereLigne.OriginalLine)
                                                    {
                                                        if (!logReader.ReadNext())
                                                            break;
                                                    }
                                                if (logReader.CurrentParsedLine != null && logReader.CurrentParsedLine.OriginalLine != derniereLigne.OriginalLine)
                                                    logReader = LogReader.CreateForNUR(_Traitment.Logs.LogSystem, idx2Position.Key, 0, logReader.CurrentParsedLine.Date, null);
                                            }

                                            idx2Position.Value.LogReader = logReader;
                                        }


                                        // Checked after each written line with a post-decrement:
                                        // the value tested is 10000 for the first line and 0 for
                                        // the 10001st, so a request holds at most 10001 lines.
                                        int linesteps = 10000;    // limite de log a envoyer a chaque appel

                                        _Traitment.Logs.DoStep("envoi des journaux ({0}/{1})", idx2Position.Key, logReader.CurrentPosition);

                                        HttpWebRequest postRequest = connection.GetWebRequest(string.Format("/core/api/Logs.Propagate?NUR={0}", idx2Position.Key), null);
                                        postRequest.Method = "POST";
                                        using (StreamWriter strWriter = new StreamWriter(postRequest.GetRequestStream()))
                                        {
                                            // When ReadNext moves to another index, the first line
                                            // of the new file has already been written; the
                                            // request is closed there and another round goes on
                                            // from that point.
                                            int curIndex = logReader.CurrentIndex;
                                            while (logReader.ReadNext())
                                            {
                                                strWriter.WriteLine(logReader.CurrentParsedLine.OriginalLine);

                                                if (linesteps-- <= 0)   // max de progression
                                                {
                                                    stillLogToSend = cestBon;
                                                    break;
                                                }

                                                if (logReader.CurrentIndex != curIndex)   // détection marker de fin d'écriture
                                                {
                                                    stillLogToSend = cestBon;
                                                    break;
                                                }
                                            }
                                        }

                                        // The response is only awaited; an error status throws and
                                        // lands in the catch below.
                                        using (postRequest.GetResponse())
                                            ;
                                    }
                                    catch
                                    {
                                        // Marking the track changed makes the next attempt re-ask
                                        // the supervisor rather than trust the reader, which has
                                        // already read past lines that may not have arrived.
                                        // Rethrowing skips the remaining tracks for this round.
                                        idx2Position.Value.DateChanged = DateTime.UtcNow; // force un rechargement
                                        throw;
                                    }

                                }
                            }
                            catch (CancelException)
                            {
                            }
                            catch (Exception ex)
                            {
                                // The five-minute wait keeps the lock and leaves _Sending up, so
                                // timer ticks start no new run meanwhile. The while loop then
                                // continues only if an earlier track in this round set
                                // stillLogToSend.
                                TimeSpan sleepTime = new TimeSpan(0, 5, 0);
                                _Traitment.Logs.Error(ex, "erreur dans l'envoi des journaux");
                                _Traitment.Logs.DoStep("attente de {0} avant réessai",sleepTime);
                                _Traitment.CancelableSleep((int)sleepTime.TotalMilliseconds);
                            }
                        }
                    } // end lock

                }
                catch (CancelException)
                {
                }
                catch (Exception ex)
                {
                    _Traitment.Logs.Error(ex, "erreur dans l'envoi des journaux généraux");
                }

            }

            // Reached on every path but the early return above, including after caught exceptions.
            _Sending = false; // le drapeau doit etre baissé dans tous les cas ! 
        }
    }
}
