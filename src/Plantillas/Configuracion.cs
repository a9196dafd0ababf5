/*
 * Turns one Tabla into the source of an Entity Framework Core configuration class named
 * ConfiguracionDe plus the table's class name, which is the name Context applies in
 * OnModelCreating. TransformText gathers whole builder statements into a list: the table, the key,
 * each visible column, each index and each relation. It then joins them; Sentencia, Literal,
 * Lambda and TipoDeColumna shape the pieces. Property names come from the same ComoNombreDeClase
 * rule as Modelo's, and navigation names from Modelo's shared methods, so the lambdas name members
 * the entity class has. Tabla, Namespace and ModelsNamespace must be set before TransformText is
 * called.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dalrazo.EFGen.Modelos;

namespace Dalrazo.EFGen.Plantillas
{
    /// <summary>
    /// Writes a table's IEntityTypeConfiguration: table, key, columns, indexes and relations.
    /// </summary>
    public class Configuracion
    {
        public Tabla Tabla { get; set; }
        public string Namespace { get; set; }
        public string ModelsNamespace { get; set; }

        public string TransformText()
        {
            var clase = Tabla.NombreDeClase;
            var sb = new StringBuilder();
            sb.AppendLine("using Microsoft.EntityFrameworkCore;");
            sb.AppendLine("using Microsoft.EntityFrameworkCore.Metadata.Builders;");
            sb.AppendLine($"using {ModelsNamespace};");
            sb.AppendLine();
            sb.AppendLine($"namespace {Namespace}");
            sb.AppendLine("{");
            sb.AppendLine($"    public class ConfiguracionDe{clase} : IEntityTypeConfiguration<{clase}>");
            sb.AppendLine("    {");
            sb.AppendLine($"        public void Configure(EntityTypeBuilder<{clase}> builder)");
            sb.AppendLine("        {");

            var sentencias = new List<string>();
            sentencias.Add(Sentencia($"ToTable({Literal(Tabla.Nombre)})"));
            // Without a key the entity is configured as keyless; otherwise the key's columns and
            // constraint name are both written.
            if (Tabla.Clave == null)
                sentencias.Add(Sentencia("HasNoKey()"));
            else
                sentencias.Add(Sentencia($"HasKey({Lambda("e", Tabla.Clave.Columnas)})", $"HasName({Literal(Tabla.Clave.Nombre)})"));

            // Hidden columns are skipped here as in Modelo, so every Property lambda names a
            // property the entity has.
            foreach (var columna in Tabla.Columnas.Where(c => !c.Oculta))
            {
                var llamadas = new List<string>
                {
                    $"Property(e => e.{columna.Nombre.ComoNombreDeClase()})",
                    $"HasColumnName({Literal(columna.Nombre)})",
                    $"HasColumnType({Literal(TipoDeColumna(columna))})"
                };
                // Not-null columns add IsRequired(); nullable ones add nothing.
                if (!columna.Nullable)
                    llamadas.Add("IsRequired()");
                // A null default adds nothing; any other text becomes HasDefaultValueSql, escaped
                // as a C# literal.
                if (columna.ValorPorDefecto != null)
                    llamadas.Add($"HasDefaultValueSql({Literal(columna.ValorPorDefecto)})");
                sentencias.Add(Sentencia(llamadas.ToArray()));
            }

            // Every index gets its database name, and IsUnique() is appended last only for unique
            // ones.
            foreach (var indice in Tabla.Indices)
            {
                var llamadas = new List<string> { $"HasIndex({Lambda("e", indice.Columnas)})", $"HasDatabaseName({Literal(indice.Nombre)})" };
                if (indice.Unica)
                    llamadas.Add("IsUnique()");
                sentencias.Add(Sentencia(llamadas.ToArray()));
            }

            foreach (var relacion in Tabla.Relaciones)
            {
                // Computed once, since the inverse name goes into either WithOne or WithMany.
                var inversa = Modelo.NombreDeNavegacionInversa(relacion);
                // A one-to-one relation names each end's type, since either could hold the key.
                var tipoOrigen = relacion.UnoAUno ? $"<{clase}>" : "";
                var tipoDestino = relacion.UnoAUno ? $"<{relacion.RestriccionDestino.Tabla.NombreDeClase}>" : "";
                // Only CASCADE and SET NULL are matched by text; any other action, null included,
                // becomes ClientSetNull.
                var borrado = relacion.AccionDeEliminado switch
                {
                    "CASCADE" => "Cascade",
                    "SET NULL" => "SetNull",
                    _ => "ClientSetNull",
                };
                // Links this table's foreign key columns (e) to the target restriction's columns
                // (d), with both navigation names taken from Modelo so the two generated files
                // agree.
                sentencias.Add(Sentencia(
                    $"HasOne(e => e.{Modelo.NombreDeNavegacion(relacion)})",
                    relacion.UnoAUno ? $"WithOne(d => d.{inversa})" : $"WithMany(d => d.{inversa})",
                    $"HasForeignKey{tipoOrigen}({Lambda("e", relacion.Columnas)})",
                    $"HasPrincipalKey{tipoDestino}({Lambda("d", relacion.RestriccionDestino.Columnas)})",
                    $"HasConstraintName({Literal(relacion.Nombre)})",
                    $"OnDelete(DeleteBehavior.{borrado})"));
            }

            // Joining with "\n\n" leaves an empty line between statements but none after the last.
            sb.AppendLine(string.Join("\n\n", sentencias));
            sb.AppendLine("        }");
            sb.AppendLine("    }");
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <summary>
        /// One "builder.A().B()..." statement with each call on its own line.
        /// </summary>
        private static string Sentencia(params string[] p_llamadas)
        {
            // The first call follows "builder." and each later call starts a new, deeper-indented
            // line with a leading dot; ("A()", "B()") gives "builder.A()" then ".B()" on the next
            // line, closed by a semicolon.
            return "            builder." + string.Join("\n                .", p_llamadas) + ";";
        }

        private static string Literal(string p_texto)
        {
            // Escaping first keeps text holding quotes, such as a default expression, inside one
            // C# string literal.
            return "\"" + p_texto.EscapeForCSharp() + "\"";
        }

        /// <summary>
        /// "e => e.Id" for one column, "e => new { e.A, e.B }" for several.
        /// </summary>
        private static string Lambda(string p_variable, List<Columna> p_columnas)
        {
            // Property names come from the column names through ComoNombreDeClase, the same rule
            // Modelo uses.
            var propiedades = p_columnas.Select(c => $"{p_variable}.{c.Nombre.ComoNombreDeClase()}").ToList();
            return propiedades.Count == 1
                ? $"{p_variable} => {propiedades[0]}"
                : $"{p_variable} => new {{ {string.Join(", ", propiedades)} }}";
        }

        /// <summary>
        /// The column's type with its precision and scale, or with its length for character and
        /// raw types: "NUMBER(10,2)", "VARCHAR2(50)", "DATE".
        /// </summary>
        private static string TipoDeColumna(Columna p_columna)
        {
            // Precision is checked first, so a typed precision always wins over the length;
            // precision 10 with a null scale gives "NUMBER(10)".
            if (p_columna.Precision != null)
                return p_columna.Escala == null ? $"{p_columna.Tipo}({p_columna.Precision})" : $"{p_columna.Tipo}({p_columna.Precision},{p_columna.Escala})";
            // Only these five type names carry a length; any other type without precision is
            // written bare.
            if (new[] { "CHAR", "VARCHAR2", "NCHAR", "NVARCHAR2", "RAW" }.Contains(p_columna.Tipo))
                return $"{p_columna.Tipo}({p_columna.Longitud})";
            return p_columna.Tipo;
        }
    }
}
