/*
 * Lets the user choose one record of magasin or membre by its number, with its label shown beside
 * the box. A number or name typed in the box is checked by Valide when the box loses the focus;
 * the "..." button opens Choisir's list. Both paths look records up through Cherche and end by
 * setting Choix, the single place where the chosen number is kept. Choix raises DataValidated only
 * when the number really changes. CheckMustExist lets the owner check the choice before it saves,
 * and can mark the control in error.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LienSGBDM;
using LoadResources;

namespace AvTextBox
{
    /// <summary>
    /// Choice of a record of a table (a client, a store) by its number: typed in the box (a name
    /// typed is looked for, and the list of the matching records opens when there is more than
    /// one), or picked from the list the "..." button opens. The record's label shows beside it.
    /// </summary>
    public class AvRechFile : UserControl
    {
        /// <summary>
        /// Only magasin changes the queries; membre and Clients both read the table membre.
        /// </summary>
        public enum table { membre, magasin, Clients }

        private readonly TextBox _Saisie = new TextBox();
        private readonly Button _Liste = new Button { Text = "...", Width = 24 };
        private readonly Label _Libelle = new Label { AutoEllipsis = true, TextAlign = ContentAlignment.MiddleLeft };
        /// <summary>
        /// The number of the chosen record, never null; "" when nothing is chosen.
        /// </summary>
        private string _Choix = "";

        public event EventHandler DataValidated;

        public table TableToUse { get; set; }
        public Size FormSize { get; set; }
        public string IgnoreRef { get; set; } = "";
        /// <summary>
        /// Zero or a negative value gives the box its largest length, 32767.
        /// </summary>
        public int MaxLength { get { return _Saisie.MaxLength; } set { _Saisie.MaxLength = value <= 0 ? 32767 : value; } }

        public AvRechFile()
        {
            Controls.Add(_Libelle);
            Controls.Add(_Liste);
            Controls.Add(_Saisie);
            _Saisie.Validated += (s, e) => Valide(_Saisie.Text.Trim());
            _Liste.Click += (s, e) => Choisir("");
            Height = 21;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // The box takes a third of the width, at most 70 pixels; the button comes 2 pixels
            // after it and the label gets what is left. Example: at a width of 150 the box is 50
            // wide, the button starts at 52 and the label starts at 78 with 72 pixels.
            int l = Math.Min(70, Width / 3);
            _Saisie.SetBounds(0, 0, l, Height);
            _Liste.SetBounds(l + 2, 0, 24, Math.Max(_Saisie.Height, 21));
            _Libelle.SetBounds(l + 28, 0, Math.Max(0, Width - l - 28), Height);
        }

        /// <summary>The number of the record chosen, "" for none; a new choice raises DataValidated.</summary>
        public string Choix
        {
            get { return _Choix; }
            set
            {
                // This must be worked out before the field is overwritten: setting the same number
                // again refreshes the box and the label but raises nothing.
                bool change = _Choix != (value ?? "");
                _Choix = value ?? "";
                _Saisie.Text = _Choix;
                // The label is read back by number, so a number with no record, or the number
                // excluded by IgnoreRef, leaves the label empty.
                _Libelle.Text = _Choix == "" ? "" : (Cherche(_Choix, null).Select(r => r.Value).FirstOrDefault() ?? "");
                if (change) DataValidated?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The choice as a number (null for none).</summary>
        public long? NextGenChoix
        {
            // An empty choice gives null; any other choice is read as a whole number.
            get { return _Choix == "" ? (long?)null : Convert.ToInt64(_Choix); }
            set { Choix = value?.ToString() ?? ""; }
        }

        private string Requete
        {
            get
            {
                return TableToUse == table.magasin
                    ? "SELECT no_magasin::text AS no, libelle FROM magasin WHERE ({0}) ORDER BY no_magasin"
                    : "SELECT no_membre::text AS no, trim(nom || ' ' || prenom) AS libelle FROM membre WHERE ({0}) ORDER BY nom, prenom";
            }
        }

        /// <summary>The records numbered No, or (No null) whose label holds Texte.</summary>
        private List<KeyValuePair<string, string>> Cherche(string No, string Texte)
        {
            string cle = TableToUse == table.magasin ? "no_magasin" : "no_membre";
            string lib = TableToUse == table.magasin ? "libelle" : "(nom || ' ' || prenom)";
            // A lookup by number compares the key as text; a lookup by name is a case-insensitive
            // "contains" match, because Texte is wrapped in % below. Example: "dup" becomes
            // "%dup%".
            string cond = No != null ? cle + "::text = @v" : lib + " ILIKE @v";
            // IgnoreRef takes one record number out of every lookup, in the list too.
            if (!string.IsNullOrEmpty(IgnoreRef)) cond += " AND " + cle + "::text <> @ignore";
            using (var ctx = new ContexteFrontEnd(null))
                return ctx.SqlQueryRows(string.Format(Requete, cond), new Dictionary<string, object> { { "v", No ?? "%" + Texte + "%" }, { "ignore", IgnoreRef } })
                    .Select(r => new KeyValuePair<string, string>((string)r["no"], (string)r["libelle"])).ToList();
        }

        private void Valide(string Texte)
        {
            // This is reached again when the box loses the focus with an unchanged text, and then
            // it does nothing.
            if (Texte == _Choix) return;
            if (Texte == "") { Choix = ""; return; }
            // A text made only of digits is looked up as a number, any other text as part of a
            // name.
            var r = Texte.All(char.IsDigit) ? Cherche(Texte, null) : Cherche(null, Texte);
            // Zero or several matches open the list, filtered by the name typed; a number that was
            // not found opens it with no filter.
            if (r.Count == 1) Choix = r[0].Key;
            else Choisir(Texte.All(char.IsDigit) ? "" : Texte);
        }

        /// <summary>Opens the list of the records whose label holds Filtre.</summary>
        private void Choisir(string Filtre)
        {
            using (var f = new Form { Text = LoadPack.Translate(TableToUse == table.magasin ? "Choix du magasin" : "Choix du client"), StartPosition = FormStartPosition.CenterParent })
            {
                // With no FormSize set, the list window is 320 by 300.
                f.ClientSize = FormSize.IsEmpty ? new Size(320, 300) : FormSize;
                var filtre = new TextBox { Dock = DockStyle.Top, Text = Filtre };
                var liste = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
                var ok = new Button { Dock = DockStyle.Bottom, Text = LoadPack.Translate("Valider"), DialogResult = DialogResult.OK };
                // The query runs again on each change of the filter. The first row is selected, so
                // Enter confirms it.
                Action remplir = () =>
                {
                    liste.Items.Clear();
                    foreach (var r in Cherche(null, filtre.Text.Trim())) liste.Items.Add(new Element { No = r.Key, Libelle = r.Value });
                    if (liste.Items.Count > 0) liste.SelectedIndex = 0;
                };
                filtre.TextChanged += (s, e) => remplir();
                liste.DoubleClick += (s, e) => { if (liste.SelectedItem != null) f.DialogResult = DialogResult.OK; };
                f.Controls.Add(liste);
                f.Controls.Add(filtre);
                f.Controls.Add(ok);
                f.AcceptButton = ok;
                remplir();
                if (f.ShowDialog(FindForm()) == DialogResult.OK && liste.SelectedItem != null)
                    Choix = ((Element)liste.SelectedItem).No;
                else _Saisie.Text = _Choix;
            }
        }

        private class Element
        {
            public string No, Libelle;
            public override string ToString() { return No + " - " + Libelle; }
        }

        /// <summary>True when a record is chosen and exists; else, when Marquer, the box is marked in error.</summary>
        public bool CheckMustExist(bool Marquer)
        {
            // The text is validated first, since the box may still have the focus and its
            // Validated event may not have fired yet.
            if (_Saisie.Text.Trim() != _Choix) Valide(_Saisie.Text.Trim());
            // The choice must match exactly one record by number; a number equal to IgnoreRef
            // fails this check.
            bool ok = _Choix != "" && Cherche(_Choix, null).Count == 1;
            if (!ok && Marquer) new AvForm.VCtrlHotSpot(this);
            return ok;
        }
    }
}
