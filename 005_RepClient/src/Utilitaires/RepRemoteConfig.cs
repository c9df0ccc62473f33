/*
 * Sealed, XML-serializable replication service settings whose defaults come from the field
 * initialisers, e.g. 30 for the idle and login timeouts, SMTP on localhost port 25, and encryption
 * and zipping on.
 */
using System;
using TemplateObjet;
using RepCommon.Constantes;

namespace RepClient.Utilitaires
{
    [Serializable]
    public sealed class RepRemoteConfig : SerializableXml<RepRemoteConfig>
    {
        public bool UseNameResolution;
        public int ChargeReplication = 40;
        public bool CryptInLAN;
        public bool AutoUpdate;
        public string RepAlias = "";
        public bool DoSQLSanitize = true;
        public int MaximumSlots = -1;
        public int IdleTimeOut = 30;
        public string NoMagasin = "16384";
        public int RepSyncPool = 5;
        public int SyncReconnectWait = 30;
        public int LoginTimeOut = 30;
        public int BadPasswordDelay = 1000;
        public bool CryptOutLAN = true;
        public int BadPasswordAccepted = 3;
        public int MaxConcurrentTransfert = 2;
        public bool EnableZipping = true;
        public int OperationTimeout = 60;
        public int PacketZipSize = 2048;
        public bool RepFiltreMagasin;
        public string SmtpHost = "localhost";
        public int SmtpPort = 25;
        public string SmtpUser = "";
        public string SmtpPassword = "";
        public bool SmtpSSL = false;
        public JobTypes JobType;
        public bool UseProxyForSyncIfAvailable = true;
        public bool DisableProxyForSyncOnLAN = true;
        public string Domain;
        /// <summary>
        /// NonSerialized excludes this field from binary serialization and XmlIgnore from XML
        /// serialization, so neither writes it.
        /// </summary>
        [NonSerialized]
        [System.Xml.Serialization.XmlIgnore]
        public string InfoMagasin = "";
        public int LogKeepInDays = 7;
        public int MaxSqlConnections = 6;
        public int MaxConcurrentOperationsDispatch = 8;
        public bool SendBeforeReceive = true;
    }
}
