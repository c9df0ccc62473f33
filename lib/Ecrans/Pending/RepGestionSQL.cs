// TEMPORARY (until lib/Gestion lands on main): the database access the screens use.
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

        public delegate void PDatasTraitment(SQLDirectReader Reader, RepGestionBase.SQLReaderResult SqlDataResult);

        /// <summary>Reads the rows of the query once it has run.</summary>
        public event PDatasTraitment DatasTraitment;

        private DesignProgress.Traitment _Source;

        public SQLDirectReader OnData(PDatasTraitment Lecture)
        {
            DatasTraitment += Lecture;
            return this;
        }

        /// <summary>Stops the reading when the work it serves was cancelled.</summary>
        public void CancelCheck()
        {
            _Source?.CancelCheck();
        }

        /// <summary>Runs the query (values as @p0, @p1...) for the work Source, handing its rows to DatasTraitment.</summary>
        public void Execute(TemplateObjet.Traitment Source)
        {
            _Source = Source as DesignProgress.Traitment;
            using (var c = (Connexions ?? LienSGBDM.SGBDM.ListeConnexions).Ouvrir())
            using (var cmd = new NpgsqlCommand(SQL, c))
            {
                for (int i = 0; i < (Valeurs?.Length ?? 0); i++) cmd.Parameters.AddWithValue("p" + i, Valeurs[i] ?? System.DBNull.Value);
                using (var rd = cmd.ExecuteReader())
                    DatasTraitment?.Invoke(this, new RepGestionBase.SQLReaderResult(rd));
            }
        }
    }
}
