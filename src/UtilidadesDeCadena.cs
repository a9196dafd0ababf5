using System;
using System.Security.Cryptography;
using System.Text;

namespace Dalrazo.EFGen
{
    public static class UtilidadesDeCadena
    {
        public static string GeneraHashMd5(this string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                // The input is hashed as UTF-8. A null input throws.
                byte[] hashBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));

                var sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits, giving 32 characters for MD5's
                    // 16 bytes.
                    sb.Append(hashBytes[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        public static bool CompruebaHashMd5(this string input, string hash)
        {
            string hashOfInput = GeneraHashMd5(input);

            // Case-insensitive so hashes written in uppercase hex still match.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            return comparer.Compare(hashOfInput, hash) == 0;
        }
    }
}
