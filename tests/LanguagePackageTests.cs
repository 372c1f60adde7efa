/*
 * Checks that the Language class hands out text: four strings read by QuickTransferLibV2 must be
 * non-empty, and reflection over the public static string properties must find none that is null
 * or empty.
 */
using System.Linq;
using System.Reflection;
using LanguagePackage;
using Xunit;

namespace Tests
{
    public class LanguagePackageTests
    {
        [Fact]
        public void StringsUsedByQuickTransferLibV2AreRead()
        {
            Assert.False(string.IsNullOrEmpty(Language.MSGBOX_WND_NETERROR));
            Assert.False(string.IsNullOrEmpty(Language.MSGBOX_WND_MSGINFO));
            Assert.False(string.IsNullOrEmpty(Language.INFO_TIP_MSG_LOGONANOTHER));
            Assert.False(string.IsNullOrEmpty(Language.INFO_VERIFY_ERROR));
        }

        [Fact]
        public void EveryLanguagePropertyHasAText()
        {
            // GetValue gets a null target because the properties are static; the names of empty
            // ones are collected so a failure lists each of them at once.
            var empty = typeof(Language).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string))
                .Where(p => string.IsNullOrEmpty((string)p.GetValue(null)))
                .Select(p => p.Name).ToList();
            Assert.Empty(empty);
        }
    }
}
