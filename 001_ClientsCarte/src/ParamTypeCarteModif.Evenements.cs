/*
 * Event handlers for the card-type edit form. Checkbox handlers toggle dependent controls, and
 * validated gift lists are reloaded from the business object. Changing the loyalty plugin stores
 * it in the card options and reshapes the form: MyQLOOP hides and locks options, while any other
 * plugin restores them.
 */
#pragma warning disable 109
using System;
using System.Windows.Forms;
using VegaControl;
using TemplateRecord;
using ralrifen_Clients;
namespace Clients.Carte
{
	public partial class ParamTypeCarteModif : TemplateRecord.RecordMetier
	{
		#region  Code généré par le Concepteur Windows Form 

		//Form remplace la méthode Dispose pour nettoyer la liste des composants.
		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			// Releases the designer's component container only on an explicit dispose, not during
			// finalization.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void vCheckdebitapresp_CheckedChanged(object sender, EventArgs e)
		{
			if (vCheckdebitapresp.Checked != vCheckdebitapresp.Checked){vCheckdebitapresp.Checked =vCheckdebitapresp.Checked;}
		}

		private void vCheckdebitapresf_CheckedChanged(object sender, EventArgs e)
		{
			if (vCheckdebitapresf.Checked != vCheckdebitapresf.Checked){vCheckdebitapresf.Checked =vCheckdebitapresf.Checked;}
		}

		private void TWListeFideliteCadeaux_EventApresValidation(object sender, EventArgs e)
		{
			// After validation, the list is reloaded from the business object's selectors.
			TWListeFideliteCadeaux.Liste = _MetierTypeCarteClient.GetSelecteurs();
		}

		private void TWListePointCadeaux_EventApresValidation(object sender, EventArgs e)
		{
			TWListePointCadeaux.Liste = _MetierTypeCarteClient.GetSelecteurs();
		}

		private void vCheckSansRemise_CheckedChanged(object sender, EventArgs e)
		{
			// The dependent checkbox is usable only while no-discount is ticked.
			vChecksansRB.Enabled = vCheckSansRemise.Checked;
		}

		private void avPlugin_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Returns early if no business object is loaded yet, since the plugin value is written
			// into its card options.
			if (_MetierTypeCarteClient == null)
				return;
			_MetierTypeCarteClient.GetOptionCarte().PluginFID = (PluginFID)avPlugin.SelectedItem;
			// Pas de solution Client prévue pour le cas MyQLOOP
			if ((PluginFID)avPlugin.SelectedItem == PluginFID.MyQLOOP)
			{
				// MyQLOOP forces the QCODE card type, locks it, and clears and hides the
				// point-reset and point-sale options.
				avTypeCarte.SelectedItem = TypeCarte.QCODE;
				avPlugin.SelectedItem = PluginFID.MyQLOOP;
				avTypeCarte.Enabled = false;
				vCheckResetPointPoint.Visible = false;
				vCheckResetPointPoint.Checked = false;
				vCheckResetPoint.Visible = false;
				vCheckResetPoint.Checked = false;
				vPanelPointVente.Visible = false;
				vCheckVenteEnPoint.Checked = false;
				vPointCalcul.TabPages.Remove(vTabGP);
				// Restricts the available triggers to these four values.
				avPointDeclancheur.Filter(new object[] { Declancheur.CodeAffranchissement, Declancheur.RetourVente, Declancheur.SurMontant, Declancheur.Facture });
			}
			else // Tous les autres cas sauf MyQLOOP
			{
				avTypeCarte.Enabled = true;
				vCheckResetPointPoint.Visible = true;
				vCheckResetPoint.Visible = true;
				vPanelPointVente.Visible = true;
				// Reinserts the tab at index 1 only if it is missing, so switching between other
				// plugins never adds it twice.
				if (!vPointCalcul.TabPages.Contains(vTabGP))		{vPointCalcul.TabPages.Insert(1, vTabGP);}
				// pour tous les plugins avec solution client
				avPointDeclancheur.Filter(Enum.GetValues(typeof(Declancheur)));
			}
		}
		#endregion
	}
}
