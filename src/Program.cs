/*
 * Reads a JSON configuration file and loads the Oracle schema of the listed tables. It then writes
 * C# source files: one model class and one configuration class per table, plus a single context
 * class. The same JSON text is deserialized twice, once into input settings (connection string,
 * tables) and once into output settings (paths, namespaces, class names). Before generating,
 * relationships are checked column by column, and any mismatch is only logged. Every file goes
 * through GeneraFichero, which puts an MD5 hash of the body in the first line so later runs can
 * skip files that were edited by hand or have not changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using System.Text.Json;
using Dalrazo.EFGen.Configuraciones;
using Dalrazo.EFGen.Plantillas;
using Dalrazo.LineaDeComandos;

namespace Dalrazo.EFGen
{
    class Program
    {
        static void Main(string[] p_args)
        {
            // Option "c" is optional with a declared value of efgen.config.json; the null-or-empty
            // check below still supplies a default path if the result is empty.
            var argumentos = Argumentos.Tratar(p_args
                , Argumentos.String("c").Opcional().Valor("efgen.config.json").Descripcion("Fichero de configuracion.")
                );

            var rutaConfiguracion = (string)argumentos["c"];

            if (string.IsNullOrEmpty(rutaConfiguracion))
            {
                rutaConfiguracion = "./efgen.config.json";
                Console.WriteLine($"No se ha especificado fichero de configuración. Se usará \"{Path.GetFullPath(rutaConfiguracion)}\"");
            }

            string scfgSerializedString;

            try
            {
                // Only a missing file or directory is reported and ends the run; other read errors
                // propagate.
                scfgSerializedString = File.ReadAllText(rutaConfiguracion);
            }
            catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
            {
                Console.WriteLine($"\"{rutaConfiguracion}\" no existe.");
                return;
            }

            // Both deserializations read the same text with case-insensitive property names, so
            // one JSON document holds input and output settings side by side.
            var inputConfig = JsonSerializer.Deserialize<ConfiguracionDeEntrada>(scfgSerializedString
                , new JsonSerializerOptions()
                {
                    PropertyNameCaseInsensitive = true
                });

            var outputConfig = JsonSerializer.Deserialize<ConfiguracionDeSalida>(scfgSerializedString
                , new JsonSerializerOptions()
                {
                    PropertyNameCaseInsensitive = true
                });

            // Generation needs both a table list and a context class name; if either is missing, a
            // message is printed and nothing is written.
            if (inputConfig.Tablas == null)
            {
                Console.WriteLine("No se han indicado tablas para generar. Indica alguno en el archivo de configuración.");
            }
            else if (string.IsNullOrEmpty(outputConfig.Contexto?.NombreDeClase))
            {
                Console.WriteLine("No se han indicado un nombre de clase a generar para el contexto. Indícalo en el archivo de configuración.");
            }
            else
            {
                // Output folders are created before anything is written, so the later
                // File.WriteAllText calls find an existing directory.
                if (!Directory.Exists(outputConfig.Contexto.Ruta))
                    Directory.CreateDirectory(outputConfig.Contexto.Ruta);

                if (!Directory.Exists(outputConfig.Modelos.Ruta))
                    Directory.CreateDirectory(outputConfig.Modelos.Ruta);

                if (!Directory.Exists(outputConfig.Configuraciones.Ruta))
                    Directory.CreateDirectory(outputConfig.Configuraciones.Ruta);

                var scaff = new ScaffolderOracle(inputConfig.CadenaDeConexion);
                
                Console.WriteLine($"Cargando esquema de la base de datos...");
                var schema = scaff.ObtenerEsquema(inputConfig.Tablas);
                Console.WriteLine($"Esquema de la base de datos cargado!");

                Console.WriteLine($"Revisando relaciones del esquema...");
                foreach(var tableOrigen in schema.Tablas)
                {
                    foreach (var relation in tableOrigen.Relaciones)
                    {
                        // Origin and destination columns are paired by position, so the i-th
                        // foreign key column is compared with the i-th column of the referenced
                        // constraint. A difference in type, length, precision or scale is only
                        // printed, and generation continues.
                        for (int i = 0; i < relation.Columnas.Count; i++)
                        {
                            var columnaOrigen = relation.Columnas[i];
                            var columnaDestino = relation.RestriccionDestino.Columnas[i];

                            if (
                                columnaOrigen.Tipo != columnaDestino.Tipo
                                || columnaOrigen.Longitud != columnaDestino.Longitud
                                || columnaOrigen.Precision != columnaDestino.Precision
                                || columnaOrigen.Escala != columnaDestino.Escala)
                            {
                                Console.WriteLine($"Relación con inconsistencias: {relation.Nombre} => {relation.RestriccionDestino.Nombre} " +
                                    $"en columnas {columnaOrigen.Nombre} => {columnaDestino.Nombre} " +
                                    $"T:{columnaOrigen.Tipo}|{columnaDestino.Tipo}, L:{columnaOrigen.Longitud}|{columnaDestino.Longitud}, " +
                                    $"P:{columnaOrigen.Precision}|{columnaDestino.Precision}, S:{columnaOrigen.Escala}|{columnaDestino.Escala}");
                            }
                        }
                    }
                }
                Console.WriteLine($"Finalizada revisión de relaciones del esquema!");

                Console.WriteLine($"Generando modelos...");
                foreach (var table in schema.Tablas)
                {
                    var tt = new Modelo();
                    tt.Tabla = table;
                    tt.Namespace = outputConfig.Modelos.EspacioDeNombres;

                    string resul = tt.TransformText();

                    // The model file is named after the class; for example, a table whose
                    // NombreDeClase is "Cliente" writes Cliente.cs.
                    var ruta = Path.Combine(outputConfig.Modelos.Ruta, table.NombreDeClase + ".cs");

                    GeneraFichero(ruta, resul);
                }
                Console.WriteLine($"Finalizada generación de Modelos!");

                Console.WriteLine($"Generando configuraciones...");
                foreach (var table in schema.Tablas)
                {
                    var tt = new Configuracion();
                    tt.Tabla = table;
                    tt.Namespace = outputConfig.Configuraciones.EspacioDeNombres;
                    tt.ModelsNamespace = outputConfig.Modelos.EspacioDeNombres;

                    string resul = tt.TransformText();

                    // For the same "Cliente" table, the configuration goes to
                    // ConfiguracionDeCliente.cs in the configuration folder.
                    var ruta = Path.Combine(outputConfig.Configuraciones.Ruta, "ConfiguracionDe" + table.NombreDeClase + ".cs");

                    GeneraFichero(ruta, resul);
                }
                Console.WriteLine($"Finalizada generación de Configuraciones!");

                Console.WriteLine($"Generando contexto...");
                // The context receives the whole schema and all three namespaces, since it refers
                // to both models and configurations.
                var tc = new Context();
                tc.Esquema = schema;
                tc.NombreDeContexto = outputConfig.Contexto.NombreDeClase;
                tc.Namespace = outputConfig.Contexto.EspacioDeNombres;
                tc.ModelsNamespace = outputConfig.Modelos.EspacioDeNombres;
                tc.ConfigurationsNamespace = outputConfig.Configuraciones.EspacioDeNombres;

                string resulContext = tc.TransformText();

                var rutaContexto = Path.Combine(outputConfig.Contexto.Ruta, outputConfig.Contexto.NombreDeClase + ".cs");

                GeneraFichero(rutaContexto, resulContext);

                Console.WriteLine($"Finalizada generación de Contexto!");
            }
        }

        private static void GeneraFichero(string p_ruta, string p_contenido)
        {
            // Trailing line breaks, CRLF or LF, are removed because File.ReadAllLines drops them on
            // reread. Without this, the rejoined body would hash differently and every file would
            // look hand-edited. For example, "a\r\nb\r\n\n" becomes "a\r\nb".
            p_contenido = p_contenido.TrimEnd('\r', '\n');

            // Mixed line endings are normalized by splitting on the platform newline and on a bare
            // LF, then rejoining with the platform newline. This gives the same text that
            // File.ReadAllLines plus string.Join rebuild when the file is reread.
            var lines = p_contenido.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None);
            p_contenido = string.Join(Environment.NewLine, lines);

            // The hash covers only the body; the header line is added afterwards and is skipped
            // again when the file is reread.
            var hash = UtilidadesDeCadena.GeneraHashMd5(p_contenido);

            p_contenido = $"// {hash}" + Environment.NewLine + p_contenido;

            // The check uses the new body's hash, so an existing file is rewritten only when it is
            // still unedited but its content is outdated.
            if (!DebeRegenerarFichero(hash, p_ruta))
                return;

            File.WriteAllText(p_ruta, p_contenido);
            Console.WriteLine($"Generado: {p_ruta}");
        }

        /// <summary>
        /// Returns true when the file is missing, or when its stored hash still matches its body
        /// but differs from the new hash.
        /// </summary>
        private static bool DebeRegenerarFichero(string p_nuevoHashMd5, string p_fichero)
        {
            if (!File.Exists(p_fichero))
                return true;

            var oldLines = File.ReadAllLines(p_fichero);

            var primeraLinea = oldLines.FirstOrDefault();

            // A file that is empty or lacks the "// " header is left untouched.
            if (primeraLinea == null || !primeraLinea.StartsWith("// "))
                return false;

            // Removing the three characters "// " leaves the stored hash text.
            var hashViejo = primeraLinea.Remove(0, 3);

            // The body is rebuilt the way GeneraFichero hashed it: the remaining lines joined with
            // the platform newline.
            var oldLinesWithoutFirst = string.Join(Environment.NewLine, oldLines.Skip(1));

            var hashCorrecto = UtilidadesDeCadena.CompruebaHashMd5(oldLinesWithoutFirst, hashViejo);

            // A mismatch means the body changed after it was written, so the edited file is kept.
            if (!hashCorrecto)
            {
                Console.WriteLine($"NO se genera (modificado externamente): {p_fichero} ");
                return false;
            }

            // Identical hashes mean the generated content would be the same, so writing is
            // skipped.
            if (hashViejo == p_nuevoHashMd5)
            {
                Console.WriteLine($"NO se genera (es correcto): {p_fichero} ");
                return false;
            }
            return true;
        }
    }
}
