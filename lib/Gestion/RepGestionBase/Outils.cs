using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using RepGestionBase.Replication;

namespace RepGestionBase
{
    public enum UErreurGenerique { UEGJB_1001 = 0x01001001 }
    public enum RALRIFENContexutel { Saisi_Code_Vide = 0x01000001 }

    /// <summary>Erreur dont le message est traduit et mis en forme.</summary>
    public class LException : Exception
    {
        public LException(string Message, params object[] Valeurs) : base(LoadResources.LoadPack.StringFormat(Message, Valeurs)) { }
    }

    /// <summary>Droit demandé (lecture, écriture), ou seuils de remise (solde, remise) à autoriser.</summary>
    public class QDroit
    {
        public QDroit(IOLicence.CSTRights Droit, IOLicence.CSTRights DroitEdit) { this.Droit = Droit; this.DroitEdit = DroitEdit; }
        public QDroit(decimal Solde, decimal Remise) { this.Solde = Solde; this.Remise = Remise; }
        public IOLicence.CSTRights Droit { get; }
        public IOLicence.CSTRights DroitEdit { get; }
        public decimal Solde { get; }
        public decimal Remise { get; }
        public override bool Equals(object obj) => obj is QDroit q && q.Droit == Droit && q.DroitEdit == DroitEdit && q.Solde == Solde && q.Remise == Remise;
        public override int GetHashCode() => ((int)Droit * 397) ^ (int)DroitEdit ^ Solde.GetHashCode() ^ Remise.GetHashCode();
    }

    /// <summary>Empreintes NF525 : mise en forme des valeurs dans les documents signés.</summary>
    public static class Signature
    {
        public static string FormatNF525DocumentDecimal(decimal Valeur) => ((long)Math.Round(Valeur * 100)).ToString(CultureInfo.InvariantCulture);
        public static string FormatNF525DocumentTaxe(decimal Taux) => ((long)Math.Round((Taux - 1) * 10000)).ToString("0000", CultureInfo.InvariantCulture);
        public static string FormatNF525DocumentGDH(DateTime Date) => Date.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        public static string FormatNF525DocumentNoInterne(long No) => No.ToString(CultureInfo.InvariantCulture);
        public static string FormatNF525DocumentTicket(long No_LigVte) => "T" + No_LigVte.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>Clés lisibles tirées d'une signature.</summary>
    public static class Crypte
    {
        /// <summary>Les 4 premiers caractères de la partie de signature, en majuscules.</summary>
        public static string CodeCleDebit(string Partie) => (Partie ?? "").Length <= 4 ? (Partie ?? "").ToUpperInvariant() : Partie.Substring(0, 4).ToUpperInvariant();
    }
}
