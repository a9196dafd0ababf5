/*
 * String extension helpers: an MD5 hex digest, a check of a string against such a digest, and
 * conversion of underscore-separated database names into class names.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Dalrazo.EFGen
{
    public static class UtilidadesDeCadena
    {
        /// <summary>
        /// The UTF-8 bytes are hashed, and each of the 16 bytes becomes two lowercase hex digits,
        /// giving 32 characters.
        /// </summary>
        public static string GeneraHashMd5(this string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));

                var sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// The comparison ignores case, so a digest written in uppercase hex still matches.
        /// </summary>
        public static bool CompruebaHashMd5(this string input, string hash)
        {
            string hashOfInput = GeneraHashMd5(input);

            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            return comparer.Compare(hashOfInput, hash) == 0;
        }

        /// <summary>
        /// Turns a database name into a C# name: "LINEAS_PEDIDO" and "lineas_pedido" both give
        /// "LineasPedido".
        /// </summary>
        public static string ComoNombreDeClase(this string p_nombre)
        {
            // Empty parts from doubled or edge underscores are dropped, so "_A__B_" gives "AB" and
            // an empty name gives "".
            return string.Concat(p_nombre.Split('_', StringSplitOptions.RemoveEmptyEntries)
                .Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1).ToLowerInvariant()));
        }
    }
}
