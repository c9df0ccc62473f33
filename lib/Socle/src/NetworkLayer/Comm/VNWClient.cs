/*
 * Client side of a TCP link: Open connects and starts a background listen thread, SendMsg writes
 * packets, and WaitNewMsg takes the answers that thread queues. Notices go to handlers registered
 * for their head, then to BroadCastNoticeReceived unless a handler returns true. Closed is raised
 * once per link, by Close or by the listen thread when reading ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using NetworkLayer.Stats;
using NetworkLayer.Utilitaires;

namespace NetworkLayer.Comm
{
	/// <summary>
	/// Lien TCP vers un service. Un fil d'écoute lit les paquets : les avis vont aux intercepteurs (puis à
	/// BroadCastNoticeReceived si aucun ne les arrête), les réponses attendent WaitNewMsg.
	/// </summary>
	public class VNWClient
	{
		public const int DefaultPort = 3000;

		private TcpClient _Tcp;
		private NetworkStream _Stream;
		private BlockingCollection<VNWPacket> _Answers = new BlockingCollection<VNWPacket>();
		private readonly Dictionary<string, List<NetworkNoticeHandler>> _Interceptors = new Dictionary<string, List<NetworkNoticeHandler>>();
		private readonly object _WriteLock = new object();
		private DateTime _LastReceived = DateTime.UtcNow;
		/// <summary>
		/// Starts at 1 so a client never opened reads as not connected; Open replaces it with a
		/// fresh box at 0 for each link.
		/// </summary>
		private StrongBox<int> _ClosedRaised = new StrongBox<int>(1);   // propre à chaque lien : 1 une fois Closed levé

		public VNWCapabilities EndPointCaps { get; private set; } = new VNWCapabilities();
		public VNWLinkDuplexStats Stats { get; set; } = new VNWLinkDuplexStats();
		public Thread ListenThread { get; private set; }
		public IPEndPoint RemoteEndPoint { get; private set; }

		public event EventHandler Closed;
		public event NetworkNoticeHandler BroadCastNoticeReceived;

		public bool IsConnected
		{
			get { var t = _Tcp; return t != null && t.Connected && _ClosedRaised.Value == 0; }
		}

		/// <summary>Temps écoulé depuis le dernier paquet reçu.</summary>
		public TimeSpan StalledTime
		{
			get { return IsConnected ? DateTime.UtcNow - _LastReceived : TimeSpan.Zero; }
		}

		public void InterceptNotice(string NoticeHead, NetworkNoticeHandler Callback)
		{
			lock (_Interceptors)
			{
				List<NetworkNoticeHandler> l;
				// Heads are stored upper-cased, so registration, removal and dispatch match
				// regardless of case.
				if (!_Interceptors.TryGetValue(NoticeHead.ToUpperInvariant(), out l)) _Interceptors[NoticeHead.ToUpperInvariant()] = l = new List<NetworkNoticeHandler>();
				l.Add(Callback);
			}
		}

		public void StopInterceptNotice(string NoticeHead, NetworkNoticeHandler Callback)
		{
			lock (_Interceptors)
			{
				List<NetworkNoticeHandler> l;
				if (_Interceptors.TryGetValue(NoticeHead.ToUpperInvariant(), out l)) l.Remove(Callback);
			}
		}

		public void Open(string Host, int Port)
		{
			// Closing first raises Closed for any previous link before the fields are replaced.
			Close();
			var tcp = new TcpClient(VNWNetworks.Resolve(Host).AddressFamily);
			tcp.NoDelay = true;
			tcp.Connect(VNWNetworks.Resolve(Host), Port);
			_Tcp = tcp;
			_Stream = tcp.GetStream();
			RemoteEndPoint = (IPEndPoint)tcp.Client.RemoteEndPoint;
			EndPointCaps = new VNWCapabilities();
			_Answers = new BlockingCollection<VNWPacket>();
			_LastReceived = DateTime.UtcNow;
			// The thread gets these locals, not the fields, so it only ever touches the queue and
			// flag of the link it was started for.
			var stream = _Stream; var answers = _Answers; var closed = _ClosedRaised = new StrongBox<int>(0);
			ListenThread = new Thread(() => Listen(stream, answers, closed)) { IsBackground = true, Name = "VNWClient " + Host + ":" + Port };
			ListenThread.Start();
		}

		/// <summary>Se connecte au premier joignable des hôtes «hôte[:port]» séparés par des virgules, points-virgules ou espaces.</summary>
		public VNWURL OpenMultiHosts(string Hosts)
		{
			Exception last = new ArgumentException("Aucun hôte fourni !");
			foreach (string h in Hosts.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				try
				{
					VNWURL url = VNWURL.FromString(h);
					// A port of 0 or less in the host text falls back to DefaultPort.
					Open(url.Host, url.Port > 0 ? url.Port : DefaultPort);
					return url;
				}
				catch (Exception e) { last = e; }
			}
			// Reached after every host failed: rethrows the last error, or the ArgumentException
			// when the text held no host.
			throw last;
		}

		public void SendMsg(VNWPacket Packet)
		{
			var stream = _Stream;
			if (stream == null || !IsConnected) throw new IOException("Lien fermé");
			lock (_WriteLock) Packet.WriteTo(stream, EndPointCaps);
			Stats.CountSent();
		}

		/// <summary>Prochaine réponse reçue ; TimeoutException passé le délai, IOException si le lien est fermé.</summary>
		public VNWPacket WaitNewMsg(int TimeoutMs)
		{
			VNWPacket p;
			var answers = _Answers;
			try
			{
				if (answers.TryTake(out p, TimeoutMs)) return p;
			}
			catch (InvalidOperationException) { }
			// A completed queue means the listen thread or Close ended the link, which is reported
			// as IOException rather than a timeout.
			if (answers.IsCompleted) throw new IOException("Lien fermé");
			throw new TimeoutException();
		}

		private void Listen(NetworkStream stream, BlockingCollection<VNWPacket> answers, StrongBox<int> closed)
		{
			try
			{
				VNWPacket p;
				while ((p = VNWPacket.ReadFrom(stream, EndPointCaps)) != null)
				{
					_LastReceived = DateTime.UtcNow;
					Stats.CountReceived();
					// Substring(1) drops the notice prefix; handlers run on this thread, so no
					// further packet is read until they return.
					if (p.IsNotice) DispatchNotice(p.Query.Substring(1), p.Data);
					else answers.Add(p);
				}
			}
			catch (Exception e)
			{
				// Logs only while Closed has not yet been raised for this link.
				if (closed.Value == 0) logger.ULog.AppLog.Warning(e, "Lien {0} coupé", RemoteEndPoint);
			}
			answers.CompleteAdding();
			RaiseClosed(closed);
		}

		private void DispatchNotice(string Head, string Msg)
		{
			NetworkNoticeHandler[] handlers;
			lock (_Interceptors)
			{
				List<NetworkNoticeHandler> l;
				// Handlers are copied under the lock and called outside it, so a handler may
				// register or remove interceptors.
				handlers = _Interceptors.TryGetValue(Head.ToUpperInvariant(), out l) ? l.ToArray() : new NetworkNoticeHandler[0];
			}
			try
			{
				foreach (var h in handlers)
					if (h(this, Head, Msg)) return;
				if (BroadCastNoticeReceived != null) BroadCastNoticeReceived(this, Head, Msg);
			}
			catch (Exception e)
			{
				// An exception from any handler is logged and skips the remaining handlers and the
				// broadcast.
				logger.ULog.AppLog.Warning(e, "Erreur au traitement de l'avis {0}", Head);
			}
		}

		private void RaiseClosed(StrongBox<int> closed)
		{
			// Exchange to 1 lets only the first caller for a given link raise Closed.
			if (Interlocked.Exchange(ref closed.Value, 1) == 0 && Closed != null) Closed(this, EventArgs.Empty);
		}

		public void Close()
		{
			var tcp = _Tcp;
			if (tcp != null)
			{
				try { tcp.Close(); } catch { }
				_Answers.CompleteAdding();
				RaiseClosed(_ClosedRaised);
			}
		}
	}
}
