/*
 * Builds the source of a partial DbContext subclass named NombreDeContexto, whose constructor
 * hands its typed options to the base class. Every table of Esquema gets a DbSet named after its
 * class and an ApplyConfiguration call for ConfiguracionDe plus that class name, the class
 * Configuracion writes. Both writers must therefore run for the same tables, and
 * ConfigurationsNamespace must match the namespace given to Configuracion. All properties must be
 * set before TransformText.
 */
using System.Text;
using Dalrazo.EFGen.Modelos;

namespace Dalrazo.EFGen.Plantillas
{
    /// <summary>
    /// Writes the DbContext: a DbSet per table, and the schema and each table's configuration
    /// applied in OnModelCreating.
    /// </summary>
    public class Context
    {
        public Esquema Esquema { get; set; }
        public string NombreDeContexto { get; set; }
        public string Namespace { get; set; }
        public string ModelsNamespace { get; set; }
        public string ConfigurationsNamespace { get; set; }

        public string TransformText()
        {
            var sb = new StringBuilder();
            sb.AppendLine("using Microsoft.EntityFrameworkCore;");
            sb.AppendLine($"using {ModelsNamespace};");
            sb.AppendLine($"using {ConfigurationsNamespace};");
            sb.AppendLine();
            sb.AppendLine($"namespace {Namespace}");
            sb.AppendLine("{");
            sb.AppendLine($"    public partial class {NombreDeContexto} : DbContext");
            sb.AppendLine("    {");
            sb.AppendLine($"        public {NombreDeContexto}(DbContextOptions<{NombreDeContexto}> options)");
            sb.AppendLine("            : base(options)");
            sb.AppendLine("        {");
            sb.AppendLine("        }");
            sb.AppendLine();
            // DbSet properties follow the order of Esquema.Tablas, and each is named exactly like
            // its entity class.
            foreach (var tabla in Esquema.Tablas)
                sb.AppendLine($"        public virtual DbSet<{tabla.NombreDeClase}> {tabla.NombreDeClase} {{ get; set; }}");
            sb.AppendLine();
            sb.AppendLine("        protected override void OnModelCreating(ModelBuilder modelBuilder)");
            sb.AppendLine("        {");
            // Configuracion's ToTable passes no schema, so each table is mapped into this escaped
            // default schema.
            sb.AppendLine($"            modelBuilder.HasDefaultSchema(\"{Esquema.Nombre.EscapeForCSharp()}\");");
            foreach (var tabla in Esquema.Tablas)
                sb.AppendLine($"            modelBuilder.ApplyConfiguration(new ConfiguracionDe{tabla.NombreDeClase}());");
            sb.AppendLine("        }");
            sb.AppendLine("    }");
            sb.AppendLine("}");
            return sb.ToString();
        }
    }
}
