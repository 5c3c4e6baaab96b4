/*
 * Runs Program.Main end to end and checks the two scripts it writes. Each test makes a fresh
 * temporary folder, passes it as the first argument along with any switches or values, then reads
 * both generated files back as text. The tests cover three cases: all ten site values with
 * /junction, the built-in defaults, and /Silverlight written in mixed case, which Main matches
 * without regard to case.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SuperMap.RealEstate.ToolKits.Configuration.IISCommandConfig;
using Xunit;

namespace IISCommandConfig.Tests
{
    public class ProgramTests
    {
        private static string Run(params string[] options)
        {
            // A new GUID folder for each run keeps one test's scripts separate from another's.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The folder is placed first because Main takes the first argument that is not a
            // switch as the output folder.
            Program.Main(new[] { folder }.Concat(options).ToArray());
            return folder;
        }

        private static string Read(string folder, string fileName)
        {
            return File.ReadAllText(Path.Combine(folder, fileName), Encoding.Default);
        }

        [Fact]
        public void WritesBothScriptsWithTheGivenValuesAndJunction()
        {
            // /junction comes before the values, yet DataSvc is still the first site value, so the
            // ten values map in order from AppServiceName to AppWebSiteVersion.
            string folder = Run("/junction",
                "DataSvc", "7001", "Svc.Folder", "PoolSvc", "v2.0.50727",
                "WebSite", "8001", "Web.Folder", "PoolWeb", "v4.0.30319");

            Assert.True(File.Exists(Path.Combine(folder, CurrObjectHelper.SystemCommandFileName)));
            string user = Read(folder, CurrObjectHelper.UserCommandFileName);
            Assert.Contains("call \"%Event_Command_Name%\" /apppool PoolSvc v2.0.50727", user);
            Assert.Contains("call \"%Event_Command_Name%\" /site DataSvc 7001 %cd%\\Svc.Folder PoolSvc v2.0.50727", user);
            Assert.Contains("call \"%Event_Command_Name%\" /apppool PoolWeb v4.0.30319", user);
            Assert.Contains("call \"%Event_Command_Name%\" /site WebSite 8001 %cd%\\Web.Folder PoolWeb v4.0.30319", user);
            Assert.Contains("junction RealEstate.AppWebSite\\Configuration RealEstate.Configuration >nul", user);
            Assert.DoesNotContain("mklink", user);
            Assert.DoesNotContain("{", user);
        }

        [Fact]
        public void WritesTheDefaultsWithMklinkAndNoMimemap()
        {
            string folder = Run();

            string user = Read(folder, CurrObjectHelper.UserCommandFileName);
            Assert.Contains("mklink /j RealEstate.AppService\\Temporary RealEstate.Temporary >nul", user);
            Assert.Contains("/site " + CurrObjectHelper.AppServiceName + " " + CurrObjectHelper.AppServicePort + " %cd%\\" + CurrObjectHelper.AppServicePath + " " + CurrObjectHelper.AppServicePool + " " + CurrObjectHelper.AppServiceVersion, user);
            Assert.Contains("/site " + CurrObjectHelper.AppWebSiteName + " " + CurrObjectHelper.AppWebSitePort + " %cd%\\" + CurrObjectHelper.AppWebSitePath + " " + CurrObjectHelper.AppWebSitePool + " " + CurrObjectHelper.AppWebSiteVersion, user);
            Assert.DoesNotContain("Mimemap", Read(folder, CurrObjectHelper.SystemCommandFileName));
        }

        [Fact]
        public void SilverlightPutsTheMimemapLineOnceInTheAdsutilSiteBranch()
        {
            string folder = Run("/Silverlight");

            // Splitting on '\n' leaves any '\r' at line ends, and Trim removes it along with
            // indentation, so whole lines can be compared exactly.
            string[] lines = Read(folder, CurrObjectHelper.SystemCommandFileName).Split('\n').Select(line => line.Trim()).ToArray();
            int[] mimemap = Enumerable.Range(0, lines.Length).Where(i => lines[i].Contains("Mimemap")).ToArray();
            Assert.Single(mimemap);
            Assert.Equal(CurrObjectHelper.SystemCommandContentSilverlight, lines[mimemap[0]]);
            // InRange includes both bounds, and the label indexes come from IndexOf, which returns
            // -1 when a label is missing.
            Assert.InRange(mimemap[0], Array.IndexOf(lines, ":IIS_Command_Site"), Array.IndexOf(lines, ":IIS_Command_Site_Appcmd"));
        }
    }
}
