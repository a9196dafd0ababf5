// Stand-in for Oracle's client (Oracle.ManagedDataAccess.Client), not Oracle's code: only the
// members that efgen calls, each handed on to Npgsql. The connection string is Npgsql's, and the
// dictionary views that efgen's SQL reads come from stubs/oracle-diccionario.sql.
using System;
using System.Data.Common;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnection : IDisposable
    {
        internal NpgsqlConnection Conexion { get; }

        public OracleConnection(string p_cadenaDeConexion)
        {
            Conexion = new NpgsqlConnection(p_cadenaDeConexion);
        }

        public void Open()
        {
            Conexion.Open();
        }

        public void Dispose()
        {
            Conexion.Dispose();
        }
    }

    public class OracleCommand
    {
        private readonly NpgsqlCommand comando;

        public OracleCommand(string p_sql)
        {
            comando = new NpgsqlCommand(p_sql);
            Parameters = new OracleParameterCollection(comando.Parameters);
        }

        public OracleConnection Connection
        {
            set => comando.Connection = value.Conexion;
        }

        public OracleParameterCollection Parameters { get; }

        /// <summary>
        /// PostgreSQL returns text whole, so the fetch size of LONG columns changes nothing here.
        /// </summary>
        public int InitialLONGFetchSize { get; set; }

        public object ExecuteScalar()
        {
            return comando.ExecuteScalar();
        }

        public DbDataReader ExecuteReader()
        {
            return comando.ExecuteReader();
        }
    }

    public class OracleParameterCollection
    {
        private readonly NpgsqlParameterCollection parametros;

        internal OracleParameterCollection(NpgsqlParameterCollection p_parametros)
        {
            parametros = p_parametros;
        }

        /// <summary>
        /// Npgsql binds the value to ":nombre" in the SQL.
        /// </summary>
        public void Add(string p_nombre, object p_valor)
        {
            parametros.AddWithValue(p_nombre, p_valor);
        }
    }
}
