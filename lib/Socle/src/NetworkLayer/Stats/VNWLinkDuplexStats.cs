/*
 * Counts packets sent and received on a link with Interlocked, so the listen thread and sending
 * threads can update and read the counters at once.
 */
using System.Threading;

namespace NetworkLayer.Stats
{
	/// <summary>Compteurs de paquets envoyés et reçus sur un lien.</summary>
	public class VNWLinkDuplexStats
	{
		private long _Sent, _Received;
		public long PacketsSent { get { return Interlocked.Read(ref _Sent); } }
		public long PacketsReceived { get { return Interlocked.Read(ref _Received); } }
		internal void CountSent() { Interlocked.Increment(ref _Sent); }
		internal void CountReceived() { Interlocked.Increment(ref _Received); }
	}
}
