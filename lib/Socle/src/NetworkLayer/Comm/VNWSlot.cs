/*
 * Server side of one accepted TCP connection: Receive reads packets with VNWPacket.ReadFrom using
 * this slot's capabilities, and the Send methods frame answers and notices through WriteTo.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace NetworkLayer.Comm
{
	/// <summary>Côté service : la connexion d'un client acceptée, qui lit ses requêtes et lui répond.</summary>
	public class VNWSlot
	{
		public readonly int Id;
		public readonly string RemoteHostIP;
		public readonly string RemoteDNSName;
		public readonly DateTime ConnectionDate = DateTime.Now;
		public readonly VNWCapabilities EndPointCaps = new VNWCapabilities();

		private readonly TcpClient _Tcp;
		private readonly NetworkStream _Stream;
		private readonly object _WriteLock = new object();

		public VNWSlot(int Id, TcpClient Client)
		{
			this.Id = Id;
			_Tcp = Client;
			_Stream = Client.GetStream();
			var ip = ((IPEndPoint)Client.Client.RemoteEndPoint).Address;
			RemoteHostIP = ip.ToString();
			// Reverse DNS lookup; a loopback address gives localhost and a lookup failure falls
			// back to the IP text.
			try { RemoteDNSName = IPAddress.IsLoopback(ip) ? "localhost" : Dns.GetHostEntry(ip).HostName; }
			catch { RemoteDNSName = RemoteHostIP; }
		}

		/// <summary>Prochaine requête du client ; null quand il a fermé le lien.</summary>
		public VNWPacket Receive()
		{
			// Read errors and a disposed stream both map to null, so callers treat a broken link
			// like a normal close.
			try { return VNWPacket.ReadFrom(_Stream, EndPointCaps); }
			catch (IOException) { return null; }
			catch (ObjectDisposedException) { return null; }
		}

		public void Send(VNWPacket Packet)
		{
			// The lock keeps frames sent from several threads from interleaving on the stream.
			lock (_WriteLock) Packet.WriteTo(_Stream, EndPointCaps);
		}

		public void SendAnswer(int Response, string Data, VNWCrypting Crypting)
		{
			var p = VNWPacket.BuildAnswer(Response, Data);
			// Strong also marks the packet Sensible.
			p.SetEncryption(Crypting);
			Send(p);
		}

		public void SendNotice(string Notice, string NoticeMsg)
		{
			Send(VNWPacket.BuildNotice(Notice, NoticeMsg));
		}

		public void Close()
		{
			try { _Tcp.Close(); } catch { }
		}
	}
}
