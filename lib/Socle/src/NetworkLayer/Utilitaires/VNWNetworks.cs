/*
 * Classifies a host name or address by where it lies: loopback only, this machine, or a loopback
 * or private or link-local network. The three tests go through Addresses, which takes a literal IP
 * as it is and otherwise resolves the name by DNS. Addresses turns a SocketException into an empty
 * list, so an unresolvable host answers false to IsLocalNetwork and IsLocalMachine, and to
 * IsLocalHost unless it is spelled "localhost". Resolve lets DNS errors through and prefers an
 * IPv4 address.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace NetworkLayer.Utilitaires
{
	/// <summary>Où se trouve un hôte : boucle locale, cette machine, réseau privé.</summary>
	public static class VNWNetworks
	{
		/// <summary>Première adresse de l'hôte (IPv4 de préférence).</summary>
		public static IPAddress Resolve(string Host)
		{
			IPAddress ip;
			if (IPAddress.TryParse(Host, out ip)) return ip;
			var all = Dns.GetHostAddresses(Host);
			// An IPv6 address is returned only when DNS gives no IPv4 one; First throws if DNS
			// gives nothing at all.
			return all.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? all.First();
		}

		private static IPAddress[] Addresses(string Host)
		{
			IPAddress ip;
			if (IPAddress.TryParse(Host, out ip)) return new[] { ip };
			try { return Dns.GetHostAddresses(Host); }
			catch (SocketException) { return new IPAddress[0]; }
		}

		public static bool IsLocalHost(string Host)
		{
			if (string.Equals(Host, "localhost", StringComparison.OrdinalIgnoreCase)) return true;
			var ips = Addresses(Host);
			// Every resolved address must be loopback, and an empty list counts as not local.
			return ips.Length > 0 && ips.All(IPAddress.IsLoopback);
		}

		public static bool IsLocalMachine(string Host)
		{
			if (IsLocalHost(Host) || string.Equals(Host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase)) return true;
			// Gathers the unicast addresses of every network interface, so a host that resolves to
			// any one of them counts as this machine.
			var local = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address).ToList();
			return Addresses(Host).Any(a => IPAddress.IsLoopback(a) || local.Contains(a));
		}

		/// <summary>Vrai pour une adresse de la boucle locale ou d'un réseau privé (10/8, 172.16/12, 192.168/16, 169.254/16, fc00::/7, fe80::/10).</summary>
		public static bool IsLocalNetwork(string Host)
		{
			return Addresses(Host).Any(a =>
			{
				if (IPAddress.IsLoopback(a)) return true;
				byte[] b = a.GetAddressBytes();
				// 172.16/12 is tested by masking the high nibble of the second byte: 172.31 gives
				// 31 & 0xF0 = 16 and passes, while 172.32 gives 32 and fails.
				if (a.AddressFamily == AddressFamily.InterNetwork)
					return b[0] == 10 || (b[0] == 172 && (b[1] & 0xF0) == 16) || (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254);
				// fc00::/7 is matched by clearing the lowest bit of the first byte, so both 0xFC
				// and 0xFD pass.
				return a.IsIPv6LinkLocal || a.IsIPv6SiteLocal || (b[0] & 0xFE) == 0xFC;
			});
		}
	}
}
