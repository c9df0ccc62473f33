using System;
using System.IO;
using System.Net;
using System.Text;
using evroBex;
using Newtonsoft.Json;
using RepGestionBase;

namespace Replicateur
{
	/// <summary>
	/// POST /api/WebConnect/Vente : une vente du web (JSON de MetierDebit.WebConnectVenteUpdateable) passée à
	/// CreateMetierDebit avec la configuration WebConnect des réglages, enregistrée ; la réponse est la
	/// requête avec les clés de la vente (NoTicket, CodeTicket, CodeDebit). Une vente refusée rend 400 et son message.
	/// </summary>
	internal static class WebConnectVente
	{
		public static void Creer(Service Service, HttpListenerRequest Rq, HttpListenerResponse Rp)
		{
			string json;
			using (var rd = new StreamReader(Rq.InputStream, Encoding.UTF8)) json = rd.ReadToEnd();
			MetierDebit.WebConnectVente vente = null;
			MetierDebit dv;
			try
			{
				vente = JsonConvert.DeserializeObject<MetierDebit.WebConnectVente>(json);
				using (var ctx = new ContexteMetier(Service.ChaineConnexion()) { Logs = Service.Logs })
					dv = vente.CreateMetierDebit(ctx, Service.Reglages.WebConnect, true);
			}
			catch (Exception e) when (!(e is System.Net.Sockets.SocketException))
			{
				Service.Logs.Warning("Vente web {0} refusée : {1}", vente?.RefExt, e.Message);
				ApiHttp.Texte(Rp, 400, JsonConvert.SerializeObject(new { e.Message }));
				return;
			}
			vente.NoTicket = dv.GetLigVteNoLigVte().Value;
			vente.CodeDebit = dv.GetLigVteNDebit()?.ToString();
			vente.CodeTicket = Signature.FormatNF525DocumentTicket(vente.NoTicket);
			Service.Logs.Info("Vente web {0} : ticket {1}", vente.RefExt, vente.NoTicket);
			ApiHttp.Texte(Rp, 200, JsonConvert.SerializeObject(vente));
		}
	}
}
