/*
 * Reads an Oracle schema's metadata from the data dictionary views and builds an in-memory model
 * of it: a schema holding tables, each with its columns, primary key, indexes and foreign-key
 * relations. ObtenerEsquema reads the current schema name, then CargarTablas makes two passes over
 * the requested tables. The first pass loads columns, key and indexes. The second loads relations,
 * because each relation is resolved against keys and indexes already in the model. Each loader
 * opens its own connection from the stored connection string and prints any exception message to
 * the console instead of throwing.
 */
using Oracle.ManagedDataAccess.Client;
using Dalrazo.EFGen.Modelos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Dalrazo.EFGen
{
    public class ScaffolderOracle
    {
        /// <summary>
        /// Shared by every query; each loader opens and disposes a new connection built from it.
        /// </summary>
        private string connectionString;

        public ScaffolderOracle(string connectionString)
        {
            this.connectionString = connectionString;
        }

        #region obtenerEsquema

        public Esquema ObtenerEsquema(IEnumerable<string> p_tablas)
        {
            Esquema esquema = new Esquema();

            using (OracleConnection connection = new OracleConnection(connectionString))
            {
                string query = $"SELECT sys_context('USERENV', 'CURRENT_SCHEMA') FROM dual";
                OracleCommand cmd = new OracleCommand(query);
                cmd.Connection = connection;
                // If opening or the query fails, the message is printed and Nombre is left unset,
                // but the tables are still loaded afterwards.
                try
                {
                    connection.Open();
                    esquema.Nombre = Convert.ToString(cmd.ExecuteScalar());
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }

            CargarTablas(esquema, p_tablas);
            return esquema;
        }

        #region tablas

        private void CargarTablas(Esquema p_esquema, IEnumerable<string> p_tablasNombres)
        {
            int n = 0;
            // Count enumerates the names once and the foreach enumerates them again, so the
            // sequence is walked twice.
            int t = p_tablasNombres.Count();

            foreach (string nombre in p_tablasNombres)
            {
                // The counter shows the tables finished before this one, so with five tables the
                // first line reads "[0 de 5 tablas cargadas]".
                Console.WriteLine($"[{n} de {t} tablas cargadas]");
                Tabla tabla = new Tabla();
                // The table joins the schema before its contents load, and its Esquema
                // back-reference is what CargarRelaciones uses to search the other tables.
                p_esquema.Tablas.Add(tabla);
                tabla.Esquema = p_esquema;
                tabla.Nombre = nombre;
                // The order matters: key, index and relation rows find their columns by name in
                // Columnas, and CargarIndices skips the index named like the key, so columns must
                // load first and the key before the indexes.
                CargarColumnas(tabla);
                CargarClave(tabla);
                CargarIndices(tabla);

                n++;

                // Adds a 50 ms pause per table in each pass; the erased line is the last one
                // written, which is the progress line or the blank line after a loader's warning.
                Thread.Sleep(50);
                ConsoleExtensions.ClearPrevLine();
            }

            // The second pass starts only once every table has its key and indexes, since a
            // foreign key may point at a table later in the list.
            n = 0;
            foreach (Tabla tabla in p_esquema.Tablas)
            {
                Console.WriteLine($"[{n} de {t} tablas relacionadas]");
                CargarRelaciones(tabla);

                n++;

                Thread.Sleep(50);
                ConsoleExtensions.ClearPrevLine();
            }
        }

        #region columnas de una tabla

        private void CargarColumnas(Tabla p_tabla)
        {
            using (OracleConnection connection = new OracleConnection(connectionString))
            {
                // all_tab_cols also lists hidden columns, which are flagged through Oculta. The
                // table name is bound as a parameter and compared exactly, so it must match the
                // name as stored in the dictionary.
                string query = $"select * from all_tab_cols where owner = user and table_name = :TableName ORDER BY segment_column_id";
                OracleCommand cmd = new OracleCommand(query);
                cmd.Connection = connection;
                cmd.Parameters.Add("TableName", p_tabla.Nombre);
                // data_default is a LONG column; this fetches up to 1000 characters of it with
                // each row, so GetString can read the default text.
                cmd.InitialLONGFetchSize = 1000;
                try
                {
                    connection.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Columna columna = new Columna();
                            p_tabla.Columnas.Add(columna);
                            columna.Tabla = p_tabla;
                            columna.Nombre = reader.GetString(reader.GetOrdinal("column_name"));
                            columna.Tipo = reader.GetString(reader.GetOrdinal("data_type"));
                            columna.Longitud = reader.GetInt32(reader.GetOrdinal("data_length"));
                            // Precision and scale are NULL for non-numeric types, and the
                            // properties then keep their defaults.
                            if (!reader.IsDBNull(reader.GetOrdinal("data_precision")))
                                columna.Precision = reader.GetInt32(reader.GetOrdinal("data_precision"));
                            if (!reader.IsDBNull(reader.GetOrdinal("data_scale")))
                                columna.Escala = reader.GetInt32(reader.GetOrdinal("data_scale"));

                            // The dictionary stores nullable as 'Y' or 'N', while hidden_column
                            // uses 'YES' or 'NO'.
                            columna.Nullable = reader.GetString(reader.GetOrdinal("nullable")) == "Y";
                            columna.ValorPorDefecto = reader.IsDBNull(reader.GetOrdinal("data_default")) ? null : reader.GetString(reader.GetOrdinal("data_default"));
                            columna.Oculta = reader.GetString(reader.GetOrdinal("hidden_column")) == "YES";
                        }
                    }
                }
                catch (Exception e)
                {
                    // Columns read before a failure stay in the table.
                    Console.WriteLine(e.Message);
                }
            }
        }

        #endregion

        #region clave primaria de una tabla

        private void CargarClave(Tabla p_tabla)
        {
            using (OracleConnection connection = new OracleConnection(connectionString))
            {
                // Constraint type 'P' returns one row per primary-key column, ordered by position,
                // so Clave.Columnas follow key order.
                string query = $"select c.*, m.* from all_constraints c join all_cons_columns m on c.constraint_name=m.constraint_name " +
                $" where c.owner = user and m.owner=user and constraint_type='P' and c.table_name = :TableName order by m.constraint_name, m.position";
                OracleCommand cmd = new OracleCommand(query);
                cmd.Connection = connection;
                cmd.Parameters.Add("TableName", p_tabla.Nombre);
                try
                {
                    connection.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string claveNombre = reader.GetString(reader.GetOrdinal("constraint_name"));
                            // The first row creates the key and later rows add columns to it,
                            // because a table has at most one primary key.
                            Clave clave = p_tabla.Clave;
                            if (clave == null)
                            {
                                clave = new Clave();
                                p_tabla.Clave = clave;
                                clave.Tabla = p_tabla;
                                clave.Nombre = claveNombre;
                            }

                            string columnaNombre = reader.GetString(reader.GetOrdinal("column_name"));
                            Columna columna = p_tabla.Columnas.Where(i => i.Nombre == columnaNombre).SingleOrDefault();
                            // A column that did not load gives a warning and leaves the key
                            // partial. The empty line after it is what ClearPrevLine in
                            // CargarTablas erases, so the warning stays on screen.
                            if (columna != null)
                            {
                                clave.Columnas.Add(columna);
                            }
                            else
                            {
                                Console.WriteLine($"Clave incompleta: '{claveNombre}' \t Falta  columna: '{columnaNombre}'");
                                Console.WriteLine("");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        #endregion

        #region indices de una tabla

        private void CargarIndices(Tabla p_tabla)
        {
            using (OracleConnection connection = new OracleConnection(connectionString))
            {
                // Rows come sorted by index name and then column position, so each index's rows
                // are adjacent and its columns stay in index order.
                string query = $"select * from all_indexes i1 join all_ind_columns c1 on c1.index_name = i1.index_name " +
                $"where i1.owner=user and c1.table_name = :TableName order by c1.index_name, c1.column_position";
                OracleCommand cmd = new OracleCommand(query);
                cmd.Connection = connection;
                cmd.Parameters.Add("TableName", p_tabla.Nombre);
                try
                {
                    connection.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string indiceNombre = reader.GetString(reader.GetOrdinal("index_name"));
                            // The index named like the primary key is the key's own index and is
                            // left out. With no key the name is null, so nothing is skipped.
                            if (indiceNombre == p_tabla.Clave?.Nombre)
                                continue;
                            // Looking up by name groups the rows of one index; uniqueness is read
                            // only from its first row.
                            Indice indice = p_tabla.Indices.Where(i => i.Nombre == indiceNombre).SingleOrDefault();
                            if (indice == null)
                            {
                                indice = new Indice();
                                p_tabla.Indices.Add(indice);
                                indice.Tabla = p_tabla;
                                indice.Nombre = indiceNombre;
                                // The uniqueness column holds 'UNIQUE' or 'NONUNIQUE'.
                                indice.Unica = reader.GetString(reader.GetOrdinal("uniqueness")) == "UNIQUE";
                            }

                            string columnaNombre = reader.GetString(reader.GetOrdinal("column_name"));
                            Columna columna = p_tabla.Columnas.Where(i => i.Nombre == columnaNombre).SingleOrDefault();
                            if (columna != null)
                            {
                                indice.Columnas.Add(columna);
                            }
                            else
                            {
                                Console.WriteLine($"Indice incompleto: '{indiceNombre}' \t Falta  columna: '{columnaNombre}'");
                                Console.WriteLine("");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        #endregion

        #region relaciones de una tabla

        private void CargarRelaciones(Tabla p_tabla)
        {
            using (OracleConnection connection = new OracleConnection(connectionString))
            {
                // Constraint type 'R' returns foreign keys, and r_constraint_name names the key or
                // unique constraint that each one references.
                string query = $"select c.*, m.* from all_constraints c join all_cons_columns m on c.constraint_name=m.constraint_name " +
                $" where c.owner = user and m.owner=user and constraint_type='R' and c.table_name = :TableName order by m.constraint_name, m.position";
                OracleCommand cmd = new OracleCommand(query);
                cmd.Connection = connection;
                cmd.Parameters.Add("TableName", p_tabla.Nombre);
                try
                {
                    connection.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string relacionNombre = reader.GetString(reader.GetOrdinal("constraint_name"));
                            Relacion relacion = p_tabla.Relaciones.Where(i => i.Nombre == relacionNombre).SingleOrDefault();
                            if (relacion == null)
                            {
                                var restriccionNombre = reader.GetString(reader.GetOrdinal("r_constraint_name"));
                                // Primary keys of all loaded tables are searched first, then all
                                // their indexes. For example, a foreign key referencing PK_PEDIDO
                                // finds the Clave of the table whose key has that name. A target
                                // table outside the requested list gives no match.
                                Restriccion restriccion = p_tabla.Esquema.Tablas.Select(t => t.Clave).Where(c => c?.Nombre == restriccionNombre).SingleOrDefault();
                                if (restriccion == null)
                                    restriccion = p_tabla.Esquema.Tablas.SelectMany(t => t.Indices).Where(c => c?.Nombre == restriccionNombre).SingleOrDefault();
                                if (restriccion == null)
                                {
                                    // Erases the line above, which is the progress line or the
                                    // blank line after an earlier warning, before writing this
                                    // warning.
                                    ConsoleExtensions.ClearPrevLine();
                                    Console.WriteLine($"Relacion imposible: '{relacionNombre}' \t Falta tabla con restriccion: '{restriccionNombre}'");
                                    Console.WriteLine("");
                                    // The relation is never added, so each later row of the same
                                    // constraint repeats the lookup and prints the warning again.
                                    continue;
                                }
                                relacion = new Relacion();
                                p_tabla.Relaciones.Add(relacion);
                                relacion.Tabla = p_tabla;
                                relacion.Nombre = relacionNombre;
                                relacion.RestriccionDestino = restriccion;
                                // Holds the delete rule text as the dictionary stores it, such as
                                // CASCADE or NO ACTION.
                                relacion.AccionDeEliminado = reader.GetString(reader.GetOrdinal("delete_rule"));
                                // Registers the relation on the referenced table too, so that
                                // table can reach the relations pointing at it.
                                relacion.RestriccionDestino.Tabla.RelacionesInversas.Add(relacion);
                            }


                            // Runs for every row, including the one that created the relation.
                            string columnaNombre = reader.GetString(reader.GetOrdinal("column_name"));
                            Columna columna = p_tabla.Columnas.Where(i => i.Nombre == columnaNombre).SingleOrDefault();
                            if (columna != null)
                            {
                                relacion.Columnas.Add(columna);
                            }
                            else
                            {
                                Console.WriteLine($"Relación incompleta: '{relacionNombre}' \t Falta  columna: '{columnaNombre}'");
                                Console.WriteLine("");
                            }
                        }
                    }

                    // A relation is one-to-one when its columns match the primary key or a unique
                    // index, compared by name regardless of order. With no primary key the
                    // comparison yields null, which counts as true. It is set once every row is
                    // read, when the relation's columns are complete.
                    foreach (Relacion relacion in p_tabla.Relaciones)
                        relacion.UnoAUno = p_tabla.Clave?.Columnas.OrderBy(c => c.Nombre).SequenceEqual(relacion.Columnas.OrderBy(c => c.Nombre)) != false ||
                            p_tabla.Indices.Any(i => i.Unica && i.Columnas.OrderBy(c => c.Nombre).SequenceEqual(relacion.Columnas.OrderBy(c => c.Nombre)));
                }
                catch (Exception e)
                {
                    // An exception during the read leaves the relations partial and skips the
                    // one-to-one pass above.
                    Console.WriteLine(e.Message);
                }
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
