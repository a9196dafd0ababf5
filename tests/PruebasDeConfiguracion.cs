/*
 * xUnit tests of efgen's command line and settings handling, each running efgen as a separate
 * process in its own new temporary directory. They check the printed messages, the exit code and
 * that no generated file or folder appears, with no database involved.
 */
using System.IO;
using Xunit;

namespace Dalrazo.EFGen.Tests
{
    /// <summary>
    /// Command line and settings: each ends with a message before any database is read.
    /// </summary>
    public class PruebasDeConfiguracion
    {
        /// <summary>
        /// xUnit makes a new instance per test, so every test starts from an empty directory.
        /// </summary>
        private readonly string directorio = Directory.CreateTempSubdirectory("efgen").FullName;

        [Theory]
        [InlineData("noexiste.json")]
        [InlineData("nocarpeta/noexiste.json")]
        public void FicheroDeConfiguracionInexistente(string p_fichero)
        {
            var (codigo, salida) = Efgen.Ejecutar(directorio, "-c", p_fichero);

            // A missing file is reported without an error exit, and the name is echoed as given,
            // relative path included.
            Assert.Equal(0, codigo);
            Assert.Contains($"\"{p_fichero}\" no existe.", salida);
        }

        [Fact]
        public void SinArgumentosLeeElFicheroDelDirectorioYSinTablasNoGenera()
        {
            // Only a context name is set, so the run must stop at the missing table list with no
            // .cs file written anywhere below.
            File.WriteAllText(Path.Combine(directorio, "efgen.config.json"), "{ \"Contexto\": { \"NombreDeClase\": \"C\" } }");

            var (_, salida) = Efgen.Ejecutar(directorio);

            Assert.Contains("No se han indicado tablas para generar.", salida);
            Assert.Empty(Directory.GetFileSystemEntries(directorio, "*.cs", SearchOption.AllDirectories));
        }

        [Theory]
        [InlineData("{ \"tablas\": [ \"t\" ], \"contexto\": { \"ruta\": \"salida\" } }")]
        [InlineData("{ \"tablas\": [ \"t\" ] }")]
        public void SinNombreDeContextoNoGenera(string p_configuracion)
        {
            File.WriteAllText(Path.Combine(directorio, "c.json"), p_configuracion);

            var (_, salida) = Efgen.Ejecutar(directorio, "-c", "c.json");

            Assert.Contains("No se han indicado un nombre de clase a generar para el contexto.", salida);
            // Even with a configured path, the "salida" folder must not be created.
            Assert.False(Directory.Exists(Path.Combine(directorio, "salida")));
        }

        [Fact]
        public void ValorVacioUsaElFicheroDelDirectorio()
        {
            var (_, salida) = Efgen.Ejecutar(directorio, "-c", "");

            // An empty -c value falls back to efgen.config.json: the notice shows its full path,
            // the missing-file message its relative form.
            Assert.Contains($"No se ha especificado fichero de configuración. Se usará \"{Path.Combine(directorio, "efgen.config.json")}\"", salida);
            Assert.Contains("\"./efgen.config.json\" no existe.", salida);
        }

        [Theory]
        [InlineData("Opción desconocida: -x", "-x", "a.json")]
        [InlineData("Falta el valor de -c", "-c")]
        public void ArgumentoIncorrectoMuestraElUso(string p_error, params string[] p_args)
        {
            // xUnit passes the values after the first as p_args; "-x" is rejected before its value
            // is looked at, and a lone "-c" has no value after it.
            var (codigo, salida) = Efgen.Ejecutar(directorio, p_args);

            Assert.Equal(1, codigo);
            Assert.Contains(p_error, salida);
            // The usage line shows the program name, the optional -c in brackets, its description
            // and its default.
            Assert.Contains("Uso: efgen [-c <Fichero de configuracion.>] (por defecto: efgen.config.json)", salida);
        }
    }
}
