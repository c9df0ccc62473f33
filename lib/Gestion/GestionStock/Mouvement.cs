// article search results and stock movements of
// ralrifen_GestionStock, as 006 uses them.
using System;
using System.Collections.Generic;
using System.Linq;
using RepGestionBase;

namespace ralrifen_GestionStock
{
    /// <summary>What a search found (Parametre: a QueVeuxTu.RetourArticle for an article).</summary>
    public class EventArgsSelect : EventArgs
    {
        public object Parametre;
        public EventArgsSelect(object Parametre) { this.Parametre = Parametre; }
    }
}

namespace ralrifen_GestionStock.QueVeuxTu
{
    /// <summary>An article found by its code: product and size.</summary>
    public class RetourArticle
    {
        public long No_CritMod;
        public long No_LibTaille;
        public string Code = "";
    }
}

namespace ralrifen_GestionStock.Metier.Mouvement
{
    /// <summary>Kind of a stock movement (mvt_ent.flag_type).</summary>
    public enum TypeMvt { RECEPTION, VENTE, VENTE_ANNULEE, TRANSFERT, INVENTAIRE }

    /// <summary>
    /// A stock entry (reception) at one or more stores: a head per store (mvt_ent), a line per
    /// product, a detail per size with its quantity (mvt_det, negative to take units out).
    /// Sauvegarde writes it; Cloture moves the stock of the articles by the quantities.
    /// </summary>
    public class MetierEntrer
    {
        public class Entete
        {
            public long No;
            public long NoMagasin;
            public DateTime DateEnt = DateTime.Now;
            public TypeMvt FlagType = TypeMvt.RECEPTION;
            public string Libelle = "";
            public readonly List<Ligne> Lignes = new List<Ligne>();
        }

        public class Ligne
        {
            public readonly Entete Entete;
            public readonly long NoCritMod;
            public readonly List<Detail> Details = new List<Detail>();

            public Ligne(Entete Entete, long NoCritMod)
            {
                this.Entete = Entete;
                this.NoCritMod = NoCritMod;
            }

            /// <summary>A size of the product, on the article of the head's store (which must exist).</summary>
            public Detail AddDetail(ContexteMetier ContexteMetier, object Article, long NoLibTaille, object Prix, object Remise, object Serie, object Commentaire)
            {
                object no = ContexteMetier.Execute("SELECT no_article FROM article WHERE no_critmod = @c AND no_libtaille = @t AND no_magasin = @m",
                    new Dictionary<string, object> { { "c", (int)NoCritMod }, { "t", (int)NoLibTaille }, { "m", (int)Entete.NoMagasin } });
                if (no == null) throw new Exception(LoadResources.LoadPack.StringFormat("Pas d'article pour le produit {0} taille {1} au magasin {2}", NoCritMod, NoLibTaille, Entete.NoMagasin));
                var d = new Detail { NoArticle = Convert.ToInt64(no), NoLibTaille = NoLibTaille };
                Details.Add(d);
                return d;
            }
        }

        public class Detail
        {
            public long NoArticle;
            public long NoLibTaille;
            public int Qte;
        }

        private readonly List<Entete> _Entetes = new List<Entete>();

        public static MetierEntrer CreateReception(ContexteMetier ContexteMetier)
        {
            return new MetierEntrer();
        }

        public Entete AddEntete(long NoMagasin, object Fournisseur)
        {
            var e = new Entete { NoMagasin = NoMagasin };
            _Entetes.Add(e);
            return e;
        }

        public void SetAllDateEnt(DateTime Date) { _Entetes.ForEach(e => e.DateEnt = Date); }
        public void SetAllFlagType(TypeMvt Type) { _Entetes.ForEach(e => e.FlagType = Type); }
        public void SetAllLibelle(string Libelle) { _Entetes.ForEach(e => e.Libelle = Libelle); }

        /// <summary>Adds the product to every head; returns the new lines.</summary>
        public List<Ligne> AddLigne(ContexteMetier ContexteMetier, object Modele, long NoCritMod, object Prix, bool ToutesEntetes)
        {
            var l = _Entetes.Select(e => new Ligne(e, NoCritMod)).ToList();
            foreach (var ligne in l) ligne.Entete.Lignes.Add(ligne);
            return l;
        }

        static Dictionary<string, object> P(params object[] NomsValeurs)
        {
            var d = new Dictionary<string, object>();
            for (int i = 0; i < NomsValeurs.Length; i += 2) d[(string)NomsValeurs[i]] = NomsValeurs[i + 1];
            return d;
        }

        public void Sauvegarde(ContexteMetier ctx, bool Reload)
        {
            foreach (var e in _Entetes.Where(e => e.No == 0))
            {
                e.No = Convert.ToInt64(ctx.Execute("INSERT INTO mvt_ent (no_magasin, date_ent, flag_type, libelle) VALUES (@m, @d, @f, @l) RETURNING no_mvt_ent",
                    P("m", (int)e.NoMagasin, "d", e.DateEnt, "f", (int)e.FlagType, "l", e.Libelle)));
                foreach (var l in e.Lignes)
                    foreach (var d in l.Details)
                        ctx.Execute("INSERT INTO mvt_det (no_mvt_ent, no_article, no_critmod, no_libtaille, qte) VALUES (@e, @a, @c, @t, @q)",
                            P("e", (int)e.No, "a", (int)d.NoArticle, "c", (int)l.NoCritMod, "t", (int)d.NoLibTaille, "q", d.Qte));
            }
        }

        /// <summary>Closes the saved movements not yet closed: the articles' stock moves by their quantities.</summary>
        public void Cloture(ContexteMetier ctx)
        {
            foreach (var e in _Entetes)
                if ((int)ctx.Execute("WITH c AS (UPDATE mvt_ent SET cloture = true WHERE no_mvt_ent = @e AND NOT cloture RETURNING no_mvt_ent) SELECT count(*)::integer FROM c", P("e", (int)e.No)) == 1)
                    ctx.Execute("UPDATE article AS a SET stock = a.stock + d.qte FROM (SELECT no_article, SUM(qte) AS qte FROM mvt_det WHERE no_mvt_ent = @e GROUP BY no_article) AS d WHERE a.no_article = d.no_article", P("e", (int)e.No));
        }
    }
}
