using System;
using System.Collections.Generic;
using RepGestionBase;
using TemplateObjet.ParamsControl;

namespace ralrifen_Systeme
{
    /// <summary>
    /// Paramètres de l'utilisateur connecté : paramètres nommés (table parametre, nom/valeur),
    /// comportement local, profil et date limite de saisie.
    /// </summary>
    public class MetierParametre : IParamsValues
    {
        public Dictionary<string, string> Valeurs = new Dictionary<string, string>();
        public LocalComportement LocalComportement { get; set; } = new LocalComportement();
        public long No_Profil { get; set; } = 1;
        /// <summary>Aucune vente ne peut être saisie avant cette date (les clôtures la repoussent).</summary>
        public DateTime LimitDate { get; set; }
        public string Username { get; set; } = "";
        public string No_Magasin { get; set; } = "";

        public static MetierParametre LoadFromParametre(ContexteMetier ContexteMetier, long No_Profil)
        {
            var p = new MetierParametre { No_Profil = No_Profil };
            foreach (var r in ContexteMetier.SqlQueryRows("SELECT nom, valeur FROM parametre"))
                p.Valeurs[(string)r["nom"]] = (string)r["valeur"];
            if (p.Valeurs.TryGetValue("DateLimite", out var d)) p.LimitDate = DateTime.Parse(d, System.Globalization.CultureInfo.InvariantCulture);
            return p;
        }

        public bool GetBool(string Nom) => Valeurs.TryGetValue(Nom, out var v) && (v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase));
        public DateTime GetDateTime(string Nom) => Valeurs.TryGetValue(Nom, out var v) ? DateTime.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : DateTime.MinValue;

        /// <summary>Repousse la date limite de saisie et l'enregistre (une date plus tôt, d'un exercice clôturé après ses mois, la laisse).</summary>
        public void SetDateLimite(ContexteMetier ContexteMetier, DateTime Date)
        {
            if (Date <= LimitDate) return;
            LimitDate = Date;
            Valeurs["DateLimite"] = Date.ToString("yyyy-MM-dd");
            ContexteMetier.Execute("INSERT INTO parametre (nom, valeur) VALUES ('DateLimite', @v) ON CONFLICT (nom) DO UPDATE SET valeur = @v", new Dictionary<string, object> { { "v", Valeurs["DateLimite"] } });
        }
    }
}
