/*
 * Drives a card-type editing form by keeping its tabs and fields in step with the selected
 * options. Every change handler ends in _ControlAffichage, which reads the validity rule, card
 * kind, trigger and reward settings and then enables, hides or adds and removes tab pages to
 * match. Tab pages are only detached from their TabControl, never discarded, so later refreshes
 * can re-attach the same instances. Reward-list buttons add or remove tier rows in the point
 * lists. Browse events pass the shared _MetierTypeCarteClient object and the current selector to
 * the grids that edit it. A few CheckedChanged handlers keep pairs of checkboxes consistent.
 */
using System;
using System.Windows.Forms;

using AvForm;
using AvForm.VirtualForms;
using AvBrowse = Listes.AvBrowse;
using TemplateRecord;
using LoadResources;
using RepCommon;
using Listes;
using ralrifen_Clients;

namespace Clients.Carte
  {
  public partial class ParamTypeCarteModif : RecordMetier
    {
    /// <summary>
    /// Recomputes the whole layout from the current control values, so it can run after any change
    /// in any order. Each SelectedItem is unboxed to an enum, so every combo must have a selection
    /// when this runs, or the cast throws. Every tab add or remove is guarded by IndexOf, so
    /// repeated calls never attach a page twice or remove one that is absent. Re-added pages go to
    /// the end of their tab strip.
    /// </summary>
    void _ControlAffichage()
      {
      if (vCheckCodage.Checked)
        {
        vEncodage.Enabled = true;
        }
      else
        {
        vEncodage.Enabled = false;
        }
      // Fixe shows the fixed-date fields, and DepuisCreation shows the day count. Illimite also
      // shows the day count, and it forces vCheckAutoChange on and locks it. Any other value hides
      // all of these and forces vCheckAutoChange off and locked.
      switch ((Validite)avValidite.SelectedItem)
        {
        case Validite.Fixe:
          vFix.Visible = true;
          vNbj.Visible = false;
          vNumericNbj.Visible = false;
          vScriptDate.Visible = true;
          vCheckAutoChange.Enabled = true;
          break;
        case Validite.DepuisCreation:
          vCheckAutoChange.Enabled = true;
          vFix.Visible = false;
          vNbj.Visible = true;
          vNumericNbj.Visible = true;
          vScriptDate.Visible = false;
          break;
        case Validite.Illimite:
          vCheckAutoChange.Checked = true;
          vCheckAutoChange.Enabled = false;
          vFix.Visible = false;
          vNbj.Visible = true;
          vNumericNbj.Visible = true;
          vScriptDate.Visible = false;
          break;
        default:
          vCheckAutoChange.Checked = false;
          vCheckAutoChange.Enabled = false;
          vFix.Visible = false;
          vNbj.Visible = false;
          vNumericNbj.Visible = false;
          vScriptDate.Visible = false;
          break;
        }

      // The filter button and vCheckArtErr are usable only while vCheckFiltre is checked.
      if (vCheckFiltre.Checked)
        {
        filtreBouton1.Enabled = true;
        vCheckArtErr.Enabled = true;
        }
      else
        {
        filtreBouton1.Enabled = false;
        vCheckArtErr.Enabled = false;
        }

      switch ((TypeCarte)avTypeCarte.SelectedItem)
        {
        case TypeCarte.Fidelite:
          vCheckSansRemise.Enabled = true;
          // vChecksansRB follows vCheckSansRemise only when this method runs, so toggling
          // vCheckSansRemise needs a refresh to update it.
          vChecksansRB.Enabled = vCheckSansRemise.Checked;

          vCheckdebitapresf.Enabled = true;

          // A loyalty card keeps only the vFidelite page among the three kind-specific pages.
          if (vTabTypeCarte.TabPages.IndexOf(vRemise) >= 0) vTabTypeCarte.TabPages.Remove(vRemise);
          if (vTabTypeCarte.TabPages.IndexOf(vPoint) >= 0) vTabTypeCarte.TabPages.Remove(vPoint);
          if (vTabTypeCarte.TabPages.IndexOf(vFidelite) < 0) vTabTypeCarte.TabPages.Add(vFidelite);
          // The trigger sets the header and number format of the threshold column. Article and HT
          // count items as integers, Passage counts visits as integers, and Reel and HTRemise use
          // a decimal amount. Invalidate repaints the list with the new header and format. With no
          // recognised trigger, the tier and reward controls are disabled and the header is
          // cleared.
          switch ((Declancheur)avFideliteDeclancheur.SelectedItem)
            {
            case Declancheur.Article:
            case Declancheur.HT:
              // Article and HT share this branch, but only HT turns off and locks
              // vCheckdebitapresf. Article leaves it as enabled at the start of this case.
              if ((Declancheur)avFideliteDeclancheur.SelectedItem == Declancheur.HT)
                {
                vCheckdebitapresf.Enabled = false;
                vCheckdebitapresf.Checked = false;
                }
              bFideliteSeuil.Text = LoadPack.Translate("Nombre d'articles");
              bFideliteSeuil.FormatChamp = ColumnCasing.Entier;
              ListeFideliteSeuil.Invalidate();
              vFideliteRepate.Enabled = true;
              vFidelitePaliers.Enabled = true;
              ListeFideliteSeuil.Enabled = true;
              vFideliteAvantage.Enabled = true;
              break;
            case Declancheur.Passage:
              bFideliteSeuil.Text = LoadPack.Translate("Nombre de passages");
              bFideliteSeuil.FormatChamp = ColumnCasing.Entier;
              ListeFideliteSeuil.Invalidate();
              vFideliteRepate.Enabled = true;
              vFidelitePaliers.Enabled = true;
              ListeFideliteSeuil.Enabled = true;
              vFideliteAvantage.Enabled = true;
              break;
            case Declancheur.Reel:
            case Declancheur.HTRemise:
              if ((Declancheur)avFideliteDeclancheur.SelectedItem == Declancheur.HTRemise)
                {
                vCheckdebitapresf.Enabled = false;
                vCheckdebitapresf.Checked = false;
                }
              bFideliteSeuil.Text = LoadPack.Translate("Montant");
              bFideliteSeuil.FormatChamp = ColumnCasing.Decimal;
              ListeFideliteSeuil.Invalidate();
              vFideliteRepate.Enabled = true;
              vFidelitePaliers.Enabled = true;
              ListeFideliteSeuil.Enabled = true;
              vFideliteAvantage.Enabled = true;
              break;
            default:
              vFideliteRepate.Enabled = false;
              vFidelitePaliers.Enabled = false;
              ListeFideliteSeuil.Enabled = false;
              vFideliteAvantage.Enabled = false;
              bFideliteSeuil.Text = "";
              break;
            }
          // The counter option is only offered for Passage and Article triggers. Any other trigger
          // unchecks it, which keeps it consistent with vFideliteRepate.
          switch ((Declancheur)avFideliteDeclancheur.SelectedItem)
            {
            case Declancheur.Passage:
            case Declancheur.Article:
              vCheckCompteur.Enabled = true;
              break;
            default:
              vCheckCompteur.Enabled = false;
              vCheckCompteur.Checked = false;
              break;
            }
          if (vFideliteCadeaux.Checked)
            {
            if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabCadeaux) < 0) vFideliteTabAvantage.TabPages.Add(vFideliteTabCadeaux);
            }
          else
            {
            if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabCadeaux) >= 0) vFideliteTabAvantage.TabPages.Remove(vFideliteTabCadeaux);
            }
          // Exactly one of the message, fixed-amount and percentage tabs stays attached for a
          // given reward. The three percentage variants share vFideliteTabP100 and also bring in
          // the rounding page vTArrondi. The other rewards, and no reward, drop the rounding page.
          switch ((Avantage)avFideliteAvantage.SelectedItem)
            {
            case Avantage.Pourcentage:
            case Avantage.PourcentageLigne:
            case Avantage.PourcentageArticle:
              if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabMessage) >= 0) vFideliteTabAvantage.TabPages.Remove(vFideliteTabMessage);
              if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabMontanFix) >= 0) vFideliteTabAvantage.TabPages.Remove(vFideliteTabMontanFix);
              if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabP100) < 0) vFideliteTabAvantage.TabPages.Add(vFideliteTabP100);
              if (vTabTypeCarte.TabPages.IndexOf(vTArrondi) < 0) vTabTypeCarte.TabPages.Add(vTArrondi);
              break;
            case Avantage.Montant:
              if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabMessage) >= 0) vFideliteTabAvantage.TabPages.Remove(vFideliteTabMessage);
              if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabMontanFix) < 0) vFideliteTabAvantage.TabPages.Add(vFideliteTabMontanFix);
              if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabP100) >= 0) vFideliteTabAvantage.TabPages.Remove(vFideliteTabP100);
              if (vTabTypeCarte.TabPages.IndexOf(vTArrondi) >= 0) vTabTypeCarte.TabPages.Remove(vTArrondi);
              break;
            case Avantage.Message:
              if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabMessage) < 0) vFideliteTabAvantage.TabPages.Add(vFideliteTabMessage);
              if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabMontanFix) >= 0) vFideliteTabAvantage.TabPages.Remove(vFideliteTabMontanFix);
              if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabP100) >= 0) vFideliteTabAvantage.TabPages.Remove(vFideliteTabP100);
              if (vTabTypeCarte.TabPages.IndexOf(vTArrondi) >= 0) vTabTypeCarte.TabPages.Remove(vTArrondi);
              break;
            default:
              if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabMessage) >= 0) vFideliteTabAvantage.TabPages.Remove(vFideliteTabMessage);
              if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabMontanFix) >= 0) vFideliteTabAvantage.TabPages.Remove(vFideliteTabMontanFix);
              if (vFideliteTabAvantage.TabPages.IndexOf(vFideliteTabP100) >= 0) vFideliteTabAvantage.TabPages.Remove(vFideliteTabP100);
              if (vTabTypeCarte.TabPages.IndexOf(vTArrondi) >= 0) vTabTypeCarte.TabPages.Remove(vTArrondi);
              break;
            }
          break;
        // Point cards show only the vPoint page. vTArrondi is removed first and then re-added
        // below when percentage rewards are checked, so in that case it ends up at the end of the
        // tab strip.
        case TypeCarte.Point:
          vCheckSansRemise.Enabled = true;
          vChecksansRB.Enabled = vCheckSansRemise.Checked;
          if (vTabTypeCarte.TabPages.IndexOf(vRemise) >= 0) vTabTypeCarte.TabPages.Remove(vRemise);
          if (vTabTypeCarte.TabPages.IndexOf(vPoint) < 0) vTabTypeCarte.TabPages.Add(vPoint);
          if (vTabTypeCarte.TabPages.IndexOf(vFidelite) >= 0) vTabTypeCarte.TabPages.Remove(vFidelite);
          if (vTabTypeCarte.TabPages.IndexOf(vTArrondi) >= 0) vTabTypeCarte.TabPages.Remove(vTArrondi);
          // Same header and format rules as the loyalty trigger. This branch also toggles
          // vFideliteAvantage together with vPointAvantage, and it never touches vCheckCompteur or
          // vCheckdebitapresf.
          switch ((Declancheur)avPointDeclancheur.SelectedItem)
            {
            case Declancheur.Article:
            case Declancheur.HT:
              bPointSeuil.Text = LoadPack.Translate("Nombre d'articles");
              bPointSeuil.FormatChamp = ColumnCasing.Entier;
              ListePointSeuil.Invalidate();
              vPointRepate.Enabled = true;
              vPointPaliers.Enabled = true;
              ListePointSeuil.Enabled = true;
              vFideliteAvantage.Enabled = true;
              vPointAvantage.Enabled = true;
              break;
            case Declancheur.Reel:
            case Declancheur.HTRemise:
              bPointSeuil.Text = LoadPack.Translate("Montant");
              bPointSeuil.FormatChamp = ColumnCasing.Decimal;
              ListePointSeuil.Invalidate();
              vPointRepate.Enabled = true;
              vPointPaliers.Enabled = true;
              ListePointSeuil.Enabled = true;
              vFideliteAvantage.Enabled = true;
              vPointAvantage.Enabled = true;
              break;
            case Declancheur.Passage:
              bPointSeuil.Text = LoadPack.Translate("Nombre de passages");
              bPointSeuil.FormatChamp = ColumnCasing.Entier;
              ListePointSeuil.Invalidate();
              vPointRepate.Enabled = true;
              vPointPaliers.Enabled = true;
              ListePointSeuil.Enabled = true;
              vFideliteAvantage.Enabled = true;
              vPointAvantage.Enabled = true;
              break;
            default:
              vPointRepate.Enabled = false;
              vPointPaliers.Enabled = false;
              ListePointSeuil.Enabled = false;
              vFideliteAvantage.Enabled = false;
              bPointSeuil.Text = "";
              vPointAvantage.Enabled = false;
              break;
            }
          // Unlike the loyalty reward combo, these three checkboxes are independent, so the gift,
          // amount and percentage tabs can all be present at once.
          if (vPointCadeaux.Checked)
            {
            if (vPointTabAvantage.TabPages.IndexOf(vPointTabCadeaux) < 0) vPointTabAvantage.TabPages.Add(vPointTabCadeaux);
            }
          else
            {
            if (vPointTabAvantage.TabPages.IndexOf(vPointTabCadeaux) >= 0) vPointTabAvantage.TabPages.Remove(vPointTabCadeaux);
            }
          if (vPointMontant.Checked)
            {
            if (vPointTabAvantage.TabPages.IndexOf(vPointTabMontant) < 0) vPointTabAvantage.TabPages.Add(vPointTabMontant);
            }
          else
            {
            if (vPointTabAvantage.TabPages.IndexOf(vPointTabMontant) >= 0) vPointTabAvantage.TabPages.Remove(vPointTabMontant);
            }
          if (vPointPourcentage.Checked)
            {
            if (vPointTabAvantage.TabPages.IndexOf(vPointTabPourcentage) < 0) vPointTabAvantage.TabPages.Add(vPointTabPourcentage);
            if (vTabTypeCarte.TabPages.IndexOf(vTArrondi) < 0) vTabTypeCarte.TabPages.Add(vTArrondi);
            }
          else
            {
            if (vPointTabAvantage.TabPages.IndexOf(vPointTabPourcentage) >= 0) vPointTabAvantage.TabPages.Remove(vPointTabPourcentage);
            if (vTabTypeCarte.TabPages.IndexOf(vTArrondi) >= 0) vTabTypeCarte.TabPages.Remove(vTArrondi);
            }
          break;
        // Discount cards lock both no-discount checkboxes and always show the discount page and
        // the rounding page.
        case TypeCarte.Remise:
          vCheckSansRemise.Enabled = false;
          vChecksansRB.Enabled = false;
          if (vTabTypeCarte.TabPages.IndexOf(vRemise) < 0) vTabTypeCarte.TabPages.Add(vRemise);
          if (vTabTypeCarte.TabPages.IndexOf(vPoint) >= 0) vTabTypeCarte.TabPages.Remove(vPoint);
          if (vTabTypeCarte.TabPages.IndexOf(vFidelite) >= 0) vTabTypeCarte.TabPages.Remove(vFidelite);
          if (vTabTypeCarte.TabPages.IndexOf(vTArrondi) < 0) vTabTypeCarte.TabPages.Add(vTArrondi);
          break;
        // An unknown kind detaches all kind-specific pages and the rounding page. It leaves the
        // no-discount checkboxes in whatever state they had.
        default:
          if (vTabTypeCarte.TabPages.IndexOf(vRemise) >= 0) vTabTypeCarte.TabPages.Remove(vRemise);
          if (vTabTypeCarte.TabPages.IndexOf(vPoint) >= 0) vTabTypeCarte.TabPages.Remove(vPoint);
          if (vTabTypeCarte.TabPages.IndexOf(vFidelite) >= 0) vTabTypeCarte.TabPages.Remove(vFidelite);
          if (vTabTypeCarte.TabPages.IndexOf(vTArrondi) >= 0) vTabTypeCarte.TabPages.Remove(vTArrondi);
          break;
        }
      }
    void _DataChanged(object sender, EventArgs e)
      {
      _ControlAffichage();
      }

    /// <summary>
    /// The business object receives the new card type before _Affecte and the layout refresh run,
    /// so both of those see the updated type.
    /// </summary>
    void avTypeCarte_DataChanged(object sender, EventArgs e)
      {
      _MetierTypeCarteClient.SetTypeCarte((TypeCarte)avTypeCarte.SelectedItem);
      _Affecte();
      _ControlAffichage();
      }
    /// <summary>
    /// Runs _Controle_listeFidelite on the threshold, gift, percentage and amount lists when the
    /// loyalty tier option changes.
    /// </summary>
    void vFidelitePaliers_DataChanged(object sender, EventArgs e)
      {
      _Controle_listeFidelite(ListeFideliteSeuil);
      _Controle_listeFidelite(ListeFideliteCadeaux);
      _Controle_listeFidelite(ListFidelitePourcentage);
      _Controle_listeFidelite(ListFideliteMontant);
      }
    /// <summary>
    /// Point version of the previous handler. It checks the threshold list only: the amount and
    /// percentage rewards are rows of their own, not one per tier.
    /// </summary>
    void vPointPaliers_DataChanged(object sender, EventArgs e)
      {
      _Controle_listePoint(ListePointSeuil);
      }
    /// <summary>
    /// The context array holds the business object, a selector slot and the cell-edit mode.
    /// Creation has no existing row, so the selector is null.
    /// </summary>
    void _EventCreation(object sender, BrowseEventDataArgs e)
      {
      e.BrowseContext = new object[] { _MetierTypeCarteClient, null, TypeSelecteur.CelluleEditable };
      }

    void _EventModification(object sender, BrowseEventDataArgs e)
      {
      // ChampDeSelection must hold a MetierTypeCarteClient.Selecteur, or the cast throws
      // InvalidCastException.
      MetierTypeCarteClient.Selecteur sel = (MetierTypeCarteClient.Selecteur)e.ChampDeSelection;
      e.BrowseContext = new object[] { _MetierTypeCarteClient, sel, TypeSelecteur.CelluleEditable };
      }

    void _EventSuppression(object sender, BrowseEventDataArgs e)
      {
      MetierTypeCarteClient.Selecteur sel = (MetierTypeCarteClient.Selecteur)e.ChampDeSelection;
      e.BrowseContext = new object[] { _MetierTypeCarteClient, sel, TypeSelecteur.CelluleEditable };
      }
    void TWListePointCadeaux_EventCreation(object sender, BrowseEventDataArgs e)
      {
      // This context has only two elements and no selector slot, so its consumer must expect a
      // different shape from the arrays above.
      e.BrowseContext = new object[] { _MetierTypeCarteClient, TypeSelecteur.CelluleEditable };
      }
    /// <summary>
    /// A new card type starts with every shop selected. An existing one reloads the shops stored on
    /// the business object. Focus then moves to the label field.
    /// </summary>
    void avMultiMagasin_BrowseGenerated(object sender, EventArgs e)
      {
      if (this.IsInCreation) avMultiMagasin.SelectTousMagasin();
      else avMultiMagasin.IncludeListMags(_MetierTypeCarteClient.GetSMagasins());

      vLibelle.Focus();
      }
    /// <summary>
    /// Cancels any edit in progress before appending, so a half-typed cell is not left open. The
    /// new row holds zeros and opens for editing on its first cell. Example: with 3 rows, the new
    /// row gets index 3 and becomes Selected.
    /// </summary>
    void vAddPoint_Click(object sender, System.EventArgs e)
      {
      ListPointMontant.AnnuleSaisie();
      ListPointMontant.Items.Add(new BListViewItem(new object[] { 0, 0 }));
      ListPointMontant.Focus();
      ListPointMontant.Selected = ListPointMontant.Items.Count - 1;
      ListPointMontant.EditCase(ListPointMontant.Items.Count - 1, 0);
      }
    /// <summary>
    /// Works only when a valid row is selected. If the removed row was the last one, the selection
    /// is moved back to the new last row. Example: 3 rows with row 2 removed leaves 2 rows,
    /// Selected 2 is invalid, so Selected becomes 1. Editing then always reopens on the last row's
    /// first cell, not the selected row. When the list becomes empty, nothing is selected or
    /// edited.
    /// </summary>
    void vSuppPoint_Click(object sender, System.EventArgs e)
      {
      if (ListPointMontant.SelectValide())
        {
        ListPointMontant.Items.Remove(ListPointMontant.Items[ListPointMontant.Selected]);
        if (ListPointMontant.Items.Count > 0)
          {
          if (!ListPointMontant.SelectValide()) ListPointMontant.Selected = ListPointMontant.Items.Count - 1;
          ListPointMontant.Focus();
          ListPointMontant.EditCase(ListPointMontant.Items.Count - 1, 0);
          }
        }
      }

    /// <summary>
    /// Same add sequence as vAddPoint_Click, applied to the percentage tier list.
    /// </summary>
    void vAddPointP_Click(object sender, System.EventArgs e)
      {
      ListPointPourcentage.AnnuleSaisie();
      ListPointPourcentage.Items.Add(new BListViewItem(new object[] { 0, 0 }));
      ListPointPourcentage.Focus();
      ListPointPourcentage.Selected = ListPointPourcentage.Items.Count - 1;
      ListPointPourcentage.EditCase(ListPointPourcentage.Items.Count - 1, 0);

      }
    /// <summary>
    /// Same removal and reselection rules as vSuppPoint_Click, applied to the percentage list.
    /// </summary>
    void vSuppPointP_Click(object sender, System.EventArgs e)
      {
      if (ListPointPourcentage.SelectValide())
        {
        ListPointPourcentage.Items.Remove(ListPointPourcentage.Items[ListPointPourcentage.Selected]);
        if (ListPointPourcentage.Items.Count > 0)
          {
          if (!ListPointPourcentage.SelectValide()) ListPointPourcentage.Selected = ListPointPourcentage.Items.Count - 1;
          ListPointPourcentage.Focus();
          ListPointPourcentage.EditCase(ListPointPourcentage.Items.Count - 1, 0);
          }
        }
      }
    /// <summary>
    /// Closes every non-null hotspot in _ListeErreur that is still open. Closed ones are skipped,
    /// so calling this twice is harmless. The list itself is not cleared.
    /// </summary>
    void _SuppErreur()
      {
      foreach (VCtrlHotSpot _UneErreur in _ListeErreur)
        {
        if (_UneErreur != null && !_UneErreur.Closed)
          {
          _UneErreur.Close();
          }
        }
      }

    /// <summary>
    /// Together with the next handler, this keeps the rule that the counter can be checked only
    /// while repeat is checked. Clearing repeat therefore clears the counter.
    /// </summary>
    void vFideliteRepate_CheckedChanged(object sender, EventArgs e)
      {
      if (vCheckCompteur.Checked && !vFideliteRepate.Checked)
        {
        vCheckCompteur.Checked = false;
        }
      }

    /// <summary>
    /// Checking the counter forces repeat on. The reverse change is handled above.
    /// </summary>
    void vCheckCompteur_CheckedChanged(object sender, EventArgs e)
      {
      if (vCheckCompteur.Checked)
        {
        vFideliteRepate.Checked = true;
        }
      }

    /// <summary>
    /// vEnChequeCadeaux and vEnChequeCadeauxP mirror each other. The inequality test means that
    /// once the two values agree, neither handler assigns again, so the pair stops after one round.
    /// </summary>
    private void vEnChequeCadeaux_CheckedChanged(object sender, EventArgs e)
      {
      if (vEnChequeCadeaux.Checked != vEnChequeCadeauxP.Checked)
        {
        vEnChequeCadeauxP.Checked = vEnChequeCadeaux.Checked;
        }
      }

    /// <summary>
    /// Mirror of the previous handler in the other direction.
    /// </summary>
    private void vEnChequeCadeauxP_CheckedChanged(object sender, EventArgs e)
      {
      if (vEnChequeCadeaux.Checked != vEnChequeCadeauxP.Checked)
        {
        vEnChequeCadeaux.Checked = vEnChequeCadeauxP.Checked;
        }
      }
    }
  }
