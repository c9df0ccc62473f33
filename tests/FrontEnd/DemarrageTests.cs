using System;
using System.IO;
using FrontEnd;
using LienSGBDM;
using logger;
using Tests.RepClientTests;
using Xunit;

namespace Tests.FrontEndTests
{
	/// <summary>Alone: the start sets the program's session (LienSGBDM.SGBDM) that the screens' tests set too.</summary>
	[CollectionDefinition("Demarrage", DisableParallelization = true)]
	public class DemarrageSeul { }

	/// <summary>P1: the start's login path against the stand-in service.</summary>
	[Collection("Demarrage")]
	public class DemarrageTests : IClassFixture<ServicesFixture>
	{
		private readonly ServicesFixture _F;
		public DemarrageTests(ServicesFixture F) { _F = F; }

		[Fact]
		public void P1_ConnexionAuServicePuisALaBase()
		{
			var args = new[] { "host=127.0.0.1", "port=" + _F.Courant.Reglages.Port, "user=caisse", "pass=faux" };
			var refus = Assert.Throws<UEG_Exception>(() => Program.Connexion(Program.Arguments(args)));
			Assert.Equal((int)CodeExceptionUEG.BadServicePassword, refus.Code);
			refus = Assert.Throws<UEG_Exception>(() => Program.Connexion(Program.Arguments(new[] { args[0], args[1], "user=" })));
			Assert.Equal((int)CodeExceptionUEG.BadServicePassword, refus.Code);

			args[3] = "pass=caisse";
			var rs = Program.Connexion(Program.Arguments(args));
			try
			{
				Assert.Same(rs, SGBDM.Replicateur);
				Assert.Equal("caisse", Parametre.CurrentUser.Params.Username);
				using (var ctx = new ContexteFrontEnd(null))
					Assert.Equal("backoffice", ctx.SqlQueryRows("SELECT current_database() AS base")[0]["base"]);
			}
			finally { rs.Close(); }
		}

		/// <summary>
		/// U4 from the program: a newer service with no patch waiting lets the program go on (the window says so); with patch
		/// folders in the settings' maj/ (not the program's folder, whose DLLs update.exe purges), update.exe beside the program
		/// is handed them in name order, in FrontEnd mode, with the login.
		/// </summary>
		[Fact]
		public void U4_MiseAJourAuDemarrage()
		{
			Program.Connexion(Program.Arguments(new[] { "host=127.0.0.1", "port=" + _F.Recent.Reglages.Port, "user=caisse", "pass=caisse" })).Close();
			Assert.True(Program.ServicePlusRecent);

			string dossier = Path.Combine(Path.GetTempPath(), "frontend-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			string maj = Path.Combine(Path.GetTempPath(), "reglages-" + Guid.NewGuid().ToString("N"), "maj");
			Directory.CreateDirectory(Path.Combine(dossier, "maj", "20261217"));
			Assert.Null(Program.LanceurMiseAJour(dossier, maj, "hote", 3600, "caisse", "secret"));
			foreach (string p in new[] { "20261218b", "20261218a" }) Directory.CreateDirectory(Path.Combine(maj, p));
			string[] a = Program.LanceurMiseAJour(dossier, maj, "hote", 3600, "caisse", "secret").Arguments.Split('"');
			Assert.Equal(dossier + "update.exe", a[1]);
			var u = RepClient.Utilitaires.UpdateParams.ReadFromArgsFile(a[3]);
			Assert.Equal(RepClient.Utilitaires.UpdateParams.ExecutingMethod.FrontEnd, u.ExeMode);
			Assert.Equal(new[] { maj + "/20261218a", maj + "/20261218b" }, u.Patches);
			Assert.Equal("hote:3600 caisse/secret " + dossier, u.Host + ":" + u.Port + " " + u.User + "/" + u.Password + " " + u.WorkingDir);
		}
	}
}
