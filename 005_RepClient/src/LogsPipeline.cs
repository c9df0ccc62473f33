/*
 * Buffers log lines in memory and posts them in batches to the Logs.Propagate endpoint, using the
 * HTTP client from the RepStream's web API. QueueLog only enqueues and signals. A background
 * thread wakes on that signal or every 30 seconds and calls FlushQueueNow, which drains the queue
 * into POST requests until it is empty. Dispose stops the thread and runs a last flush on the
 * caller's thread.
 */
using System;
using logger;
using NetworkLayer.Utilitaires;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Collections.Concurrent;
using System.Net;
using TemplateObjet;

namespace RepClient
{
    class LogsPipeline : IDisposable
    {
        private Thread _LogsProcessThread;
        /// <summary>
        /// Created signalled, so the worker's first wait returns at once and it tries a flush right
        /// after start.
        /// </summary>
        private AutoResetEvent _LogsRecorded = new AutoResetEvent(true);
        private RepStream _RepStream;
        private Queue<string> _LogsToSend = new Queue<string>();
        /// <summary>
        /// Reused between flushes and set back to null after a failed request, so the next pass
        /// asks the RepStream for a new client.
        /// </summary>
        private HttpClient _HttpClient = null;

        public LogsPipeline(RepStream repStream)
        {
            _RepStream = repStream;
            _LogsProcessThread = new Thread(ProcessThread);
            _LogsProcessThread.Start();
        }

        public void QueueLog(string logLine)
        {
            lock(_LogsToSend)
            {
                 _LogsToSend.Enqueue(logLine);
                _LogsRecorded.Set();
            }
        }

        public void Dispose()
        {
            // Clearing the field is what ends the worker loop, and Set wakes it from its 30-second
            // wait so Join need not sit out the timeout. The closing flush can throw the
            // WebException that FlushQueueNow rethrows.
            Thread Th = _LogsProcessThread;
            _LogsProcessThread = null;
            if (Th != null)
            {
                _LogsRecorded.Set();
                Th.Join();
            }
            FlushQueueNow();
        }

        private object _FlushingQueueSync = new object();

        public void FlushQueueNow()
        {
            lock (_FlushingQueueSync)
            {
                while (true)
                {
                    lock (_LogsToSend)
                    {
                        if (_LogsToSend.Count == 0)
                            break;
                    }
                    HttpClient hc = _HttpClient;
                    if (hc == null)
                    {
                        hc = _RepStream.WebAPI.GetHttpClient();
                        _HttpClient = hc;
                    }
                    // If no client can be had, the lines stay queued for a later pass.
                    if (hc == null)
                        break;
                    List<string> envoyees = new List<string>();
                    try
                    {
                        HttpWebRequest postRequest = hc.GetWebRequest("/core/api/Logs.Propagate", null);
                        postRequest.Method = "POST";
                        using (StreamWriter strWriter = new StreamWriter(postRequest.GetRequestStream()))
                        {
                            string nextLogLine = null;
                            // Lines are taken one at a time under the queue lock, so QueueLog is
                            // never held up for the whole upload, and lines queued during the
                            // write join this same body.
                            do
                            {
                                lock (_LogsToSend)
                                    nextLogLine = _LogsToSend.Count > 0 ? _LogsToSend.Dequeue() : null;

                                if (nextLogLine != null)
                                {
                                    strWriter.WriteLine(nextLogLine);
                                    envoyees.Add(nextLogLine);
                                }
                            }
                            while(nextLogLine != null);
                        }

                        using (WebResponse reponse = postRequest.GetResponse())
                            ;
                    }
                    catch (WebException)
                    {
                        // Lines already dequeued into the failed request go back to the head of
                        // the queue, ahead of any queued since, so the next pass resends them.
                        lock (_LogsToSend)
                        {
                            envoyees.AddRange(_LogsToSend);
                            _LogsToSend.Clear();
                            envoyees.ForEach(_LogsToSend.Enqueue);
                        }
                        _HttpClient = null;
                        throw;
                    }
                }
            }
        }

        private void ProcessThread()
        {
            while (_LogsProcessThread != null)
                try
                {
                    // Returns on a QueueLog signal or after 30 seconds. Exceptions from the flush,
                    // including the rethrown WebException, are swallowed so the loop keeps
                    // running.
                    _LogsRecorded.WaitOne(30000);
                    FlushQueueNow();
                }
                catch
                {
                }
        }

    }
}
