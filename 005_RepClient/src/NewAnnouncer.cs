/*
 * Runs a UDP discovery exchange between peers. Start binds one listening socket per address family
 * to the first free port in a fixed range and keeps a receive loop running on each socket. That
 * loop answers matching ASK requests with the stored service announces, and it turns incoming
 * ANSWER packets into ServiceDiscovered events. AddService fills the per-family announce lists
 * that replies and BroadcastNow send, and Clean empties them. Call broadcasts an ASK to every port
 * of the range because a responder's port is not known beforehand, and replies come back to the
 * asking listener. Stop marks sockets closed before closing them, so pending callbacks end the
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TemplateObjet;
using logger;
using System.Xml.Serialization;

namespace RepClient
{
    public class NewAnnouncer
    {
        /// <summary>
        /// Pairs a socket with a flag that Stop sets before closing it, so the receive callback can
        /// tell a shutdown from a live socket and stop re-arming.
        /// </summary>
        private class ClosableSocket
        {
            public bool Closed;
            public Socket Sock;
            public ClosableSocket(Socket Sock)
            {
                this.Sock = Sock;
            }
        }

        /// <summary>
        /// State for the single pending receive on one socket; only one receive is in flight per
        /// socket at a time, so the buffer is reused across callbacks.
        /// </summary>
        private class ReceiveArgs
        {
            public EndPoint RemoteEP;
            public ClosableSocket Sock;
            public byte[] Buffer = new byte[4096];
            public ReceiveArgs(ClosableSocket sock)
            {
                Sock = sock;
                // Placeholder endpoint of the socket's own family, using the bound Any address and
                // port 0; BeginReceiveFrom needs an endpoint of matching family, and
                // EndReceiveFrom replaces it with the sender's.
                RemoteEP = new IPEndPoint (((IPEndPoint)sock.Sock.LocalEndPoint).Address, 0);
            }
        }

        private readonly ULog Logs;

        /// <summary>
        /// Uses a fixed default tag; only ASK packets carrying the same tag get answered.
        /// </summary>
        public NewAnnouncer(ULog Logs) : this (Logs, "discover.polaris.class.1") {
        }


        public event AnnouncerRepDiscoverEventHandler ServiceDiscovered;

        /// <summary>
        /// Tag compared with the first field of incoming ASK packets and written into outgoing
        /// ones.
        /// </summary>
        private readonly string _Announce = "";
        /// <summary>
        /// Listening sockets created by the last Start; the array is empty before Start and after
        /// Stop, so Call and BroadcastNow then send nothing.
        /// </summary>
        private ClosableSocket[] _CurrentSockets = new ClosableSocket[0];
        /// <summary>
        /// Ready-to-send datagrams, each being "ANSWER " followed by one announce's XML, kept per
        /// family so a reply only uses announces matching the requester's address family.
        /// </summary>
        private List<byte[]> _IPv4_Announces = new List<byte[]>();
        private List<byte[]> _IPv6_Announces = new List<byte[]>();

        /// <summary>
        /// Ports 1000 to 1099 are tried in order when binding and are all targeted when sending,
        /// since each peer listens on whichever of them was free.
        /// </summary>
        private int _AnnouncePortBase = 1000;
        private int _AnnouncePortRange = 100;

        /// <summary>
        /// Réglage : adresses où partent demandes et annonces (127.0.0.1 et ::1 pour rester sur la boucle locale).
        /// </summary>
        public static IPAddress BroadcastIPv4 = IPAddress.Broadcast, BroadcastIPv6 = IPAddress.Parse("ff02::1");


        /// <summary>
        /// Incoming requests are split at ':' and the first field is compared with this tag, so a
        /// tag containing ':' would never match.
        /// </summary>
        public NewAnnouncer(ULog Logs, string LookForAnnounce) {
            this.Logs = Logs;
            _Announce = LookForAnnounce;
        }

        /// <summary>
        /// Finalizer closes any sockets still open; Stop swallows its own errors, so this does not
        /// throw.
        /// </summary>
        ~NewAnnouncer() { Stop(); }

        /// <summary>
        /// Builds one announce per non-SSL listen bind of the requested family; for example, binds
        /// on one IPv4 and one IPv6 address give a single announce for each family call.
        /// </summary>
        private Announce[] GetAnnouncesFor(IOLicence.IOLicence Licence, RepConfig Config, AddressFamily family)
        {
            var Remote = Config.RemoteConfiguration;

            List<Announce> ret = new List<Announce>();
            foreach (var Bind in EmbeddedHttpServer.ListenAddressDirective.ResolveBinds(Config.ListenAddress, (int)Config.ListenPort))
            {
                if (Bind.Address.AddressFamily == family && !Bind.SSL) {
                    Announce AnnounceInt = new Announce();
                    AnnounceInt.Hostname = Config.HostName;
                    AnnounceInt.Port = Bind.Port;
                    AnnounceInt.ServiceIPs = Bind.Address.ToString();
                    // Alias is set only when a remote configuration exists and its alias is
                    // non-empty.
                    if (Remote != null && Remote.RepAlias != "")
                    {
                        AnnounceInt.Alias = Remote.RepAlias;
                    }
                    if (Licence != null)
                    {
                        // If reading the licence throws, the name falls back to a translated "not
                        // installed" text, and LicenceID keeps whatever was assigned before the
                        // failure.
                        try
                        {
                            AnnounceInt.LicenceID = Licence.LicenceID;
                            AnnounceInt.LicenceName = Licence.Name;
                        }
                        catch
                        {
                            AnnounceInt.LicenceName = LoadResources.LoadPack.Translate("Non installé");
                        }
                    }
                    ret.Add(AnnounceInt);
                }
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Drops all stored announces; call this before AddService to rebuild the lists rather than
        /// append to them.
        /// </summary>
        public void Clean()
        {
            _IPv4_Announces = new List<byte[]>();
            _IPv6_Announces = new List<byte[]>();
        }


        /// <summary>
        /// Appends to the existing lists, so calling it twice for the same configuration makes
        /// every reply send duplicates.
        /// </summary>
        public void AddService(IOLicence.IOLicence Licence, RepConfig Config)
        {
            var IPV4 = GetAnnouncesFor(Licence, Config, AddressFamily.InterNetwork);
            var IPV6 = GetAnnouncesFor(Licence, Config, AddressFamily.InterNetworkV6);

            foreach (var Announce in IPV4)
            {
                _IPv4_Announces.Add(Encoding.UTF8.GetBytes("ANSWER " + Announce.ToXml()));
            }
            foreach (var Announce in IPV6)
            {
                _IPv6_Announces.Add(Encoding.UTF8.GetBytes("ANSWER " + Announce.ToXml()));
            }
        }


        public void Start()
        {
            var Sockets = new List<ClosableSocket>();

            foreach (var Family in new AddressFamily[] {
                AddressFamily.InterNetwork,
                AddressFamily.InterNetworkV6
            })
            {
                // Tries each port until one binds; the break after a success keeps at most one
                // socket per family, and a failed attempt closes its socket and moves on.
                for (int port = _AnnouncePortBase; port < _AnnouncePortBase + _AnnouncePortRange; port++)
                {

                    Socket sock = null;
                    try
                    {
                        sock = new Socket (Family, SocketType.Dgram, ProtocolType.Udp);
                        sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false); // Mono partage sinon le port entre annonceurs

                        switch (Family)
                        {
                            case AddressFamily.InterNetwork:
                                sock.Bind(new IPEndPoint(IPAddress.Any, port));
                                break;

                            case AddressFamily.InterNetworkV6:
                                sock.Bind(new IPEndPoint(IPAddress.IPv6Any, port));
                                // Joining the multicast group lets the IPv6 socket receive
                                // datagrams that other announcers send to BroadcastIPv6; the value
                                // is read only here, so a later change needs a new Start.
                                if (BroadcastIPv6.IsIPv6Multicast) sock.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.AddMembership, new IPv6MulticastOption(BroadcastIPv6));
                                break;

                            default:
                                throw new NotSupportedException(LoadResources.LoadPack.Translate("Ne supporte que IPv4 et IPv6"));
                        }
                        Sockets.Add(new ClosableSocket(sock));

                    }
                    catch
                    {
                        if (sock != null)
                            sock.Close();
                        continue;
                    }
                    break;
                }
            }

            // Receives start before the empty check; with no sockets this loop does nothing, and
            // the exception below leaves _CurrentSockets unchanged.
            foreach (var Sock in Sockets)
            {
                var RArgs = new ReceiveArgs(Sock);
                Logs.Info("Démarrage d'annonciation sur {0}:{1}...", ((IPEndPoint)Sock.Sock.LocalEndPoint).Address.ToString(), ((IPEndPoint)Sock.Sock.LocalEndPoint).Port);
                RArgs.Sock.Sock.BeginReceiveFrom(RArgs.Buffer, 0, RArgs.Buffer.Length, SocketFlags.None, ref RArgs.RemoteEP, DataReceived, RArgs);
            }

            // Reached only when neither family could bind any port in the range.
            if (Sockets.Count == 0)
            {
                throw new UEG_Exception(0, LoadResources.LoadPack.StringFormat("Impossible de trouver un port de libre dans la plage {0}-{1} pour écouter les demandes d'annonces. Ce service ne se manifestera pas sur le réseau !", _AnnouncePortBase, _AnnouncePortBase + _AnnouncePortRange));
            }

            _CurrentSockets = Sockets.ToArray();
        }

        /// <summary>
        /// Receive callback that decodes one datagram and handles it as ASK or ANSWER, then re-arms
        /// the receive in finally, so one bad packet does not end listening.
        /// </summary>
        private void DataReceived(IAsyncResult ar)
        {
            ReceiveArgs RArgs = (ReceiveArgs)ar.AsyncState;

            try
            {

                // Stop sets this flag before closing, so returning here skips EndReceiveFrom on
                // the closed socket, and the finally block sees the flag and does not re-arm.
                if (RArgs.Sock.Closed)
                    return;

                int BUFFER_SIZE = RArgs.Sock.Sock.EndReceiveFrom(ar, ref RArgs.RemoteEP);

                try
                {
                    string Packet = Encoding.UTF8.GetString(RArgs.Buffer, 0, BUFFER_SIZE);

                    if (Packet.StartsWith("ASK "))
                    {
                        IPEndPoint Endpoint = (IPEndPoint)RArgs.RemoteEP;
                        Logs.Debug("Demande d'annonciation reçue de {0}:{1} !", Endpoint.Address.ToString(), Endpoint.Port);


                        // Example: "ASK tag:1003" gives Sp = ["tag", "1003"], so replies go to
                        // port 1003 at the sender's address; any fields after the port are
                        // ignored.
                        string[] Sp = Packet.Substring(4).Split(new char[] { ':' });

                        if (Sp.Length >= 2 && Sp[0] == _Announce)
                        {
                            int AnswerPort = Convert.ToInt32(Sp[1]);


                            bool bAnnounceSent = false;
                            // Each stored announce of the requester's family goes in its own
                            // datagram from a fresh socket, so the reply's source port is not this
                            // listening port.
                            foreach (byte[] AnnounceRaw in Endpoint.AddressFamily == AddressFamily.InterNetwork ? _IPv4_Announces : _IPv6_Announces)
                            {

                                Socket Soc = new Socket(Endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                                try
                                {
                                    Soc.SendTo(AnnounceRaw, new IPEndPoint(Endpoint.Address, AnswerPort));
                                }
                                finally
                                {
                                    Soc.Close();
                                }
                                bAnnounceSent = true;
                            }

                            if (bAnnounceSent)
                            {
                                Logs.Debug("Annonciation envoyée à {0}:{1}", Endpoint.Address.ToString(), Endpoint.Port);
                            }
                        }
                    }
                    else if (Packet.StartsWith("ANSWER "))
                    {
                        // Text after "ANSWER " is the announce XML that a peer's AddService
                        // prepared; nothing is raised when there are no subscribers or parsing
                        // yields null.
                        Announce A = SerializableXml<Announce>.LoadFromXML(Packet.Substring(7));

                        if (ServiceDiscovered != null && A != null)
                        {
                            // Sender IP comes from the datagram's source address; the hostname is
                            // used only when the endpoint is not an IPEndPoint.
                            if (RArgs.RemoteEP is IPEndPoint)
                                A.SetSenderIP(((IPEndPoint)RArgs.RemoteEP).Address);
                            else
                                A.SetSenderIP(A.Hostname);


                            Logs.Debug("Service trouvé sur [{0}]:{1}", A.SenderIP, A.Port);

                            ServiceDiscovered.Invoke(this, A);
                        }
                    }
                }
                catch
                {
                    // On continue l'annonciation malgré tout
                }
            }
            catch (Exception ex)
            {
                // Errors from EndReceiveFrom land here and are logged with the local endpoint,
                // formatted on a best-effort basis; "?" stays when that formatting fails.
                string EndPoint = "?";
                try
                {
                    IPEndPoint Endpoint = (IPEndPoint)RArgs.Sock.Sock.LocalEndPoint;
                    EndPoint = new NetworkLayer.Utilitaires.VNWURL()
                    {
                        Host = Endpoint.Address.ToString(),
                        Port = (ushort)Endpoint.Port
                    }.ToString(false);
                }
                catch { }
                Logs.Warning(ex, "Erreur sur l'annonceur {0}", EndPoint);
            }
            finally
            {
                try
                {
                    // Re-arms only while the socket is open; exceptions from a socket closed in
                    // the meantime are swallowed.
                    if (!RArgs.Sock.Closed)

                        RArgs.Sock.Sock.BeginReceiveFrom(RArgs.Buffer, 0, RArgs.Buffer.Length, SocketFlags.None, ref RArgs.RemoteEP, DataReceived, RArgs);
                }
                catch { }
            }

        }



        /// <summary>
        /// Sets each Closed flag before closing so callbacks completing during shutdown stop; the
        /// array is then replaced with an empty one.
        /// </summary>
        public void Stop()
        {
            try
            {
                foreach (var Sock in _CurrentSockets)
                {
                    Sock.Closed = true;
                    try
                    {
                        Sock.Sock.Close();
                    }
                    catch { }
                }
                _CurrentSockets = new ClosableSocket[0];
            }
            catch { }
        }

        /// <summary>
        /// Sends one datagram from a temporary socket; IPv4 needs the Broadcast option to reach the
        /// broadcast address, while IPv6 sends straight to the multicast address.
        /// </summary>
        private void _Broadcast(AddressFamily Family, int Port, byte[] Msg) {
            var Soc = new Socket(Family, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                switch (Family)
                {
                    case AddressFamily.InterNetwork:
                        Soc.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                        Soc.SendTo(Msg, new IPEndPoint(BroadcastIPv4, Port));
                        return;

                    case AddressFamily.InterNetworkV6:
                        Soc.SendTo(Msg, new IPEndPoint(BroadcastIPv6, Port));
                        return;

                    default:
                        throw new NotSupportedException(LoadResources.LoadPack.Translate("Ne supporte que les réseaux IPv4 et IPv6"));
                }
            }
            finally
            {
                Soc.Close();
            }
        }

        private IPAddress GetBroadcastAddr(AddressFamily Family) {
            switch (Family)
            {
                case AddressFamily.InterNetwork:
                    return IPAddress.Broadcast;

                case AddressFamily.InterNetworkV6:
                    return IPAddress.Parse("ff02::1");

                default:
                    throw new NotSupportedException(LoadResources.LoadPack.Translate("Ne supporte que les réseaux IPv4 et IPv6"));
            }
        }

        /// <summary>
        /// The ASK carries the listener's own port; for example, a listener bound to 1002 sends
        /// "ASK tag:1002" to ports 1000 to 1099, and answers reach its DataReceived as ANSWER
        /// packets.
        /// </summary>
        public void Call()
        {
            foreach (var Sock in _CurrentSockets)
            {
                if (!Sock.Closed)
                {
                    try
                    {
                        IPEndPoint EP = (IPEndPoint)Sock.Sock.LocalEndPoint;
                        var AskMsg = Encoding.ASCII.GetBytes("ASK " + _Announce + ":" + EP.Port.ToString());
                        for (int port = _AnnouncePortBase; port < _AnnouncePortBase + _AnnouncePortRange; port++)
                        {
                            _Broadcast(EP.AddressFamily, port, AskMsg);
                        }
                    }
                    catch (SocketException E)
                    {
                        // ConnectionAborted only stops sending for this socket; any other socket
                        // error propagates to the caller.
                        if (E.SocketErrorCode != SocketError.ConnectionAborted)
                            throw;
                    }
                }
            }
        }


        /// <summary>
        /// Sends every stored announce of each listener's family to all ports of the range without
        /// a request; peers handle them as ANSWER packets and raise ServiceDiscovered.
        /// </summary>
        public void BroadcastNow()
        {
            foreach (var Sock in _CurrentSockets)
            {
                if (!Sock.Closed)
                {
                    try
                    {
                        IPEndPoint EP = (IPEndPoint)Sock.Sock.LocalEndPoint;
                        foreach (var AnnounceRaw in EP.AddressFamily == AddressFamily.InterNetwork ? _IPv4_Announces : _IPv6_Announces)
                        {
                            for (int port = _AnnouncePortBase; port < _AnnouncePortBase + _AnnouncePortRange; port++)
                            {
                                _Broadcast(EP.AddressFamily, port, AnnounceRaw);
                            }
                        }
                    }
                    catch (SocketException E)
                    {
                        if (E.SocketErrorCode != SocketError.ConnectionAborted)
                            throw;
                    }
                }
            }
        }

    }
}
