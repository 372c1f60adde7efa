/*
 * Checks three PersonalityTest XAML views against their designer files and code-behind by reading
 * the source text, without building them. For each view, the designer must load the view by its
 * component path and declare the same namespace and class as the XAML's x:Class, and every field
 * the designer fills through FindName must exist in the XAML with the same element type. Event
 * handlers are matched both ways: each handler named in an event attribute must exist in the
 * code-behind, and each private handler must be wired in the XAML or with +=.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    // PersonalityTest is not built here: its XAML views are checked against the code-behind that loads them.
    public class PersonalityTestXamlTests
    {
        /// <summary>
        /// Climbs four directories up from the test output folder to reach the PersonalityTest
        /// sources.
        /// </summary>
        static readonly string Src = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "PersonalityTest", "src"));
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        /// <summary>
        /// Only attributes with these names count as event wiring; a handler bound through any
        /// other event is neither required nor credited.
        /// </summary>
        static readonly string[] Events = { "Click", "Checked", "Tap", "Loaded", "BackKeyPress", "Launching", "Closing", "Activated", "Deactivated" };

        [Theory]
        [InlineData("PersonalityTest.xaml", "PersonalityTest.xaml.cs")]
        [InlineData("MainPage.xaml", "MainPage.xaml.cs")]
        [InlineData("test-1.xaml", "test-1.xaml.cs")]
        public void XamlMatchesItsDesignerAndCodeBehind(string xamlFile, string codeFile)
        {
            XDocument xaml = XDocument.Load(Path.Combine(Src, xamlFile));
            string designer = File.ReadAllText(Path.Combine(Src, xamlFile + ".Designer.cs"));
            string code = File.ReadAllText(Path.Combine(Src, codeFile));

            Assert.Contains("\"/PersonalityTest;component/" + xamlFile + "\"", designer);
            string ns = Regex.Match(designer, @"namespace (\w+)").Groups[1].Value;
            string cls = Regex.Match(designer, @"partial class (\w+)").Groups[1].Value;
            Assert.Equal(ns + "." + cls, (string)xaml.Root.Attribute(X + "Class"));

            // Groups: 1 is the field, 2 the last segment of the cast type, 3 the name given to
            // FindName; e.g. "((System.Windows.Controls.Button)(this.FindName(\"ok\")))" yields
            // Button and ok.
            foreach (Match m in Regex.Matches(designer, @"this\.(\w+) = \(\([\w.]+\.(\w+)\)\(this\.FindName\(""(\w+)""\)\)\)"))
            {
                XElement named = xaml.Descendants().SingleOrDefault(e => (string)e.Attribute(X + "Name") == m.Groups[3].Value);
                Assert.True(named != null, m.Groups[3].Value + " is missing from " + xamlFile);
                Assert.Equal(m.Groups[2].Value, named.Name.LocalName);
            }

            var wired = xaml.Descendants().SelectMany(e => e.Attributes()).Where(a => Events.Contains(a.Name.LocalName)).Select(a => a.Value).ToList();
            foreach (string handler in wired)
                Assert.Matches(@"void " + handler + @"\(object sender, \w+ e\)", code);

            foreach (Match m in Regex.Matches(code, @"private void (\w+)\(object sender, \w+ e\)"))
            {
                string handler = m.Groups[1].Value;
                // A handler passes if the XAML names it in one of the listed events or the code
                // subscribes it with "+= name".
                Assert.True(wired.Contains(handler) || code.Contains("+= " + handler), handler + " is wired nowhere");
            }
        }
    }
}
