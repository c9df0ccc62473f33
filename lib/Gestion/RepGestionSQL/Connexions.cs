/*
 * Reads the PostgreSQL database outside a business context's transaction. ListeConnexions opens a
 * fresh connection on each Ouvrir. SQLDirectReader, given handlers through OnData, opens one of
 * these connections in Execute, binds its values and runs the query. It then hands the open
 * reader, wrapped in LecteurDonnees, to those handlers. LecteurDonnees converts each value to the
 * type asked for, so a handler can read a column as text or as a number whatever its database
 * type.
 */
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

        /// <summary>
        /// Each call opens a new connection. The caller owns it and must dispose it, as Execute
        /// does with its using.
        /// </summary>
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

        public delegate void PDatasTraitment(SQLDirectReader Reader, SQLReaderResult SqlDataResult);

        /// <summary>Reads the rows of the query once it has run.</summary>
        public event PDatasTraitment DatasTraitment;

        private TemplateObjet.Traitment _Source;

        /// <summary>
        /// Adds a handler and returns the same reader, so the call can be chained before Execute. A
        /// handler added twice runs twice.
        /// </summary>
        public SQLDirectReader OnData(PDatasTraitment Lecture)
        {
            DatasTraitment += Lecture;
            return this;
        }

        /// <summary>Stops the reading when the work it serves was cancelled.</summary>
        public override void CancelCheck()
        {
            // Before Execute has run there is no source, and the check does nothing.
            _Source?.CancelCheck();
        }

        /// <summary>Runs the query (values as @p0, @p1...) for the work Source, handing its rows to DatasTraitment.</summary>
        public void Execute(TemplateObjet.Traitment Source)
        {
            // Kept before the query runs, so CancelCheck reaches this work while the rows are
            // read.
            _Source = Source;
            using (var c = Connexions.Ouvrir())
            using (var cmd = new NpgsqlCommand(SQL, c))
            {
                // Value i is bound as p followed by i. With values 5 and "A", the SQL uses @p0 = 5
                // and @p1 = 'A'. A null value is sent as SQL NULL, and with no values the command
                // has no parameters.
                for (int i = 0; i < (Valeurs?.Length ?? 0); i++) cmd.Parameters.AddWithValue("p" + i, Valeurs[i] ?? System.DBNull.Value);
                // The handlers get the reader once, before any row, so they must call Read
                // themselves. They must not keep it, since the reader and the connection are
                // closed once they return. With no handler, the query still runs.
                using (var rd = cmd.ExecuteReader())
                    DatasTraitment?.Invoke(this, new SQLReaderResult(new LecteurDonnees(rd)));
            }
        }
    }
}

namespace RepGestionSQL
{
    /// <summary>The rows of a query, each value readable as text or as a number whatever its column type (bigint keys read as text...).</summary>
    public class LecteurDonnees : System.Data.IDataReader
    {
        readonly System.Data.IDataReader _R;
        public LecteurDonnees(System.Data.IDataReader Reader) { _R = Reader; }
        static System.Globalization.CultureInfo Inv => System.Globalization.CultureInfo.InvariantCulture;

        /// <summary>The value as text ("" for NULL).</summary>
        public string GetString(int i) => System.Convert.ToString(_R.GetValue(i), Inv);
        /// <summary>
        /// Convert rounds to the nearest even number, so a numeric 2.5 read with GetInt32 gives 2
        /// and 3.5 gives 4. A NULL makes these conversions throw, so test IsDBNull first.
        /// </summary>
        public int GetInt32(int i) => System.Convert.ToInt32(_R.GetValue(i), Inv);
        public long GetInt64(int i) => System.Convert.ToInt64(_R.GetValue(i), Inv);
        public short GetInt16(int i) => System.Convert.ToInt16(_R.GetValue(i), Inv);
        public decimal GetDecimal(int i) => System.Convert.ToDecimal(_R.GetValue(i), Inv);
        public double GetDouble(int i) => System.Convert.ToDouble(_R.GetValue(i), Inv);
        public float GetFloat(int i) => System.Convert.ToSingle(_R.GetValue(i), Inv);
        public bool GetBoolean(int i) => System.Convert.ToBoolean(_R.GetValue(i), Inv);

        /// <summary>
        /// The members from here on pass straight to the wrapped reader, so the indexers,
        /// GetDateTime and GetGuid keep its strict typing.
        /// </summary>
        public object this[int i] => _R[i];
        public object this[string name] => _R[name];
        public int Depth => _R.Depth;
        public bool IsClosed => _R.IsClosed;
        public int RecordsAffected => _R.RecordsAffected;
        public int FieldCount => _R.FieldCount;
        public void Close() => _R.Close();
        public void Dispose() => _R.Dispose();
        public System.Data.DataTable GetSchemaTable() => _R.GetSchemaTable();
        public bool NextResult() => _R.NextResult();
        public bool Read() => _R.Read();
        public byte GetByte(int i) => _R.GetByte(i);
        public long GetBytes(int i, long o, byte[] b, int bo, int l) => _R.GetBytes(i, o, b, bo, l);
        public char GetChar(int i) => _R.GetChar(i);
        public long GetChars(int i, long o, char[] b, int bo, int l) => _R.GetChars(i, o, b, bo, l);
        public System.Data.IDataReader GetData(int i) => _R.GetData(i);
        public string GetDataTypeName(int i) => _R.GetDataTypeName(i);
        public System.DateTime GetDateTime(int i) => _R.GetDateTime(i);
        public System.Type GetFieldType(int i) => _R.GetFieldType(i);
        public System.Guid GetGuid(int i) => _R.GetGuid(i);
        public string GetName(int i) => _R.GetName(i);
        public int GetOrdinal(string name) => _R.GetOrdinal(name);
        public object GetValue(int i) => _R.GetValue(i);
        public int GetValues(object[] v) => _R.GetValues(v);
        public bool IsDBNull(int i) => _R.IsDBNull(i);
    }
}
