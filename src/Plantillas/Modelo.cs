/*
 * Builds the source of one table's partial entity class, with property types from TipoCSharp and
 * navigation names from NombreDeNavegacion and NombreDeNavegacionInversa. Those two naming methods
 * are public because Configuracion calls them for the same relations, which keeps its HasOne and
 * WithOne or WithMany lambdas in step with the properties written here. Both decide through
 * EsUnica on the same relation, so the two ends of a relation always use the same naming style.
 */
using System.Linq;
using System.Text;
using Dalrazo.EFGen.Modelos;

namespace Dalrazo.EFGen.Plantillas
{
    /// <summary>
    /// Writes a table's entity class: a property per visible column, a reference navigation per
    /// relation and an inverse navigation per relation that points at the table.
    /// </summary>
    public class Modelo
    {
        public Tabla Tabla { get; set; }
        public string Namespace { get; set; }

        public string TransformText()
        {
            var sb = new StringBuilder();
            sb.AppendLine("using System;");
            sb.AppendLine("using System.Collections.Generic;");
            sb.AppendLine();
            sb.AppendLine($"namespace {Namespace}");
            sb.AppendLine("{");
            sb.AppendLine($"    public partial class {Tabla.NombreDeClase}");
            sb.AppendLine("    {");
            foreach (var columna in Tabla.Columnas.Where(c => !c.Oculta))
                sb.AppendLine($"        public {TipoCSharp(columna)} {columna.Nombre.ComoNombreDeClase()} {{ get; set; }}");
            foreach (var relacion in Tabla.Relaciones)
                sb.AppendLine($"        public virtual {relacion.RestriccionDestino.Tabla.NombreDeClase} {NombreDeNavegacion(relacion)} {{ get; set; }}");
            foreach (var relacion in Tabla.RelacionesInversas)
            {
                // For an inverse relation, Tabla is the relation's source table, so its class is
                // this navigation's type.
                var clase = relacion.Tabla.NombreDeClase;
                // One-to-one gives a single reference; otherwise a collection, started as an empty
                // List so a new entity never holds null there.
                sb.AppendLine(relacion.UnoAUno
                    ? $"        public virtual {clase} {NombreDeNavegacionInversa(relacion)} {{ get; set; }}"
                    : $"        public virtual ICollection<{clase}> {NombreDeNavegacionInversa(relacion)} {{ get; set; }} = new List<{clase}>();");
            }
            sb.AppendLine("    }");
            sb.AppendLine("}");
            return sb.ToString();
        }

        /// <summary>
        /// The target's class name, or the constraint's name when the table refers to itself or
        /// when more than one relation joins the same two tables, so navigation names stay unique.
        /// </summary>
        public static string NombreDeNavegacion(Relacion p_relacion)
        {
            return EsUnica(p_relacion) ? p_relacion.RestriccionDestino.Tabla.NombreDeClase : p_relacion.Nombre.ComoNombreDeClase();
        }

        public static string NombreDeNavegacionInversa(Relacion p_relacion)
        {
            return EsUnica(p_relacion) ? p_relacion.Tabla.NombreDeClase : p_relacion.Nombre.ComoNombreDeClase() + "Inversa";
        }

        /// <summary>
        /// Counts, from the source table's side, the relations in either direction between source
        /// and target; a table with fk_a and fk_b both pointing at one target counts 2, so both
        /// navigations take constraint names. A self-relation is never unique, since both its
        /// navigations would share one class name.
        /// </summary>
        private static bool EsUnica(Relacion p_relacion)
        {
            var origen = p_relacion.Tabla;
            var destino = p_relacion.RestriccionDestino.Tabla;
            return origen != destino && origen.Relaciones.Concat(origen.RelacionesInversas)
                .Count(r => r.Tabla == destino || r.RestriccionDestino.Tabla == destino) == 1;
        }

        private static string TipoCSharp(Columna p_columna)
        {
            // NUMBER with scale 0 maps by precision: up to 9 gives int, 10 to 18 long, more
            // decimal, so precision 10 gives long. NUMBER without precision or with a nonzero or
            // null scale is decimal; any type name starting with TIMESTAMP is DateTime, and
            // unlisted types are string.
            var tipo = p_columna.Tipo switch
            {
                "NUMBER" when p_columna.Precision != null && p_columna.Escala == 0 =>
                    p_columna.Precision <= 9 ? "int" : p_columna.Precision <= 18 ? "long" : "decimal",
                "NUMBER" => "decimal",
                "FLOAT" or "BINARY_DOUBLE" => "double",
                "DATE" => "DateTime",
                var t when t.StartsWith("TIMESTAMP") => "DateTime",
                "BLOB" or "RAW" => "byte[]",
                _ => "string",
            };
            // The "?" goes only on value types; string and byte[] can already hold null.
            return p_columna.Nullable && tipo != "string" && tipo != "byte[]" ? tipo + "?" : tipo;
        }
    }
}
