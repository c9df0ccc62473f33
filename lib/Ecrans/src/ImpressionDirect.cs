/*
 * Lays out order slips for the till's ticket printer. Each order number, grouped by kind, is
 * loaded and turned into one page of lines fitted to the printer's width in characters. A page
 * holds a heading by kind, the customer and store, the lines still to deliver and the total, then
 * the validity date and the order's text when they are set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CustomReports;
using LoadResources;
using piu_iCatalog.GestionCdes;
using RepCommon;
using RepGestionBase;

namespace ImpressionDirect.ParamIDirect
{
    /// <summary>The printers of the till (ticket port).</summary>
    public static class OptionIDirect
    {
        /// <summary>
        /// Shared by every caller, so changing its Largeur changes every slip printed through it.
        /// </summary>
        public static readonly PortImpression PortTicket = new PortImpression { Largeur = 40 };
    }

    /// <summary>A ticket printer: its width in characters and the documents it prints.</summary>
    public class PortImpression
    {
        public int Largeur = 40;

        /// <summary>The slips of the orders given (by kind), one page each; null when there is none.</summary>
        public CustomReportFormater ImpressionReservation(ContexteMetier ContexteMetier, Dictionary<TypeCdeClient, List<string>> NosParType)
        {
            var f = new CustomReportFormater { Titre = LoadPack.Translate("Bon de réservation") };
            foreach (var t in NosParType)
                foreach (string no in t.Value)
                {
                    var c = CommandeClient.CreateFromNoCdeClient(ContexteMetier, no);
                    // Reservation gives "BON DE RÉSERVATION", Proposition gives "DEVIS", and any
                    // other kind gives "COMMANDE CLIENT".
                    var p = new List<string>
                    {
                        Centre(LoadPack.Translate(t.Key == TypeCdeClient.Reservation ? "BON DE RÉSERVATION" : t.Key == TypeCdeClient.Proposition ? "DEVIS" : "COMMANDE CLIENT")),
                        Centre(LoadPack.StringFormat("n° {0} du {1:d}", c.CodeCdeFormated, c.DateCde)),
                        new string('-', Largeur),
                        LoadPack.StringFormat("Client : {0} {1} (n° {2})", c.Client.Prenom, c.Client.Nom.ToUpper(), c.Client.NoMembre),
                        LoadPack.StringFormat("Magasin : {0}", c.No_Magasin),
                        new string('-', Largeur)
                    };
                    decimal total = 0;
                    // Only sizes with a quantity still to deliver give lines and count in the
                    // total. E.g. 2 left at 15.50 prints "2 x 15.50 = 31.00" and adds 31.00.
                    foreach (var l in c)
                        foreach (var d in l.Where(d => d.Qte_restante > 0))
                        {
                            p.Add((l.Produit.CodeModele + " " + l.Produit.Niv1Libelle + " " + l.Produit.Niv2Libelle).Trim() + " / " + d.Taille.Libelle);
                            p.Add(Droite(string.Format(CultureInfo.CurrentCulture, "{0} x {1:N2} = {2:N2}", d.Qte_restante, d.Pvuttc, d.Qte_restante * d.Pvuttc)));
                            total += d.Qte_restante * d.Pvuttc;
                        }
                    p.Add(new string('-', Largeur));
                    p.Add(Droite(LoadPack.StringFormat("TOTAL {0:N2}", total)));
                    // DateTime.MinValue means no date, and the line is left out.
                    if (c.Date_Annulation != DateTime.MinValue) p.Add(LoadPack.StringFormat("Valable jusqu'au {0:d}", c.Date_Annulation));
                    if (c.Texte != "") p.Add(c.Texte);
                    f.Pages.Add(p);
                }
            // Every number adds a page, so null comes only from a dictionary holding no numbers.
            return f.Pages.Count == 0 ? null : f;
        }

        /// <summary>
        /// E.g. width 40 and a 10-character text: padded left to 25, then right to 40, giving 15
        /// spaces on each side. A text longer than the width comes back unchanged.
        /// </summary>
        string Centre(string s) { return s.PadLeft((Largeur + s.Length) / 2).PadRight(Largeur); }
        string Droite(string s) { return s.PadLeft(Largeur); }
    }
}
