/*
 * XML-serializable data carriers for replication: login parameters between replicators, connected
 * users, server information and profiles. Only RepConnectedUser holds logic, a constructor that
 * fills identity fields from a network slot and GetAttributes, which builds a profile attribute
 * set from a store match and a flag bit. Date fields default to the UTC time at object creation.
 */
using System;
using TemplateObjet;
using IOLicence;
using RepClient.Utilitaires;

namespace RepClient.RepMessaging
{
    public class InterRepLoginParams: SerializableXml<InterRepLoginParams>
    {
        /// <summary>
        /// Only LicenceMD5 has an initial value; the other fields start null or 0.
        /// </summary>
        public string LicenceSign;
        public int NUR;
        public string HostName;
        public string BDDTag;
        public int Port;
        public string Certificat;
        public string LicenceMD5 = "";
    }

    [Serializable]
    public class RepConnectedUser: SerializableXml<RepConnectedUser>
    {
        public int Id;
        public string Ip = "";
        public string Host = "";
        /// <summary>
        /// Construction-time UTC by default; the slot constructor overwrites it with the slot's
        /// connection date.
        /// </summary>
        public DateTime ConnectDate = System.DateTime.Now.ToUniversalTime();
        public string Type = "";
        public string Name = "";
        public string Email = "";
        public RepProfilAttribute Properties;
        public TokenKind ProfilToken = TokenKind.Free;
        public string UsedToken = "";
        public string macHash = "";
        /// <summary>
        /// Starts at -1 rather than 0.
        /// </summary>
        public int NUR = -1;
        public string No_Profil = "";
        public string BaseParams = "";
        public string Rights = "";
        public string StartPlugin = "";
        public string ProfilIcon = "";

        public RepConnectedUser()
        {
        }

        /// <summary>
        /// Copies id, IP, DNS name and connection date, the latter converted to UTC; every other
        /// field keeps its default.
        /// </summary>
        public RepConnectedUser(NetworkLayer.Comm.VNWSlot Slot)
        {
            Id = Slot.Id;
            Ip = Slot.RemoteHostIP;
            Host = Slot.RemoteDNSName;
            ConnectDate = Slot.ConnectionDate.ToUniversalTime();
        }

        /// <summary>
        /// LocalProfil is set when profil_no_mag is non-null and equal to no_current_mag, IsAGroup
        /// when bit 0 of profil_flag is set. E.g. ("12", "12", 3) gives LocalProfil | IsAGroup,
        /// while (null, null, 2) gives 0.
        /// </summary>
        public static RepProfilAttribute GetAttributes(string no_current_mag, string profil_no_mag, int profil_flag)
        {
            RepProfilAttribute attr = 0;
            if (profil_no_mag != null && profil_no_mag == no_current_mag)
                attr |= RepProfilAttribute.LocalProfil;
            // Only the lowest bit matters: 3 and 1 set IsAGroup, 2 does not.
            if ((profil_flag & 1) > 0)
                attr |= RepProfilAttribute.IsAGroup;
            return attr;
        }

        public bool SecurizedLink = false;
        public bool SureLink = false;
        public string WebSessionId;
        public int MaintenanceLevelAccess;
        public string MaintenanceId;
    }

    [Serializable]
    public class RepConnectedUsers: SerializableXml<RepConnectedUsers>
    {
        public RepConnectedUser[] Users;
    }

    /// <summary>
    /// Informations sur le server?
    /// On le sauvegarde pour le service pour permettre
    /// des consultations distance
    /// </summary>
    [Serializable]
    public class RepServerInfos: SerializableXml<RepServerInfos>
    {
        // Information qui ne sont pas accessibles au service
        public string HostName;
        public string AliasName = "";
        public int ListenPort;
        public bool IsSureNetwork;
        public bool IsMasterRep;
        public string CompilationTag = "";
        public string ProductRevision = "";
        public string SGBDMVersion = "";
        public string ReleaseTag = "";
        public string NoMagasin = "";
        public string NoReplicateur = "";
        /// <summary>
        /// NUR, BaseNUR and RemoteNUR start at -1 rather than 0.
        /// </summary>
        public int NUR = -1;
        public int BaseNUR = -1;
        public string CompressionLayer = "";
        public int ZipPoint;
        public int RemoteNUR = -1;
        public string RemoteHostName;
        public bool IsolatedMode;
        public string LicenceString = "";
        /// <summary>
        /// Defaults to the UTC time at which the object is created.
        /// </summary>
        public DateTime StartDate = DateTime.Now.ToUniversalTime();
        public bool ModeEcoleCaisse;
        public bool RepFiltreMagasin;
        public int FileProtocolHandled;
        public bool TestingMode;
        public string PEMCertificate = "";
        public string WebCertificate;
        public string CertificateFingerPrint;
        public string ReleaseToInstall = "";
    }

    public class RepProfil: SerializableXml<RepProfil>
    {
        public RepProfilAttribute Properties;
        public IOLicence.TokenKind TokenKind = IOLicence.TokenKind.Free;
        public string No_Profil = "";
        public string CompleteName = "";
        /// <summary>
        /// HaveToken defaults to true and TokenKind to Free.
        /// </summary>
        public bool HaveToken = true;
        public string SiteName = "";
        public string ProfilIcon = "";
    }
}
