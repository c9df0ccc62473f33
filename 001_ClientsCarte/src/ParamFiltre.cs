/*
 * Edits one gift selector of a card type and writes it into the business object's selector list.
 * The caller first hands over a context array through SetBrowseContext, which stores the business
 * object and, when an existing selector is present, prefills the kind, value and XML filter from
 * it. Valide then creates the selector if needed and copies the three fields back. Supprimer
 * removes the stored selector from the list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ExtractionWindow;
using Listes;
using LoadResources;
using RepCommon;
using ralrifen_Clients;
using VegaControl;

namespace Clients.Carte
{
    /// <summary>
    /// A gift selector of a card type: kind, value and article filter. Its context is the card type,
    /// the selector (none in creation; the points list passes no such slot) and the entry mode.
    /// Valider adds or updates the selector in the card type's list; Supprimer takes it out.
    /// </summary>
    public class ParamFiltre : Form, IFormSaisie
    {
        private MetierTypeCarteClient _Metier;
        private MetierTypeCarteClient.Selecteur _Selecteur;

        public AvComboBoxEnum avType { get; } = new AvComboBoxEnum { DropDownStyle = ComboBoxStyle.DropDownList, Bounds = new Rectangle(110, 12, 200, 21) };
        public VNumericUpDown vValeur { get; } = new VNumericUpDown { DecimalPlaces = 2, Maximum = 1000000, Bounds = new Rectangle(110, 42, 120, 21) };
        public FrontEndFilterComponent Filtre { get; } = new FrontEndFilterComponent(null);
        /// <summary>
        /// With DialogResult set, a click both raises Click, which runs Valide, and gives the
        /// dialog its OK result.
        /// </summary>
        public Button BValider { get; } = new Button { DialogResult = DialogResult.OK, Bounds = new Rectangle(150, 115, 80, 24) };

        public ParamFiltre()
        {
            Text = LoadPack.Translate("Sélecteur de cadeaux");
            ClientSize = new Size(320, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            avType.Enumeration = typeof(TypeSelecteur).AssemblyQualifiedName;
            // Only these four kinds are offered, so CelluleEditable, which the context passes as
            // the mode, cannot be chosen here.
            avType.Filter(new object[] { TypeSelecteur.Ok, TypeSelecteur.Remise, TypeSelecteur.Pourcentage, TypeSelecteur.MontantMonnaie });
            Filtre.FilterQuery("FROM critmod AS c, libtaille AS lt, modele AS m, niveau1 AS n1, niveau2 AS n2, niveau3 AS n3, niveau4 AS n4");
            var bFiltre = new FiltreBouton { FilterComponent = Filtre, Bounds = new Rectangle(110, 72, 120, 26) };
            BValider.Text = LoadPack.Translate("Valider");
            BValider.Click += (s, e) => Valide();
            var bAnnuler = new Button { Text = LoadPack.Translate("Annuler"), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(235, 115, 80, 24) };
            Controls.Add(new Label { Text = LoadPack.Translate("Type"), Bounds = new Rectangle(10, 15, 95, 18) });
            Controls.Add(new Label { Text = LoadPack.Translate("Valeur"), Bounds = new Rectangle(10, 45, 95, 18) });
            Controls.Add(new Label { Text = LoadPack.Translate("Articles"), Bounds = new Rectangle(10, 77, 95, 18) });
            Controls.AddRange(new Control[] { avType, vValeur, bFiltre, BValider, bAnnuler });
            AcceptButton = BValider;
            CancelButton = bAnnuler;
        }

        public void SetBrowseContext(object Data)
        {
            var ctx = (object[])Data;
            _Metier = (MetierTypeCarteClient)ctx[0];
            // Only the three-element arrays carry a selector at index 1; a two-element array holds
            // the mode there, so it is treated as creation.
            _Selecteur = ctx.Length > 2 ? ctx[1] as MetierTypeCarteClient.Selecteur : null;
            if (_Selecteur != null)
            {
                avType.SelectedItem = _Selecteur.Type;
                vValeur.Value = _Selecteur.Donnee;
                Filtre.XMLFilter = _Selecteur.ParamSelecteur;
            }
        }

        private void Valide()
        {
            if (_Selecteur == null)
            {
                _Selecteur = new MetierTypeCarteClient.Selecteur();
                // The new selector joins the list before its fields are set, and since _Selecteur
                // then keeps it, a second Valide updates that same entry instead of adding
                // another.
                _Metier.GetSelecteurs().Add(_Selecteur);
            }
            // SelectedItem is unboxed, so avType must have a selection or the cast throws.
            _Selecteur.Type = (TypeSelecteur)avType.SelectedItem;
            _Selecteur.Donnee = vValeur.Value;
            _Selecteur.ParamSelecteur = Filtre.XMLFilter;
        }

        public void Supprimer()
        {
            _Metier.GetSelecteurs().Remove(_Selecteur);
        }
    }
}
