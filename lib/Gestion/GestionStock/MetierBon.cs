using System;
using System.Collections.Generic;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using RepMetier;
using TemplateObjet;

namespace ralrifen_GestionStock.Metier.Vente
{
    /// <summary>Bon (avoir, chèque cadeau, bon d'achat...) : table bon.</summary>
    public class MetierBon : CMetier
    {
        internal protected TClassTable _BonRow;
        public TClassTable _Bon => _BonRow;

        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier)
        {
            _BonRow = new TClassTable(Parent, new TRefTable("bon"), ContexteCMetier);
            AddRefCode(_BonRow);
            // The code of a new bon is written to the code table, which bon.no_code then points at.
            EvAvantSauvegardeBlock += (s, e) =>
            {
                if (_BonRow["no_code"] == null && GetBonCode() != null)
                    _BonRow.GetTable("code")["no_code"] = e.ContexteMetier.Execute("INSERT INTO code (code) VALUES (@c) RETURNING no_code", new Dictionary<string, object> { { "c", GetBonCode() } });
            };
            _BonRow.SetLecture("flag", 0);
            _BonRow.SetLecture("quarantaine", 0);
            _BonRow.SetLecture("p100", 0m);
            return new[] { _BonRow };
        }

        /// <summary>Joins the bon table under the parent row (by its no_bon).</summary>
        public static TClassTable AddRefBon(TClassTable Parent, string Alias, TypeRW TypeRW)
        {
            var Bon = new TClassTable(Parent, new TRefTable("bon", Alias) { TypeRW = TypeRW });
            AddRefCode(Bon);
            return Bon;
        }

        /// <summary>A bon's code is a row of the code table (bon.no_code).</summary>
        static void AddRefCode(TClassTable Bon) => new TClassTable(Bon, new TRefTable("code", TypeRW.Read));

        public static MetierBon LoadFromBon(ContexteMetier ContexteMetier, long? No_Bon)
        {
            if (No_Bon == null) return null;
            var b = new MetierBon();
            b.Load(ContexteMetier, new ChampWhere("bon", "bon.no_bon = @k", Parametres: new Dictionary<string, object> { { "k", No_Bon.Value } }));
            return b.IsCreation() ? null : b;
        }

        /// <summary>Bon read with a sale (the joined row).</summary>
        public static MetierBon CreateFromTable(TClassTable Bon)
        {
            var b = new MetierBon();
            b._BonRow.LienTClassTable(Bon);
            b._BonRow.GetTable("code").LienTClassTable(Bon.GetTable("code"));
            return b;
        }

        /// <summary>New bon, with its code.</summary>
        public static MetierBon CreateBon(ContexteMetier ContexteMetier)
        {
            var b = new MetierBon();
            b._BonRow.GetTable("code")["code"] = "B" + MagicNumber.CreateMagic().Value;
            return b;
        }

        public long? GetBonNoBon() => (long?)_BonRow["no_bon"];
        public string GetBonCode() => (string)_BonRow.GetTable("code")["code"];
        public decimal GetBonMontant() => _BonRow["montant"] == null ? 0 : (decimal)_BonRow["montant"];
        public int GetBonFlag() => Convert.ToInt32(_BonRow["flag"] ?? 0);
        public TType_Bon GetBonTypeBon() => (TType_Bon)Convert.ToInt32(_BonRow["type_bon"] ?? 0);
        public DateTime GetBonDateEmis() => _BonRow["date_emis"] == null ? DateTime.MinValue : (DateTime)_BonRow["date_emis"];
        public DateTime? GetBonDateValidite() => (DateTime?)_BonRow["date_validite"];
        public long? GetBonNoMembre() => (long?)_BonRow["no_membre"];
        public long GetBonNoMonnaies() => _BonRow["no_monnaies"] == null ? 0 : (long)_BonRow["no_monnaies"];
        public long? GetBonNoSiEntCdeCli() => (long?)_BonRow["no_si_entcdecli"];
        public int GetBonNRetour() => Convert.ToInt32(_BonRow["nretour"] ?? 0);
        public TypeQuarantaine GetBonQuarantaine() => (TypeQuarantaine)Convert.ToInt32(_BonRow["quarantaine"] ?? 0);
        public bool IsPourcentage() => _BonRow["p100"] != null && (decimal)_BonRow["p100"] != 0;

        public void SetBonMontant(decimal Montant) => _BonRow["montant"] = Montant;
        public void SetBonP100(decimal P100) => _BonRow["p100"] = P100;
        public void SetBonPourcentage(decimal P100) => _BonRow["p100"] = P100;
        public void SetBonFlag(int Flag) => _BonRow["flag"] = Flag;
        public void SetBonTypeBon(TType_Bon Type) => _BonRow["type_bon"] = (int)Type;
        public void SetBonTypeBon(ContexteMetier ContexteMetier, TType_Bon Type) => SetBonTypeBon(Type);
        public void SetBonDateEmis(DateTime Date) => _BonRow["date_emis"] = Date;
        public void SetBonDateEmis(ContexteMetier ContexteMetier, DateTime Date) => SetBonDateEmis(Date);
        public void SetBonDateValidite(DateTime Date) => _BonRow["date_validite"] = Date;
        public void SetBonLibelle(string Libelle) => _BonRow["libelle"] = Libelle;
        public void SetBonNoMembre(long? No_Membre) => _BonRow["no_membre"] = No_Membre;
        public void SetBonNoMonnaies(long? No_Monnaies) => _BonRow["no_monnaies"] = No_Monnaies;
        public void SetBonNoLigVte(MagicField NoLigVte) => _BonRow["no_ligvte"] = NoLigVte.Valeur;

        /// <summary>Payment type of the bon, from its kind.</summary>
        public ComportementReglement GetTypeReglementBon()
        {
            switch (GetBonTypeBon())
            {
                case TType_Bon.Avoir: return ComportementReglement.Type_AVOIR_MINECO;
                case TType_Bon.ChCadeau: return ComportementReglement.Boncadeau;
                case TType_Bon.TBON_ACHAT: return ComportementReglement.BonAchat;
                case TType_Bon.DebiteursDivers: return ComportementReglement.AutreRegle;
                default: return ComportementReglement.Type_BONREDUCTION;
            }
        }

        /// <summary>Value of the bon on a total: its amount, or its percentage of the total rounded.</summary>
        public decimal GetBonMontant(decimal Total, Arrondi Arrondi, int TailleDecimal)
        {
            if (IsPourcentage()) return Arrondi.Round(Total * (decimal)_BonRow["p100"] / 100, TailleDecimal);
            return GetBonMontant();
        }

        /// <summary>
        /// Part of the bon used on what is left to pay: all of it when it fits or exceeds it by
        /// SeuilRb at most (the difference is given back), else the rest (unless a gift cheque may
        /// not be split). DejaReg adds up what the bons already took.
        /// </summary>
        public decimal GetMontant(decimal Total, ref decimal DejaReg, decimal ResteADecouper, Arrondi Arrondi, int TailleDecimal, bool ChequeCadeauNonSecable, decimal SeuilRb)
        {
            decimal m = GetBonMontant(Total, Arrondi, TailleDecimal);
            if (m > ResteADecouper + SeuilRb && !(ChequeCadeauNonSecable && GetBonTypeBon() == TType_Bon.ChCadeau))
                m = Math.Max(ResteADecouper, 0);
            DejaReg += m;
            return m;
        }
    }

    /// <summary>Ticket de service (réparation...) rattaché à un modèle de service.</summary>
    public class MetierTicketService
    {
        public MetierTicketService(long No_CritMod) { this.No_CritMod = No_CritMod; }
        public long No_CritMod { get; }
    }

    /// <summary>Services (modèles de type service) vendus par la journée.</summary>
    public class MetierTicketServiceGestionVente
    {
        readonly Dictionary<long, MetierTicketService> _Services = new Dictionary<long, MetierTicketService>();
        public bool IsService(long No_CritMod) => _Services.ContainsKey(No_CritMod);
        public MetierTicketService GetMetierTicketService(long No_CritMod) => _Services.TryGetValue(No_CritMod, out var s) ? s : null;
    }

    /// <summary>Suivi d'un service vendu (ts_suivis).</summary>
    public class MetierSuiviService : CMetier
    {
        TClassTable _Suivi;
        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier)
        {
            _Suivi = new TClassTable(Parent, new TRefTable("ts_suivis"), ContexteCMetier);
            return new[] { _Suivi };
        }
        public static MetierSuiviService LoadFromSuiviService(ContexteMetier ContexteMetier, long No_TS_Suivis)
        {
            var s = new MetierSuiviService();
            s.Load(ContexteMetier, new ChampWhere("ts_suivis", "ts_suivis.no_ts_suivis = @k", Parametres: new Dictionary<string, object> { { "k", No_TS_Suivis } }));
            return s;
        }
        public long? GetTSSuivieNoTSSuivis() => (long?)_Suivi["no_ts_suivis"];
    }
}

namespace ralrifen_GestionStock.QueVeuxTu
{
    /// <summary>Carte prépayée interne lue par code barres.</summary>
    public class RetourCarteInterne
    {
        public long? No_CP_Carte;
        public long No_CP_Param;
        public decimal? Valeur;
    }
}

namespace ralrifen_GestionStock.QueVeuxTu
{
    /// <summary>Ce que la saisie veut faire d'une ligne (combinable).</summary>
    [Flags]
    public enum TAction
    {
        Vente = 0, Negatif = 1, Retour = 2, RetourPromo = 4, Supprimer = 8, Stoppe = 16, Bloquer = 32, Retournement = 64, CartePrepayee = 128, DevolutionDetail = 256,
        ChangerPvsDetvte = 512, ChangerPvsDetvtePromo = 1024, ChangerPvsDefectueux = 2048, ChangerPvsDetvteCadeau = 4096, ChangerPvsDetvtePoint = 8192,
        ChangerPvsDetvteSoldeAuto = 16384, ChangerPvsDetvteSoldePerso = 32768, INDIFFERENT = 65536
    }
}
