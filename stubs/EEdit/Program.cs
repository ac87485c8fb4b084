/*
 * Stand-in for the device maker's EDID editor, which the program's EDID button starts as
 * EEdit2\EEdit.exe beside XSpliteS.exe. It only shows that it started and with which
 * arguments; it edits nothing. Not part of the program.
 */
using System;

namespace EEdit
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("EDID editor stand-in started, arguments: [{0}]", string.Join(" ", args));
            Console.WriteLine("press Enter to close");
            Console.ReadLine();
        }
    }
}
