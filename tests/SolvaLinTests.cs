/*
 * Starts the built SolvaLin.exe under Mono inside xvfb-run. Common Program Files and Mono's
 * registry path point into a temp directory created for each test instance. The helper receives an
 * installer path and the id of a short sleep process, joined by '&', and must exit after that
 * process ends. The tests then read the .xap association from Mono's values.xml files and compare
 * the copied icon with the resource bytes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    // Starts the built SolvaLin.exe under Mono and Xvfb, as a user would, and reads Mono's registry files back.
    public class SolvaLinTests
    {
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", ".."));
        /// <summary>
        /// Uses the same configuration folder name as the test output, and the net48 build.
        /// </summary>
        static readonly string Exe = Path.Combine(Root, "SolvaLin", "bin", new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name, "net48", "SolvaLin.exe");
        static readonly byte[] IconResource = File.ReadAllBytes(Path.Combine(Root, "SolvaLin", "Resources", "DalratiaAssRelIcon.ico"));

        readonly string m_dir = Directory.CreateTempSubdirectory("solvalin").FullName;

        string IconFile => Path.Combine(m_dir, "cpf", "Xda.cn", "XapInstaller", "DalratiaAssRelIcon.ico");

        void RunAfterInstallerEnds(string installerPath)
        {
            // The one-second sleep stands in for the installer, whose id the helper is given.
            using (Process installer = Process.Start("sleep", "1"))
            {
                var start = new ProcessStartInfo("xvfb-run", "-a mono \"" + Exe + "\" \"" + installerPath + "&" + installer.Id + "\"");
                start.Environment["CommonProgramFiles"] = Path.Combine(m_dir, "cpf");
                start.Environment["MONO_IOMAP"] = "all";
                start.Environment["MONO_REGISTRY_PATH"] = Path.Combine(m_dir, "reg");
                using (Process helper = Process.Start(start))
                {
                    Assert.True(helper.WaitForExit(30000), "SolvaLin did not exit after the installer ended");
                }
            }
        }

        string RegistryValue(string key, string name)
        {
            // Each registry key is a directory holding values.xml, and the name "" selects the
            // key's default value.
            var values = XDocument.Load(Path.Combine(m_dir, "reg", "ClassesRoot", key, "values.xml"));
            return values.Root.Elements("value").Single(v => (string)v.Attribute("name") == name).Value;
        }

        void AssertAssociation(string installerPath)
        {
            Assert.Equal("DALRATIA.Apps.xap", RegistryValue(".xap", ""));
            Assert.Equal("Application/xap", RegistryValue(".xap", "Content Type"));
            Assert.Equal("Windows Phone Application", RegistryValue("dalratia.apps.xap", ""));
            Assert.Equal(Path.Combine(m_dir, "cpf") + @"\Xda.cn\XapInstaller\DalratiaAssRelIcon.ico", RegistryValue(Path.Combine("dalratia.apps.xap", "defaulticon"), ""));
            // The command must hold the installer path in lower case, quoted, followed by "%1".
            Assert.Equal("\"" + installerPath.ToLower() + "\" \"%1\"", RegistryValue(Path.Combine("dalratia.apps.xap", "shell", "open", "command"), ""));
            Assert.Equal(IconResource, File.ReadAllBytes(IconFile));
        }

        [Fact]
        public void WritesIconAndAssociationOnceTheInstallerHasEnded()
        {
            RunAfterInstallerEnds("/opt/Xda/XapInstaller.exe");

            AssertAssociation("/opt/Xda/XapInstaller.exe");
        }

        [Fact]
        public void SecondInstallReplacesAnOldIconAndOverwritesTheAssociation()
        {
            RunAfterInstallerEnds("/opt/Old/XapInstaller.exe");
            // Overwrites the icon with three bytes, so only a real replacement by the second run
            // passes the byte comparison.
            File.WriteAllBytes(IconFile, new byte[] { 1, 2, 3 });

            RunAfterInstallerEnds("/opt/New/XapInstaller.exe");

            AssertAssociation("/opt/New/XapInstaller.exe");
        }
    }
}
