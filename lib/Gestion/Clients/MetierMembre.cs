// The client (membre) of ralrifen_Clients as 006 reads and saves it.
namespace ralrifen_Clients
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RepGestionBase;
    using RepMetier;

    /// <summary>A client (membre): name, first name, phone; saved in one statement.</summary>
    public class MetierMembre : CMetier
    {
        /// <summary>Error code of a client without a name.</summary>
        public const int NomVide = 150994945;

        private int _NoMembre;
        public string Nom = "";
        public string Prenom = "";
        public string Telephone = "";

        public static MetierMembre LoadFromMembre(ContexteMetier ContexteMetier, string NoMembre)
        {
            var r = ContexteMetier.SqlQueryRows("SELECT no_membre, nom, prenom, telephone FROM membre WHERE no_membre = @no", new Dictionary<string, object> { { "no", Convert.ToInt32(NoMembre) } }).FirstOrDefault();
            if (r == null) throw new Exception(LoadResources.LoadPack.StringFormat("Client {0} introuvable", NoMembre));
            return new MetierMembre { _NoMembre = Convert.ToInt32(r["no_membre"]), Nom = (string)r["nom"], Prenom = (string)r["prenom"], Telephone = (string)r["telephone"] };
        }

        public override List<int> ListCheckData(ContexteMetier ContexteMetier)
        {
            var e = new List<int>();
            if (string.IsNullOrWhiteSpace(Nom)) e.Add(NomVide);
            return e;
        }

        public override void Sauvegarde(ContexteMetier ctx, bool Reload = false)
        {
            var v = new Dictionary<string, object> { { "no", _NoMembre }, { "nom", Nom.Trim() }, { "prenom", Prenom.Trim() }, { "tel", Telephone.Trim() } };
            if (_NoMembre == 0)
                _NoMembre = Convert.ToInt32(ctx.Execute("INSERT INTO membre (nom, prenom, telephone) VALUES (@nom, @prenom, @tel) RETURNING no_membre", v));
            else
                ctx.Execute("UPDATE membre SET nom = @nom, prenom = @prenom, telephone = @tel WHERE no_membre = @no", v);
        }

        /// <summary>The client reads and writes its own row: no table of the framework.</summary>
        protected override TClassTable[] NewClass(TClassTable Parent, ContexteCMetier ContexteCMetier) { return new TClassTable[0]; }

        /// <summary>The client's number, as text.</summary>
        public override object GetReference() { return _NoMembre == 0 ? null : _NoMembre.ToString(); }
    }
}
