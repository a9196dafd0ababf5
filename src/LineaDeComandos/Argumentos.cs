using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrazo.LineaDeComandos
{
    public static class Argumentos
    {
        public static Argumento String(string p_nombre)
        {
            return new Argumento(p_nombre);
        }

        /// <summary>
        /// Reads "-nombre valor" pairs and returns every defined argument's value by name. An
        /// unknown option, an option without its value or a missing required argument prints
        /// what is wrong and the usage, and ends the program with exit code 1.
        /// </summary>
        public static Dictionary<string, object> Tratar(string[] p_args, params Argumento[] p_definiciones)
        {
            var valores = new Dictionary<string, object>();
            for (int i = 0; i < p_args.Length; i += 2)
            {
                var definicion = p_definiciones.FirstOrDefault(d => "-" + d.Nombre == p_args[i]);
                if (definicion == null)
                    Salir($"Opción desconocida: {p_args[i]}", p_definiciones);
                if (i + 1 == p_args.Length)
                    Salir($"Falta el valor de {p_args[i]}", p_definiciones);
                valores[definicion.Nombre] = p_args[i + 1];
            }

            foreach (var definicion in p_definiciones.Where(d => !valores.ContainsKey(d.Nombre)))
            {
                if (!definicion.EsOpcional)
                    Salir($"Falta el argumento -{definicion.Nombre}", p_definiciones);
                valores[definicion.Nombre] = definicion.ValorPorDefecto;
            }
            return valores;
        }

        private static void Salir(string p_mensaje, Argumento[] p_definiciones)
        {
            Console.WriteLine(p_mensaje);
            Console.WriteLine("Uso: " + AppDomain.CurrentDomain.FriendlyName + string.Concat(p_definiciones.Select(d =>
                $" {(d.EsOpcional ? "[" : "")}-{d.Nombre} <{d.Texto}>{(d.EsOpcional ? $"] (por defecto: {d.ValorPorDefecto})" : "")}")));
            Environment.Exit(1);
        }
    }
}
