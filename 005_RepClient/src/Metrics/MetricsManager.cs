/*
 * Buffers metric code/value pairs in a queue and periodically hands them, in batches, to a
 * caller-supplied send callback. The constructor reads the params callback, converts the retention
 * time from minutes to milliseconds and passes HandleMetrics to ExecutionPlan.Delay. Each
 * HandleMetrics run queues itself again in its finally block, so the cycle continues after
 * failures. A batch whose send threw stays in _CurrentMsgToSend with its etag and is resent first
 * on the next run. AddStats entries are kept only when the params allow optional metrics, while
 * AddMandatory entries are queued regardless.
 */
using logger;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using TemplateObjet;
using TemplateObjet.ParamsControl;
using RepClient.RepMessaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RepClient.Metrics
{
    public class MetricsManager
    {
        /// <summary>
        /// Gestionnaire global de metrics pour le client de réplication
        /// </summary>
        public static MetricsManager App;

        /// <summary>
        /// Threshold checked only after a failed send: above it every queued metric is dropped.
        /// </summary>
        private const int MAX_METRICS_IN_BUFFER_BEFORE_DESTROY = 100000;
        /// <summary>
        /// Batch size cap; e.g. 2500 queued metrics go out as 1000, 1000 and 500 in one run when
        /// every send succeeds.
        /// </summary>
        private const int MAX_METRICS_IN_ONE_MSG = 1000;
        /// <summary>
        /// Refreshed from "ParamsAllowUsingMetrics" by DumpParams at construction and at the start
        /// of every HandleMetrics run; it gates only AddStats.
        /// </summary>
        private bool CollectOptionalMetrics;

        /// <summary>
        /// The adders and the batch builder lock on this queue itself.
        /// </summary>
        private Queue<MetricData> _Metrics = new Queue<MetricData>();

        public delegate IParamsValues GetParamsHandler(MetricsManager manager);
        /// <summary>
        /// The returned int replaces the retention time as the delay before the next HandleMetrics
        /// run.
        /// </summary>
        public delegate int SendMetricsHandler(MetricsManager manager, List<MetricData> data, string etag);

        private GetParamsHandler _GetParamsCallback;
        private SendMetricsHandler _SendMetricsCallback;
        /// <summary>
        /// Held in milliseconds although the constructor takes minutes; e.g. 60 becomes 3600000.
        /// </summary>
        private int _RetentionTime;

        public int RetentionTime
        {
            get
            {
                return _RetentionTime;
            }
        }

        /// <param name="getParamCallback"></param>
        /// <param name="sendMetricsCallback"></param>
        /// <param name="retentionTime">
        /// Temps en minutes d'attente entre l'envoi des données du front vers le collector
        /// </param>
        public MetricsManager(GetParamsHandler getParamCallback, SendMetricsHandler sendMetricsCallback, int retentionTime = 60)
        {
            _GetParamsCallback = getParamCallback;
            _SendMetricsCallback = sendMetricsCallback;
            // Params are read before the first run so AddStats applies the flag straight away.
            this.DumpParams();

            // A non-positive value leaves _RetentionTime at 0, so the first run gets a zero delay.
            SetRetentionTime(retentionTime);

            ExecutionPlan.Delay(_RetentionTime, () =>
            {
                HandleMetrics();
            });
        }

        /// <summary>
        /// With no params callback the flag keeps its last value; a null params object turns
        /// optional collection off.
        /// </summary>
        private void DumpParams()
        {
            if (_GetParamsCallback == null)
                return;

            var prms = _GetParamsCallback(this);
            CollectOptionalMetrics = prms != null && prms.GetBool("ParamsAllowUsingMetrics");
        }

        /// <summary>
        /// Non-positive values are ignored and keep the previous retention; e.g. 5 gives 300000 ms.
        /// </summary>
        public void SetRetentionTime(int retentionTime = 0)
        {
            if (retentionTime > 0)
            {
                _RetentionTime = (int)TimeSpan.FromMinutes(retentionTime).TotalMilliseconds;
            }
        }

        /// <summary>
        /// Set after a failed send so only the first failure of a series is logged; the next
        /// successful send clears it.
        /// </summary>
        private bool hasProblem;
        /// <summary>
        /// UtcNow ticks taken when the batch is built; a retried batch keeps the same etag.
        /// </summary>
        private string _CurrentMsgETag;
        private List<MetricData> _CurrentMsgToSend;

        private void HandleMetrics()
        {
            this.DumpParams();

            // Default delay for the next run; each send's return value overwrites it, so the last
            // send that returns a value decides.
            int retTime = _RetentionTime;

            try
            {
                // Drains the queue batch by batch; a batch left over from a failed run is sent
                // first.
                while (_Metrics.Count > 0 || _CurrentMsgToSend != null)
                {
                    if (_CurrentMsgToSend == null)
                    {
                        _CurrentMsgETag = DateTime.UtcNow.Ticks.ToString();
                        _CurrentMsgToSend = new List<MetricData>();

                        lock (_Metrics)
                        {
                            while (_Metrics.Count > 0 && _CurrentMsgToSend.Count < MAX_METRICS_IN_ONE_MSG)
                                _CurrentMsgToSend.Add(_Metrics.Dequeue());
                        }
                    }

                    // With no send callback the batch is discarded and the delay stays at the
                    // retention time.
                    var ret = _SendMetricsCallback?.Invoke(this, _CurrentMsgToSend, _CurrentMsgETag);
                    if (ret != null)
                        retTime = (int)ret;

                    // Cleared only after the callback returns, so a throwing callback leaves the
                    // batch for retry.
                    _CurrentMsgToSend = null;
                    hasProblem = false;
                }
            }
            catch (Exception e)
            {
                if (!hasProblem)
                    ULog.AppLog.Warning(e, "problème dans l'envoi des métriques");

                hasProblem = true;

                // The pending batch in _CurrentMsgToSend is not part of the queue and survives the
                // clear.
                if (_Metrics.Count > MAX_METRICS_IN_BUFFER_BEFORE_DESTROY)
                {
                    lock (_Metrics)
                    {
                        ULog.AppLog.Warning(e, "trop de retard dans l'envoi des métriques, abandon ...");
                        _Metrics.Clear();
                    }
                }
            }
            finally
            {
                // Queuing the next run in finally keeps the cycle going whether the send succeeded
                // or threw.
                ExecutionPlan.Delay(retTime, () =>
                {
                    this.HandleMetrics();
                });
            }
        }

        /// <summary>
        /// ajoute un métric à la liste des metric obligatoire
        /// </summary>
        /// <param name="code"></param>
        /// <param name="value"></param>
        public void AddMandatory(string code, object value)
        {
            // A null code or value is dropped without error; the value is stored as its
            // ToString().
            if (code == null || value == null)
                return;

            lock (_Metrics)
            {
                _Metrics.Enqueue(new MetricData{
                    Code = code,
                    Value = value.ToString(),
                    });
            }
        }

        /// <summary>
        /// ajoute une collection de metrics à la liste des metrics obligatoire
        /// </summary>
        /// <param name="data"></param>
        public void AddMandatory(IEnumerable<MetricData> data)
        {
            // Items are enqueued as given, with no null check.
            lock (_Metrics)
                foreach (var item in data)
                    _Metrics.Enqueue(item);            
        }

        /// <summary>
        /// Ajoute une métric dans le cas où l'utilisateur n'a pas désactivé les métrics optionnelles
        /// </summary>
        public void AddStats(string code, object value)
        {
            if (code == null || value== null)
                return;

            // When optional collection is off the metric is discarded, not kept for later.
            if (CollectOptionalMetrics)
            {
                lock (_Metrics)
                {
                    _Metrics.Enqueue(new MetricData
                    {
                        Code = code,
                        Value = value.ToString(),
                        });
                }
            }
        }
        /// <summary>
        /// ajoute une collection de metrics à la liste des metrics non obligatoire
        /// </summary>
        /// <param name="data"></param>
        public void AddStats(IEnumerable<MetricData> data)
        {
            // The whole collection is discarded when optional collection is off.
            if (CollectOptionalMetrics)
            {
                lock (_Metrics)
                    foreach (var item in data)
                        _Metrics.Enqueue(item);
            }
        }
    }
}
