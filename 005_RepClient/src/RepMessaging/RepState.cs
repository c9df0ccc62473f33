/*
 * Tracks the replication state of one remote service as an XML-serializable object. Every setter
 * raises a private revision counter only when the new value differs, so comparing Revision before
 * and after a series of assignments shows whether anything changed. Update copies five state
 * properties from another instance through those setters, leaving ServiceID untouched.
 * IDReplicateur identifies a remote service and compares equal on NUR alone.
 */
using System;
using TemplateObjet;
using System.Xml.Serialization;

namespace RepClient.RepMessaging
{
    /// <summary>
    /// Assure le suivi des états d'une réplication
    /// </summary>
    [Serializable]
    public class RepState: SerializableXml<RepState>
    {
        /// <summary>
        /// Counts effective changes since construction; nothing here resets it.
        /// </summary>
        private int _Revision;

        public int Revision
        {
            get { return _Revision; }
        }

        // Nom du serveur distant
        private IDReplicateur _ServiceID;
        public IDReplicateur ServiceID
        {
            get { return _ServiceID; }
            set
            {
                // Compared with the IDReplicateur operator, so a new value differing only in Host
                // or Port changes neither the ID nor the revision.
                if (_ServiceID != value)
                {
                    _ServiceID = value;
                    _Revision++;
                }
            }
        }

        // Determine si on a une réplic en cours sur ce service
        [Flags]
        public enum PropagateWay
        {
            // Pas de sens
            None = 0,
            // Envoi en cours
            Send = 1,
            // Reception en cours
            Receive = 2
        }

        /// <summary>
        /// Being flags, both directions can be set together, Send | Receive giving 3.
        /// </summary>
        private PropagateWay _IsPropagating;
        public PropagateWay IsPropagating
        {
            get { return _IsPropagating; }
            set
            {
                if (_IsPropagating != value)
                {
                    _IsPropagating = value;
                    _Revision++;
                }
            }
        }


        // Determine si on a une option de propagation active
        private PropagateWay _OptionPropagate;
        public PropagateWay OptionPropagate
        {
            get { return _OptionPropagate; }
            set
            {
                if (_OptionPropagate != value)
                {
                    _OptionPropagate = value;
                    _Revision++;
                }
            }
        }

        // Determine si on est en mode maintenance
        [Flags]
        public enum SpecialAction
        {
            // On est en maintenance de la base esclave
            UpdatingBaseFromParent = 1,
            // On est en maintenance du moteur esclave
            UpdatingSoftFromParent = 2,
        }

        private SpecialAction _ActionInProgress;
        public SpecialAction ActionInProgress
        {
            get { return _ActionInProgress; }
            set
            {
                if (_ActionInProgress != value)
                {
                    _ActionInProgress = value;
                    _Revision++;
                }
            }
        }

        /// <summary>
        /// Starts at -1, distinct from a zero error count.
        /// </summary>
        private int _RepErrCount = -1;
        public int RepErrCount
        {
            get { return _RepErrCount; }
            set
            {
                if (_RepErrCount != value)
                {
                    _RepErrCount = value;
                    _Revision++;
                }
            }
        }

        /// <summary>
        /// Initialised to the current UTC time when the object is created.
        /// </summary>
        private DateTime _NextTryConnectDate = DateTime.Now.ToUniversalTime();
        public DateTime NextTryConnectDate
        {
            get
            {
                return _NextTryConnectDate;
            }
            set
            {
                if (_NextTryConnectDate != value)
                {
                    _NextTryConnectDate = value;
                    _Revision++;
                }
            }
        }

        /// <summary>
        /// Each assignment goes through its setter; e.g. if only RepErrCount differs, Revision
        /// rises by exactly 1. Source's Revision and ServiceID are not copied.
        /// </summary>
        public void Update(RepState Source)
        {
            IsPropagating = Source.IsPropagating;
            OptionPropagate = Source.OptionPropagate;
            NextTryConnectDate = Source.NextTryConnectDate;
            ActionInProgress = Source.ActionInProgress;
            RepErrCount = Source.RepErrCount;
        }

        public struct IDReplicateur
        {
            public string Host;
            public int Port;
            public int NUR;

            public override string ToString()
            {
                // Gives "host:port", e.g. Host "srv" and Port 3000 give "srv:3000"; NUR is not
                // shown.
                return Host + ":" + Port.ToString();
            }

            public IDReplicateur(string Host, int Port, int NUR)
            {
                // A null host is stored as an empty string.
                if (Host == null)
                    Host = "";
                this.Host = Host;
                this.Port = Port;
                this.NUR = NUR;
            }

            /// <summary>
            /// Only NUR is compared: two IDs with NUR 7 are equal even with different hosts or
            /// ports.
            /// </summary>
            public static bool operator == (IDReplicateur a, IDReplicateur b)
            {
                if (a.NUR == b.NUR)
                    return true;
                else
                    return false;
            }

            public static bool operator != (IDReplicateur a, IDReplicateur b)
            {
                if (a.NUR == b.NUR)
                    return false;
                else
                    return true;
            }

            /// <summary>
            /// Any other object falls to ValueType.Equals, which is false for a different type or
            /// null.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is IDReplicateur)
                    return (IDReplicateur)obj == this;
                return base.Equals(obj);
            }

            /// <summary>
            /// Hashes NUR only, matching the equality operators.
            /// </summary>
            public override int GetHashCode()
            {
                return NUR.GetHashCode();
            }
        }
    }
}
