/*
 * Extension methods that turn text into the escaped contents of a C# string or char literal,
 * replacing quotes, backslashes and control characters with escape sequences.
 */
using System.Text;

namespace Dalrazo.EFGen
{
    public static class StringEscaper
    {

        /// <summary>
        /// Only double quotes, backslashes and control characters go through the char overload.
        /// Single quotes and surrogate halves are appended unchanged, so "it's" stays as it is and
        /// surrogate pairs survive. For example, a"b becomes a\"b.
        /// </summary>
        public static string EscapeForCSharp(this string str)
        {
            var sb = new StringBuilder();
            foreach (var chr in str)
                switch (chr)
                {
                    case '"':
                    case '\\':
                        sb.Append(chr.EscapeForCSharp());
                        break;
                    default:
                        if (char.IsControl(chr))
                            sb.Append(chr.EscapeForCSharp());
                        else
                            sb.Append(chr);
                        break;
                }
            return sb.ToString();
        }
        public static string EscapeForCSharp(this char chr)
        {
            switch (chr)
            {
                case '\'':
                    return @"\'";
                case '\"':
                    return "\\\"";
                case '\\':
                    return @"\\";
                case '\0':
                    return @"\0";
                case '\a':
                    return @"\a";
                case '\b':
                    return @"\b";
                case '\f':
                    return @"\f";
                case '\n':
                    return @"\n";
                case '\r':
                    return @"\r";
                case '\t':
                    return @"\t";
                case '\v':
                    return @"\v";
                default:
                    return
                      char.IsControl(chr) || char.IsHighSurrogate(chr) || char.IsLowSurrogate(chr)
                      ? @"\u" + ((int)chr).ToString("X4")
                      : new string(chr, 1);
            }
        }

    }
}
