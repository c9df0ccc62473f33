/*
 * Keeps a list of server certificates, each stored as the Base64 text of its raw bytes, so
 * membership checks compare exact certificate encodings and adding a certificate twice keeps only
 * one copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using TemplateObjet;
using Newtonsoft.Json;

namespace RepClient
{
    public class RepServerCerts : SerializableXml<RepServerCerts>
    {
        public static string GetCertificatTxt(X509Certificate2 Certificate)
        {
            return Convert.ToBase64String(Certificate.RawData);
        }

        /// <summary>
        /// Public list; entries added to it directly bypass the duplicate check that Add performs.
        /// </summary>
        public List<string> Certificates = new List<string>();
        public bool Contains(X509Certificate2 Certificate) {
            return Certificates.Contains(GetCertificatTxt(Certificate));
        }

        public void Add(string CertificateRaw)
        {
            if (!Certificates.Contains(CertificateRaw))
            {
                Certificates.Add(CertificateRaw);
            }
        }

        public void Add(X509Certificate2 Certificate)
        {
            Add(GetCertificatTxt(Certificate));
        }
    }
}
