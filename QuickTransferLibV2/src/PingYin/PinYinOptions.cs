/*
 * Combinable bit flags for pinyin conversion; FirstLetterOnly | EnableUnicodeLetter yields 5.
 */
using System;
using System.Windows;
using QuickTransferLibV2.Logs;

namespace QuickTransferLibV2.PingYin
{
    [Flags]
    public enum PinYinOptions
    {
        None = 0,
        FirstLetterOnly = 1,
        TranslateUnknowWordToInterrogation = 2,
        EnableUnicodeLetter = 4
    }
}
