// readers of a product, a size, a store and a client, for 006.
using System;
using System.Collections.Generic;
using System.Linq;
using RepGestionBase;
using RepGestionSQL;

namespace InfosReaders
{
    /// <summary>A product (critmod): its model code and its four level labels.</summary>
    public class InfosProduit
    {
        /// <summary>
        /// One instance with every field empty, shared by all callers.
        /// </summary>
        public static readonly InfosProduit Empty = new InfosProduit();

        public string NoCritmod = "";
        public string CodeModele = "";
        public string Niv1Libelle = "";
        public string Niv2Libelle = "";
        public string Niv3Libelle = "";
        public string Niv4Libelle = "";

        /// <summary>
        /// The model and all four levels are LEFT JOINed, so a product missing any of them still
        /// gives a row. COALESCE turns a missing level label into an empty string, but code_modele
        /// can still come back null. Callers append their own WHERE clause, which is why the text
        /// ends with a space.
        /// </summary>
        internal const string SQL = "SELECT c.no_critmod, m.code_modele, COALESCE(n1.libelle, '') AS n1, COALESCE(n2.libelle, '') AS n2, COALESCE(n3.libelle, '') AS n3, COALESCE(n4.libelle, '') AS n4 "
            + "FROM critmod AS c LEFT JOIN modele AS m ON (m.no_modele = c.no_modele) LEFT JOIN niveau1 AS n1 ON (n1.no_niveau1 = c.no_niveau1) LEFT JOIN niveau2 AS n2 ON (n2.no_niveau2 = c.no_niveau2) "
            + "LEFT JOIN niveau3 AS n3 ON (n3.no_niveau3 = c.no_niveau3) LEFT JOIN niveau4 AS n4 ON (n4.no_niveau4 = c.no_niveau4) ";

        /// <summary>
        /// Keys must match the aliases of SQL. Convert.ToString turns a null code_modele into an
        /// empty string. The level labels are cast directly, which works because COALESCE never
        /// returns null for them.
        /// </summary>
        internal static InfosProduit FromRow(Dictionary<string, object> r)
        {
            return new InfosProduit
            {
                NoCritmod = Convert.ToString(r["no_critmod"]),
                CodeModele = Convert.ToString(r["code_modele"]),
                Niv1Libelle = (string)r["n1"],
                Niv2Libelle = (string)r["n2"],
                Niv3Libelle = (string)r["n3"],
                Niv4Libelle = (string)r["n4"]
            };
        }

        /// <summary>Reads the product numbered No_CritMod (No_Article: "null" when none is named).</summary>
        public static InfosProduit CreateFromNo(TemplateObjet.Traitment Traitment, ListeConnexions Connexions, string No_Article, string No_CritMod) =>
            Lire(Connexions, SQL + "WHERE c.no_critmod = @no", No_CritMod, "Produit {0} introuvable", FromRow);

        /// <summary>Made from the row numbered No (@no of the SQL); the message Introuvable when there is none.</summary>
        internal static T Lire<T>(ListeConnexions Connexions, string Sql, string No, string Introuvable, Func<Dictionary<string, object>, T> Creer)
        {
            // A new context is opened for each read and disposed when the block ends, whether the
            // row is found or an exception is thrown.
            using (var ctx = new ContexteMetier(Connexions.ConnectionString))
            {
                // No must be integer text: "42" is bound to @no as 42, other text throws
                // FormatException, and a null string gives 0. Only the first row returned is used.
                var r = ctx.SqlQueryRows(Sql, new Dictionary<string, object> { { "no", Convert.ToInt32(No) } }).FirstOrDefault();
                // Introuvable is the format whose {0} takes No. For example, "Taille {0}
                // introuvable" with "7" gives "Taille 7 introuvable".
                if (r == null) throw new Exception(LoadResources.LoadPack.StringFormat(Introuvable, No));
                // Creer maps the row to the result type, so the size and store readers reuse this
                // path with their own SQL and mapping.
                return Creer(r);
            }
        }
    }

    /// <summary>A size label.</summary>
    public class InfosTaille
    {
        /// <summary>
        /// One instance with every field empty, shared by all callers.
        /// </summary>
        public static readonly InfosTaille Empty = new InfosTaille();

        public string NoLibTaille = "";
        public string Libelle = "";

        /// <summary>
        /// Same read as the product, against libtaille. The number is converted to text and the
        /// label is cast directly.
        /// </summary>
        public static InfosTaille CreateFromNo(TemplateObjet.Traitment Traitment, ListeConnexions Connexions, string No_LibTaille) =>
            InfosProduit.Lire(Connexions, "SELECT no_libtaille, libelle FROM libtaille WHERE no_libtaille = @no", No_LibTaille, "Taille {0} introuvable",
                r => new InfosTaille { NoLibTaille = Convert.ToString(r["no_libtaille"]), Libelle = (string)r["libelle"] });
    }

    /// <summary>A store.</summary>
    public class InfosMagasin
    {
        /// <summary>
        /// Same read as the product, against magasin. An unknown store throws with its number in
        /// the message.
        /// </summary>
        public static InfosMagasin CreateFromNo(TemplateObjet.Traitment Traitment, ListeConnexions Connexions, string No_Magasin) =>
            InfosProduit.Lire(Connexions, "SELECT no_magasin, libelle FROM magasin WHERE no_magasin = @no", No_Magasin, "Magasin {0} introuvable",
                r => new InfosMagasin { NoMagasin = Convert.ToString(r["no_magasin"]), Libelle = (string)r["libelle"] });

        public string NoMagasin = "";
        public string Libelle = "";
    }

    /// <summary>A client (membre).</summary>
    public class InfosClient
    {
        public string NoMembre = "";
        public string Nom = "";
        public string Prenom = "";
    }
}
