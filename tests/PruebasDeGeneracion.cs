/*
 * End-to-end tests that load the example schema into PostgreSQL, run efgen with the shipped
 * configuration from a new temporary directory and read the files written under its salida folder.
 * They check generated types, navigation names and fluent calls, and the reports for relations
 * that cannot be built or whose columns disagree. They also check that a second run rewrites only
 * what changed and leaves edited files alone.
 */
using System.IO;
using Xunit;

namespace Dalrazo.EFGen.Tests
{
    /// <summary>
    /// efgen on the example schema (stubs/ejemplo.sql) in the Oracle stand-in. The tests share
    /// the database's efgen schema, so they run one after another in this class.
    /// </summary>
    public class PruebasDeGeneracion
    {
        /// <summary>
        /// New per test, so each run writes into an empty directory.
        /// </summary>
        private readonly string directorio = Directory.CreateTempSubdirectory("efgen").FullName;
        private readonly string configuracion = Path.Combine(Efgen.Directorio, "efgen.config.json");

        public PruebasDeGeneracion()
        {
            // Runs before every test, so one test's schema changes never reach the next.
            Efgen.CargarEsquema(File.ReadAllText(Path.Combine(Efgen.Directorio, "ejemplo.sql")));
        }

        private string Leer(string p_fichero)
        {
            // Generated files are expected under salida inside the test's directory.
            return File.ReadAllText(Path.Combine(directorio, "salida", p_fichero));
        }

        [Fact]
        public void GeneraModelosConfiguracionesYContexto()
        {
            var (codigo, salida) = Efgen.Ejecutar(directorio, "-c", configuracion);

            Assert.Equal(0, codigo);
            Assert.Contains("Generado: salida/Modelos/LineasPedido.cs", salida);
            var clientes = Leer("Modelos/Clientes.cs");
            // The file must open with "// " and 32 lowercase hex digits on its own line, then the
            // code.
            Assert.Matches("^// [0-9a-f]{32}\nusing System;", clientes);
            Assert.Contains("public partial class Clientes", clientes);
            // Expected types follow TipoCSharp: nullable numbers and dates carry "?", byte[] never
            // does.
            Assert.Contains("public int Id { get; set; }", clientes);
            Assert.Contains("public DateTime? Alta { get; set; }", clientes);
            Assert.Contains("public decimal? Saldo { get; set; }", clientes);
            Assert.Contains("public decimal? Puntos { get; set; }", clientes);
            Assert.Contains("public byte[] Foto { get; set; }", clientes);
            Assert.Contains("public virtual ClientesDetalle ClientesDetalle { get; set; }", clientes);
            // Constraint-named navigations are expected where EsUnica fails: between pedidos and
            // clientes, and on the self-relation of clientes, whose inverse adds Inversa.
            Assert.Contains("public virtual ICollection<Pedidos> FkPedidosNifInversa { get; set; }", clientes);
            Assert.Contains("public virtual Clientes FkClientesRecomendado { get; set; }", clientes);
            Assert.Contains("public virtual ICollection<Clientes> FkClientesRecomendadoInversa { get; set; }", clientes);
            var lineas = Leer("Modelos/LineasPedido.cs");
            // IdPedido is expected as long, not int or decimal.
            Assert.Contains("public long IdPedido { get; set; }", lineas);
            Assert.Contains("public virtual Pedidos Pedidos { get; set; }", lineas);

            var configuracionDeClientes = Leer("Configuraciones/ConfiguracionDeClientes.cs");
            // The default expression's double quotes must appear escaped inside the generated
            // literal.
            Assert.Contains("HasDefaultValueSql(\"'sin \\\"nombre\\\"'::character varying\")", configuracionDeClientes);
            // Each call of the chain sits on its own line, as Sentencia writes it, with IsUnique()
            // last.
            Assert.Contains("builder.HasIndex(e => e.Nif)\n                .HasDatabaseName(\"ux_clientes_nif\")\n                .IsUnique();", configuracionDeClientes);
            Assert.Contains("builder.HasKey(e => new { e.IdPedido, e.Linea })\n                .HasName(\"pk_lineas_pedido\");", Leer("Configuraciones/ConfiguracionDeLineasPedido.cs"));
            // A one-to-one relation names both entity types in HasForeignKey and HasPrincipalKey.
            Assert.Contains(".WithOne(d => d.ClientesDetalle)\n                .HasForeignKey<ClientesDetalle>(e => e.IdCliente)\n                .HasPrincipalKey<Clientes>(d => d.Id)",
                Leer("Configuraciones/ConfiguracionDeClientesDetalle.cs"));
            var pedidos = Leer("Configuraciones/ConfiguracionDePedidos.cs");
            Assert.Contains(".WithMany(d => d.FkPedidosNifInversa)\n                .HasForeignKey(e => e.NifCliente)\n                .HasPrincipalKey(d => d.Nif)", pedidos);
            // A SET NULL delete action maps to DeleteBehavior.SetNull.
            Assert.Contains(".HasConstraintName(\"fk_pedidos_cliente\")\n                .OnDelete(DeleteBehavior.SetNull);", pedidos);

            var contexto = Leer("TiendaContext.cs");
            Assert.Contains("public virtual DbSet<LineasPedido> LineasPedido { get; set; }", contexto);
            // The schema loaded by CargarEsquema becomes the context's default schema.
            Assert.Contains("modelBuilder.HasDefaultSchema(\"efgen\");", contexto);
            Assert.Contains("modelBuilder.ApplyConfiguration(new ConfiguracionDeClientesDetalle());", contexto);
        }

        [Fact]
        public void InformaDeRelacionesImposiblesEInconsistentes()
        {
            var (_, salida) = Efgen.Ejecutar(directorio, "-c", configuracion);

            // A relation whose target restriction's table is absent is reported and gets no
            // navigation.
            Assert.Contains("Relacion imposible: 'fk_clientes_pais' \t Falta tabla con restriccion: 'pk_paises'", salida);
            // The report lists four values for each end of the column pair; here only P differs,
            // 10 against 12.
            Assert.Contains("Relación con inconsistencias: fk_lineas_pedido => pk_pedidos en columnas id_pedido => id T:NUMBER|NUMBER, L:22|22, P:10|12, S:0|0", salida);
            Assert.DoesNotContain("FkClientesPais", Leer("Modelos/Clientes.cs"));
        }

        [Fact]
        public void RegeneraSoloLoQueCambiaYNoLoEditadoAMano()
        {
            // The first run creates the files that the second one compares against.
            Efgen.Ejecutar(directorio, "-c", configuracion);

            var (_, salida) = Efgen.Ejecutar(directorio, "-c", configuracion);
            // n occurrences split the text into n + 1 parts, so nine files must be reported
            // unchanged and none written.
            Assert.Equal(9, salida.Split("NO se genera (es correcto)").Length - 1);
            Assert.DoesNotContain("Generado", salida);

            var clientes = Path.Combine(directorio, "salida/Modelos/Clientes.cs");
            // Clientes.cs is edited after generation, and Pedidos.cs is replaced by text with no
            // generated first line.
            File.AppendAllText(clientes, "\n// a mano");
            var pedidos = Path.Combine(directorio, "salida/Modelos/Pedidos.cs");
            File.WriteAllText(pedidos, "public partial class Pedidos { }");
            // The alter statements run after the example script in the same psql command, adding
            // one column to each of three tables.
            Efgen.CargarEsquema(File.ReadAllText(Path.Combine(Efgen.Directorio, "ejemplo.sql"))
                + "alter table clientes add column web varchar(80); alter table pedidos add column total numeric(10, 2);"
                + "alter table lineas_pedido add column precio numeric(10, 2);");

            (_, salida) = Efgen.Ejecutar(directorio, "-c", configuracion);
            // An edited file is reported and kept as written, even though its table gained a
            // column.
            Assert.Contains("NO se genera (modificado externamente): salida/Modelos/Clientes.cs", salida);
            Assert.EndsWith("\n// a mano", File.ReadAllText(clientes));
            // A file without the generated first line is passed over silently and keeps its
            // content.
            Assert.DoesNotContain("Modelos/Pedidos.cs", salida);
            Assert.Equal("public partial class Pedidos { }", File.ReadAllText(pedidos));
            Assert.Contains("Generado: salida/Modelos/LineasPedido.cs", salida);
            // The new column must appear in the regenerated LineasPedido as a nullable decimal.
            Assert.Contains("public decimal? Precio { get; set; }", Leer("Modelos/LineasPedido.cs"));
        }
    }
}
