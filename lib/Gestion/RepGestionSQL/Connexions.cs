using Npgsql;

namespace RepGestionSQL
{
    /// <summary>Connections to the program's PostgreSQL database.</summary>
    public class ListeConnexions
    {
        public string ConnectionString;

        public ListeConnexions(string ConnectionString)
        {
            this.ConnectionString = ConnectionString;
        }

        public NpgsqlConnection Ouvrir()
        {
            var c = new NpgsqlConnection(ConnectionString);
            c.Open();
            return c;
        }
    }

    /// <summary>A reading of the database (a query on a connection list), handed to the loaders.</summary>
    public class SQLDirectReader : TemplateObjet.Traitment
    {
        public ListeConnexions Connexions;
        public string SQL;
        public object[] Valeurs;

        public SQLDirectReader(ListeConnexions Connexions, string SQL, params object[] Valeurs)
        {
            this.Connexions = Connexions;
            this.SQL = SQL;
            this.Valeurs = Valeurs;
        }
    }
}
