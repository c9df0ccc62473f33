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

			args[3] = "pass=caisse";
			var rs = Program.Connexion(Program.Arguments(args));
			try
			{
				Assert.Same(rs, SGBDM.Replicateur);
				Assert.Equal("caisse", ((TemplateObjet.ParamsControl.ParamsValues)Parametre.CurrentUser.Params).Username);
				using (var ctx = new ContexteFrontEnd(null))
					Assert.Equal("backoffice", ctx.SqlQueryRows("SELECT current_database() AS base")[0]["base"]);
			}
			finally { rs.Close(); }
		}
	}
}
