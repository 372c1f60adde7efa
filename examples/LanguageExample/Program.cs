/*
 * Prints three lines built from static Language strings, with the console first set to UTF-8 so
 * that non-ASCII characters are not written in its default encoding.
 */
using System;
using LanguagePackage;

namespace LanguageExample
{
    class Program
    {
        static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Console.WriteLine(Language.MAIN_WND_TITLE);
            Console.WriteLine(Language.LOCATION_CHINA + " " + Language.LOCATION_CHINA_CODE);
            Console.WriteLine(Language.MSGBOX_WND_MSGINFO + ": " + Language.MSGBOX_WND_NETERROR);
        }
    }
}
