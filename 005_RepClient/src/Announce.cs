using NetworkLayer.Utilitaires;
using NetworkLayer.Comm;
using System;
using System.Text;
using System.Xml.Serialization;
using System.Net;
using System.Net.Sockets;
using System.Collections.Concurrent;
using System.Collections.Generic;
using TemplateObjet;

namespace RepClient
{
	[Serializable]
	public class Announce : SerializableXml<Announce>
	{
		public const string class_research = "1";
		public const string announce = "discover.polaris.class.1";

        private bool _IsLoopBack = false;
        private bool _SentInIPv6 = false;

		public string LicenceID = "";
		public string LicenceName = "n/d";
		public int Port = 0;
		public string Hostname = "";
        private string _SenderIP = "";
        public string SenderIP      // Adresse de la machine qui a envoyé l'announce (et non candidate a etre l'adresse d'API sur cette machine !)
        { 
            get {
                if (_SenderIP != "")
                    return _SenderIP;
                else
                    return Hostname;
            } 
        }
        public bool SentInIPv6
        {
            get
            {
                return _SentInIPv6;
            }
        }
        public bool IsLoopback
        {
            get
            {
                return _IsLoopBack;
            }
        }

		public string Alias = "";

		private string _ServiceIPs = "";		// Liste d'URLs des endpoints exposables pour cette machine / IP suceptibles d'être utilisés pour joindre le service depuis une autre machine du même réseau
		public string ServiceIPs
        {
            get
            {
                // An empty (or null) service list falls back to SenderIP, which itself falls back
                // to Hostname, so GetHostsList always has at least one entry to resolve.
                if (_ServiceIPs == null || _ServiceIPs == "")
                    return SenderIP;
                else
                    return _ServiceIPs;
            }
            set
            {
                _ServiceIPs = value;
                // Clearing the cache makes the next GetHostsList rebuild the list from the new
                // value; Update also clears it when the port changes, while other paths that change
                // Port or _SenderIP leave the cached string as it was.
                _CacheHostsLists = null;
            }
        }

		public Announce()
		{
		}

		public Announce(string url, int port)
		{
			this.Hostname = url;
			this.Port = port;
            SetSenderIP(url);
		}

        internal Announce(string url, int port, IPAddress senderIP)
        {
            this.Hostname = url;
            this.Port = port;
            SetSenderIP(senderIP);
        }

        internal void SetSenderIP(string hostname)
        {
            List<IPAddress> Ips = new List<IPAddress>();

            try
            {
                // A lookup failure is swallowed and leaves the list empty, so _SenderIP,
                // SentInIPv6 and IsLoopback keep their previous values.
                Ips.AddRange(Dns.GetHostAddresses(hostname));
            }
            catch
            {
            }

            if (Ips.Count > 0)
            {
                Ips.Sort((IPAddress a, IPAddress b) => {
                    if (IPAddress.IsLoopback(a) && IPAddress.IsLoopback(b)) // deux boucles locales => on préfère l'ipV4
                    {
                        if (a.AddressFamily == AddressFamily.InterNetwork && b.AddressFamily == AddressFamily.InterNetwork)
                            return 0;
                        if (a.AddressFamily == AddressFamily.InterNetwork && b.AddressFamily == AddressFamily.InterNetworkV6)
                            return -1;
                        return 1;
                    }
                    if (IPAddress.IsLoopback(a))        // première passe => les boucles locales d'abord
                        return -1;
                    if (IPAddress.IsLoopback(b))
                        return 1;
                    if (a.AddressFamily == AddressFamily.InterNetwork && b.AddressFamily == AddressFamily.InterNetworkV6)  // 2eme passe => on a envie d'ipV4, car plus universelle
                        return -1;
                    if (a.AddressFamily == AddressFamily.InterNetworkV6 && b.AddressFamily == AddressFamily.InterNetwork)
                        return 1;
                    return 0;
                });

                SetSenderIP(Ips[0]);
            }
        }

        /// <summary>
        /// Sets the text address and the two flags together from the one address, so they always
        /// describe the same sender.
        /// </summary>
        internal void SetSenderIP(IPAddress senderIP)
        {
            this._SenderIP = senderIP.ToString();
            this._SentInIPv6 = senderIP.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
            this._IsLoopBack = System.Net.IPAddress.IsLoopback(senderIP);
        }

		public override string ToString()
		{
			if (Alias != "")
				return Alias;
			return Hostname + ":" + Port;
		}
		public string URLToString()
		{
			return Hostname + ":" + Port;
		}

		/// <summary>
		/// Retroune vrai si l'autre est strictement sur le meme hostname et port
		/// </summary>
		/// <param name="Other"></param>
		/// <returns></returns>
		public bool IsSameHost(Announce Other)
		{
			if (Other == null)
				return false;
			if (Other.Hostname.Trim().ToLower() == this.Hostname.Trim().ToLower() && Other.Port == this.Port)
				return true;
			return false;
		}

		/// <summary>
		/// met à jour avec le contenu others 
		/// </summary>
		/// <param name="OtherAnnounce"></param>
        public void Update(Announce OtherAnnounce)
        {
            this.LicenceName = OtherAnnounce.LicenceName;
            this.Alias = OtherAnnounce.Alias;
            if (this.Port != OtherAnnounce.Port)
                _CacheHostsLists = null;
            this.Port = OtherAnnounce.Port;

            // Hostname, sender and service list are copied only when the other announce did not
            // come over IPv6 and this one is not loopback; otherwise only licence name, alias and
            // port are taken.
            if (!OtherAnnounce.SentInIPv6 && !IsLoopback)       // Ne pas se mettre a jour sur une source quand la source vient de ces ipv6 (les AnnounceFromMc sont detectés en ivp6 car il n'y a que des sender IPv6...)
            {
                this.Hostname = OtherAnnounce.Hostname;
                this._SenderIP = OtherAnnounce._SenderIP;
                this._SentInIPv6 = OtherAnnounce._SentInIPv6;
                this._IsLoopBack = OtherAnnounce._IsLoopBack;
                // Going through the property setter also drops the cached hosts list.
                ServiceIPs = OtherAnnounce.ServiceIPs;
            }
        }

        /// <summary>
        /// Comparer for List.Sort, negative meaning A ranks first. Rules apply in order, and the
        /// first one that separates A and B decides: unresolvable last, any IPv6 address last, any
        /// loopback first, any IPv6 link-local first. Every comparison makes two DNS lookups, so a
        /// sort of n entries can cost many lookups.
        /// </summary>
        private int MeilleureIP(VNWURL A, VNWURL B)
        {
            IPAddress[] IPsA, IPsB;
            try { IPsA = Dns.GetHostAddresses(A.Host); } catch { IPsA = new IPAddress[0]; }
            try { IPsB = Dns.GetHostAddresses(B.Host); } catch { IPsB = new IPAddress[0]; }

            if (IPsA.Length == 0 || IPsB.Length == 0)
            {
                if (IPsA.Length == 0 && IPsB.Length == 0) return 0;

                if (IPsA.Length == 0)
                    return 1;

                return -1;
            }

            // Défavorise les liens IPv6
            bool A1 = false; foreach (IPAddress ip in IPsA) { A1 |= ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6; }
            bool B1 = false; foreach (IPAddress ip in IPsB) { B1 |= ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6; }
            if (A1 && !B1)
                return 1;
            if (B1 && !A1)
                return -1;

            // Favorise les liens local host
            A1 = false; foreach (IPAddress ip in IPsA) { A1 |= IPAddress.IsLoopback(ip); }
            B1 = false; foreach (IPAddress ip in IPsB) { B1 |= IPAddress.IsLoopback(ip); }
            if (A1 && !B1)
                return -1;
            if (B1 && !A1)
                return 1;

            // Favorise les liens locaux IPv6
            A1 = false; foreach (IPAddress ip in IPsA) { A1 |= ip.IsIPv6LinkLocal; }
            B1 = false; foreach (IPAddress ip in IPsB) { B1 |= ip.IsIPv6LinkLocal; }
            if (A1 && !B1)
                return -1;
            if (B1 && !A1)
                return 1;
            return 0;
        }

        /// <summary>
        /// Null means not yet built. An empty string is a valid cached result and is not rebuilt.
        /// </summary>
        private string _CacheHostsLists = null;
        public string GetHostsList()      // return liste des hotes pouvant provenir d'un broadcast du service
        {
            string ipList = _CacheHostsLists;
            if (ipList == null)
            {
                List<VNWURL> vIPs = new List<VNWURL>();

                // Entries may be separated by commas, semicolons or spaces, and empty pieces are
                // skipped. An entry that fails to parse or resolve is dropped silently by the
                // catch below.
                foreach (string serviceIP in this.ServiceIPs.Split(new char[] { ',', ';', ' ' }))       // Liste des URL des services
                    if (serviceIP.Trim() != "")
                        try
                        {
                            List<IPAddress> IPs = new List<IPAddress>();
                            IPAddress ip;
                            if (IPAddress.TryParse(serviceIP, out ip))
                                IPs.Add(ip);
                            else
                                IPs.AddRange(Dns.GetHostAddresses(serviceIP));

                            foreach (IPAddress host in IPs)        // Liste des IP du nom d'hote a l'instant T
                            {
                                VNWURL URL = new VNWURL();
                                URL.Protocol = "null";      // forcage pour ne pas avoir de port zéro en fin
                                URL.Port = (ushort)this.Port;

                                // A loopback address is kept only when the sender is unknown or is
                                // this machine. A remote sender's loopback would point back at the
                                // reader itself.
                                if (IPAddress.IsLoopback(host))
                                {
                                    if (this._SenderIP == "")
                                            URL.Host = host.ToString();
                                    else if (VNWNetworks.IsLocalMachine(_SenderIP))
                                            URL.Host = host.ToString();
                                    else
                                        URL = null;
                                }
                                else
                                if(host.Equals(IPAddress.Any))
                                    URL.Host = SenderIP;
                                else
                                if(host.Equals(IPAddress.IPv6Any))
                                    URL.Host = SenderIP;
                                else
                                    URL.Host = host.ToString();

                                if (URL != null)
                                    vIPs.Add(URL);
                            }
                        }
                        catch
                        {
                        }

                StringBuilder sb = new StringBuilder();
                vIPs.Sort(MeilleureIP);
                Dictionary<string, bool> alreadyDone = new Dictionary<string, bool>();
                foreach (VNWURL url in vIPs)
                {
                    string s = url.ToString(false);
                    if (!alreadyDone.ContainsKey(s))
                    {
                        sb.Append(",");
                        sb.Append(url.ToString(false));
                        alreadyDone.Add(s, true);
                    }
                }

                // Drops the leading comma written before the first entry.
                if (sb.Length > 0)
                    sb.Remove(0, 1);

                ipList = sb.ToString();
                _CacheHostsLists = ipList;
            }

            return ipList;
        }

	}
}
