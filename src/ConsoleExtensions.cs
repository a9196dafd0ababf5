using System;

namespace Dalrazo.EFGen
{
    public static class ConsoleExtensions
    {
        public static void ClearPrevLine()
        {
            // Fails when the cursor is on the first row, because the target row becomes negative.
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
