/*
 * Helpers that start the built efgen through dotnet, or psql, as child processes and return their
 * exit code with everything they print. Ejecutar takes the directory the tests use as efgen's
 * current directory. CargarEsquema empties and rebuilds the efgen schema of the local database,
 * and fails the calling test if psql does not exit with 0.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Dalrazo.EFGen.Tests
{
    /// <summary>
    /// Runs the built efgen, and psql on the stand-in's database, as a user does.
    /// </summary>
    static class Efgen
    {
        /// <summary>
        /// The test output folder, where efgen.dll, ejemplo.sql and efgen.config.json are read
        /// from.
        /// </summary>
        public static string Directorio => AppContext.BaseDirectory;

        public static (int Codigo, string Salida) Ejecutar(string p_directorio, params string[] p_args)
        {
            return Proceso(p_directorio, "dotnet", p_args.Prepend(Path.Combine(Directorio, "efgen.dll")));
        }

        /// <summary>
        /// Replaces the efgen schema with the one that the SQL creates.
        /// </summary>
        public static void CargarEsquema(string p_sql)
        {
            // -X skips any psqlrc and ON_ERROR_STOP=1 turns a failed statement into a nonzero
            // exit; the -c commands run in order, so the schema is dropped and recreated before
            // p_sql runs.
            var resultado = Proceso(Directorio, "psql", new[] { "-qX", "-v", "ON_ERROR_STOP=1", "-h", "localhost", "-U", "efgen", "-d", "efgen",
                "-c", "set client_min_messages = warning", "-c", "drop schema if exists efgen cascade", "-c", "create schema efgen", "-c", p_sql });
            Assert.True(resultado.Codigo == 0, resultado.Salida);
        }

        private static (int Codigo, string Salida) Proceso(string p_directorio, string p_programa, IEnumerable<string> p_args)
        {
            var inicio = new ProcessStartInfo(p_programa, p_args)
            {
                WorkingDirectory = p_directorio,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // psql reads its password from PGPASSWORD; every process started here, efgen included,
            // gets it.
            inicio.Environment["PGPASSWORD"] = "efgen";
            using (var proceso = Process.Start(inicio))
            {
                // Standard error is drained asynchronously while standard output is read, so
                // neither full pipe can block the child; error text ends up after all output.
                var errores = proceso.StandardError.ReadToEndAsync();
                var salida = proceso.StandardOutput.ReadToEnd();
                proceso.WaitForExit();
                return (proceso.ExitCode, salida + errores.Result);
            }
        }
    }
}
