/*
 * Runs WebConfigController.SaveConfig against a small DNN web.config written to a fresh temporary
 * folder, then reads the result back as XML. Enabling standard mode must replace the built-in
 * membership module with MPUSX in both module sections and switch the default membership provider.
 * Disabling must leave exactly one built-in membership entry in each section. The assembly
 * attribute here turns off parallel test runs for the whole test assembly.
 */
using System.IO;
using System.Xml;
using DotNetNuke.Common;
using ZalneLix.MPUS.X.Config;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalneLix.MPUS.X.Tests
{
    /// <summary>WebConfigController.SaveConfig on a copy of a DNN web.config.</summary>
    public class WebConfigTests
    {
        /// <summary>
        /// A minimal config: the built-in membership module in both the system.web and
        /// system.webServer module lists, plus the DNN members section with its default provider.
        /// </summary>
        const string Config = @"<configuration>
  <system.web><httpModules><add name=""DNNMembership"" type=""DotNetNuke.HttpModules.Membership.MembershipModule, DotNetNuke.HttpModules"" /></httpModules></system.web>
  <system.webServer><modules><add name=""DNNMembership"" type=""DotNetNuke.HttpModules.Membership.MembershipModule, DotNetNuke.HttpModules"" /></modules></system.webServer>
  <dotnetnuke>
    <members defaultProvider=""AspNetMembershipProvider""><providers><add name=""AspNetMembershipProvider"" type=""DotNetNuke.Security.Membership.AspNetMembershipProvider, DotNetNuke"" /></providers></members>
  </dotnetnuke>
</configuration>";

        /// <summary>
        /// Each call writes to its own random temporary folder, so calls never read each other's
        /// output.
        /// </summary>
        static XmlDocument Save(bool isEnabled, bool isSSO)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "web.config"), Config);
            string mapPath = Globals.ApplicationMapPath;
            // SaveConfig finds web.config through Globals.ApplicationMapPath, so the path is
            // pointed at the temporary folder for the duration of the call.
            Globals.ApplicationMapPath = dir;
            try
            {
                new WebConfigController().SaveConfig(isEnabled, isSSO, true, false);
            }
            finally
            {
                // Restored in finally, even if SaveConfig throws, so other code keeps the real
                // path.
                Globals.ApplicationMapPath = mapPath;
            }
            var doc = new XmlDocument();
            doc.Load(Path.Combine(dir, "web.config"));
            return doc;
        }

        static string ModuleType(XmlDocument doc, string section, string name)
        {
            // Finds the entry by name within the given section and returns its type, or null when
            // the entry is absent.
            XmlNode node = doc.SelectSingleNode("//configuration/" + section + "/add[@name='" + name + "']");
            return node == null ? null : node.Attributes["type"].Value;
        }

        [Fact]
        public void EnablingStandardSwapsTheMembershipModuleAndProvider()
        {
            XmlDocument doc = Save(true, false);

            foreach (string section in new[] { "system.web/httpModules", "system.webServer/modules" })
            {
                Assert.Null(ModuleType(doc, section, "DNNMembership"));
                Assert.Equal("ZalneLix.MPUS.X.HttpModule.Module,ZalneLix.MPUS-X.HttpModule", ModuleType(doc, section, "MPUSX"));
            }
            // Enabling also switches the members section's default provider to
            // MPUSMembershipProvider.
            Assert.Equal("MPUSMembershipProvider", doc.SelectSingleNode("//dotnetnuke/members/@defaultProvider").Value);
        }

        /// <summary>Disabling on a config that has the built-in membership module keeps one entry of it.</summary>
        [Fact]
        public void DisablingKeepsOneMembershipModule()
        {
            XmlDocument doc = Save(false, false);

            foreach (string section in new[] { "system.web/httpModules", "system.webServer/modules" })
                Assert.Single(doc.SelectNodes("//configuration/" + section + "/add[@name='DNNMembership']"));
        }
    }
}
