using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using TemplateObjet;

namespace IOLicence
{
	public static class IOLicenceKeeper
	{
		/// <summary>Identifiant de ce poste : «HST:» et le MD5 du nom de la machine et de ses adresses matérielles.</summary>
		public static string GetComputerID()
		{
			var macs = NetworkInterface.GetAllNetworkInterfaces()
				.Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
				.Select(n => n.GetPhysicalAddress().ToString()).Where(m => m != "").OrderBy(m => m);
			return "HST:" + Md5Hash.HexaHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + string.Join(",", macs)));
		}
	}
}
