using System;

namespace Dalrazo.EFGen
{
    public static class ConsoleExtensions
    {
        public static void ClearPrevLine()
        {
            // Output sent to a file or a pipe has no cursor to move back (CursorTop is 0 there), so
            // nothing is erased.
            if (Console.IsOutputRedirected)
                return;
            Console.SetCursorPosition(0, Console.CursorTop - 1);
            ClearLine();
        }

        public static void ClearLine()
        {
            int line = Console.CursorTop;
            Console.SetCursorPosition(0, Console.CursorTop);
            // Overwrites with spaces as wide as the window.
            Console.Write(new string(' ', Console.WindowWidth));
            Console.SetCursorPosition(0, line);
        }
    }
}
