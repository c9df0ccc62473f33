/*
 * Copies the card-type edit form's controls back into the option object returned by
 * _MetierTypeCarteClient before the record is saved. PrepareData first runs the base preparation,
 * then fills the fields that every card type shares, then the fields of whichever subtype the
 * option object turns out to be (TRemise, TFidelite or TPoint). Last, it hands the label, default
 * report and store list to the same business object. The list-based settings are cleared and
 * rebuilt from the grids on every call, so the grid rows are the only source of those values.
 */
using Listes;
using System;
using TemplateRecord;
using VegaControl;
using LienSGBDM.UIs;
using System.Windows.Forms;
using Filters;
using ralrifen_Clients;
using System.Collections.Generic;
using System.Drawing;
using AvControl;

namespace Clients.Carte
{
    public partial class ParamTypeCarteModif : RecordMetier
    {
        protected override void PrepareData()
        {
            base.PrepareData();
            // The runtime type of this object, not the avTypeCarte selection, decides which of the
            // type-specific blocks below runs.
            TOptionCarte MOption = _MetierTypeCarteClient.GetOptionCarte();
            MOption.PluginFID = (PluginFID)avPlugin.SelectedItem; ;
            MOption.ActionCarte = (TypeCarte)avTypeCarte.SelectedItem;

            // The checkbox asks for a custom encoding, so its inverse is stored: checked gives
            // EncodageDefaut false and the format typed in vEncodage is used; unchecked gives
            // true.
            MOption.EncodageDefaut = !vCheckCodage.Checked;
            MOption.FormatCode = vEncodage.Text;
            MOption.AutoEditeEtiq = vCheckAutoEdite.Checked;

            MOption.Validite = (Validite)avValidite.SelectedItem;
            MOption.NbJour = vNumericNbj.ValueInt;
            MOption.ScriptDate = vScriptDate.Text;

            MOption.MessageFin = vMessageFin.Text;
            MOption.Filtre = vCheckFiltre.Checked;
            MOption.DonneeFiltre = extractComponent1.XMLFilter;
            MOption.SansSolde = vCheckSansSolde.Checked;
            MOption.SansRemise = vCheckSansRemise.Checked;
            MOption.SansRB = vChecksansRB.Checked;
            MOption.GenerationBon = vCheckCadeuxSup.Checked;
            MOption.ArtErr = vCheckArtErr.Checked;
            MOption.AutoModifValidite = vCheckAutoChange.Checked;

            // PluginFID is assigned at the top as well; this branch decides the final value, so
            // only the card types that take a plugin (points cards, and QCODE, which MyQLOOP forces)
            // keep the chosen plugin and every other type is saved with PluginFID.Generic.
            if(MOption.ActionCarte == TypeCarte.Point || MOption.ActionCarte == TypeCarte.QCODE) 
            {
                MOption.PluginFID = (PluginFID)avPlugin.SelectedItem; ;
            } else {
                MOption.PluginFID = PluginFID.Generic;                
            }

            // The value is read while holding the control's monitor, so other code that locks
            // controlArrondi1 cannot be partway through changing it at that moment.
            lock (controlArrondi1)
            {
                MOption.Arrondi = controlArrondi1.Arrondi;
            }

            // At most one of the three branches runs; an option of any other type keeps only the
            // common fields set above.
            if (MOption is TRemise)
            {
                (MOption as TRemise).PourcentageDefaut = vNumericRemise.Value;
                (MOption as TRemise).ForcerPourcentageDefaut = vCheckForcedef.Checked;
            }
            else if (MOption is TFidelite)
            {
                TFidelite MFid = MOption as TFidelite;
                MFid.Declancheur = (Declancheur)avFideliteDeclancheur.SelectedItem;
                MFid.Repeat = vFideliteRepate.Checked;
                MFid.NbPalier = vFidelitePaliers.ValueInt;
                MFid.CompteurStrict = vCheckCompteur.Checked;
                MFid.Reset = vCheckResetFidelite.Checked;
                MFid.NoDebitEncours = vCheckdebitapresf.Checked;

                // Each list is emptied before refilling, so rows removed from a grid also vanish
                // from the saved option. Values come from column 1 of each row; Convert.ToDecimal
                // turns a null cell into 0 and throws on text it cannot parse, which stops the
                // preparation partway through.
                MFid.Paliers.Clear();
                for (int i = 0; i < ListeFideliteSeuil.Items.Count; i++)
                {
                    MFid.Paliers.Add(Convert.ToDecimal(ListeFideliteSeuil.Items[i].data[1].donnee));
                }

                MFid.Cadeau = vFideliteCadeaux.Checked;
                MFid.Avantage = (Avantage)avFideliteAvantage.SelectedItem;

                MFid.PointCadeaux.Clear();
                for (int i = 0; i < ListeFideliteCadeaux.Items.Count; i++)
                {
                    MFid.PointCadeaux.Add(Convert.ToDecimal(ListeFideliteCadeaux.Items[i].data[1].donnee));
                }

                MFid.ListPourcentage.Clear();
                for (int i = 0; i < ListFidelitePourcentage.Items.Count; i++)
                {
                    MFid.ListPourcentage.Add(Convert.ToDecimal(ListFidelitePourcentage.Items[i].data[1].donnee));
                }

                MFid.ListMontant.Clear();
                for (int i = 0; i < ListFideliteMontant.Items.Count; i++)
                {
                    MFid.ListMontant.Add(Convert.ToDecimal(ListFideliteMontant.Items[i].data[1].donnee));
                }

                MFid.MessageTicket = vMessageTicket.Text;

                // Cheque follows the checkbox on the panel for the chosen advantage. For example,
                // Avantage.Montant reads vEnChequeMontant and ignores vEnChequeP100, while any
                // advantage not listed here stores false.
                switch (MFid.Avantage)
                {
                    case Avantage.Pourcentage:
                    case Avantage.PourcentageLigne:
                        MFid.Cheque = vEnChequeP100.Checked;
                        break;
                    case Avantage.Montant:
                        MFid.Cheque = vEnChequeMontant.Checked;
                        break;
                    default:
                        MFid.Cheque = false;
                        break;
                }
            }
            else if (MOption is TPoint)
            {
                TPoint MPts = MOption as TPoint;
                MPts.Declancheur = (Declancheur)avPointDeclancheur.SelectedItem;
                MPts.Repeat = vPointRepate.Checked;
                MPts.NbPalier = vPointPaliers.ValueInt;
                MPts.PointDefaut = vNCreationCarte.ValueInt;
                MPts.Reset = vCheckResetPoint.Checked;
                MPts.ResetPoint = vCheckResetPointPoint.Checked;
                MPts.NoDebitEncours = vCheckdebitapresp.Checked;
                MPts.PointFlottant = vCheckPointFlottant.Checked;
                MPts.NMoisPointFlottant = vNumericMois.ValueInt;
                MPts.VenteEnPoint = vCheckVenteEnPoint.Checked;
                MPts.AffectationAuto = vCheckMAven.Checked;
                MPts.APoint = vAPoint.Value;
                MPts.PointMin = vPointMin.ValueInt;
                MPts.CptMin = vCptMin.ValueInt;
                MPts.VenteUniquePoint = vVenteUniqueEnPoint.Checked;
                // Each threshold row becomes a two-element list built from columns 1 and 2, in the
                // order threshold then points. For example, a row showing 100 and 5 is stored as
                // {100, 5}.
                MPts.Paliers.Clear();
                for (int i = 0; i < ListePointSeuil.Items.Count; i++)
                {
                    List<decimal> mList = new List<decimal>();
                    mList.Add(Convert.ToDecimal(ListePointSeuil.Items[i].data[1].donnee));  //Seuil
                    mList.Add(Convert.ToDecimal(ListePointSeuil.Items[i].data[2].donnee)); //Point
                    MPts.Paliers.Add(mList);
                }
                MPts.Cadeau = vPointCadeaux.Checked;
                MPts.Montant = vPointMontant.Checked;
                MPts.Pourcentage = vPointPourcentage.Checked;
                // A single flag covers both cheque checkboxes, so ticking either the gift one or
                // the percentage one sets Cheque to true.
                MPts.Cheque = vEnChequeCadeaux.Checked || vEnChequeCadeauxP.Checked;

                // Unlike the threshold grid, these two grids are read from columns 0 and 1. Each
                // row is stored as a pair: points then amount here, and points then percentage in
                // the next list.
                MPts.ListMontant.Clear();
                for (int i = 0; i < ListPointMontant.Items.Count; i++)
                {
                    List<decimal> mList = new List<decimal>();
                    mList.Add(Convert.ToDecimal(ListPointMontant.Items[i].data[0].donnee));  //Point
                    mList.Add(Convert.ToDecimal(ListPointMontant.Items[i].data[1].donnee)); //Montant
                    MPts.ListMontant.Add(mList);
                }

                MPts.ListPourcentage.Clear();
                for (int i = 0; i < ListPointPourcentage.Items.Count; i++)
                {
                    List<decimal> mList = new List<decimal>();
                    mList.Add(Convert.ToDecimal(ListPointPourcentage.Items[i].data[0].donnee));  //Point
                    mList.Add(Convert.ToDecimal(ListPointPourcentage.Items[i].data[1].donnee)); //Pourcentage
                    MPts.ListPourcentage.Add(mList);
                }
            }
            // These three settings go to the business object itself rather than to the option, and
            // they are applied whatever the card type.
            _MetierTypeCarteClient.SetTypeCarteLibelle(vLibelle.Text);
            _MetierTypeCarteClient.SetTypeCarteFormatDefUID(customReportDefParam1.SelectedUID);
            _MetierTypeCarteClient.SetMagasin(avMultiMagasin.GetListMags());
        }
    }
}
