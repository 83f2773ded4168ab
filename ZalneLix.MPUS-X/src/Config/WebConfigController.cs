/*
 * Rewrites the site's web.config in place to switch it between the built-in DNN membership setup
 * and the MPUS-X HTTP modules, providers and link-click handler. SaveConfig opens the file
 * read/write, loads it into an XmlDocument, applies the requested edits in memory, then truncates
 * the same stream and saves the whole document back. Module edits follow a remove-then-add
 * pattern: disableInModules strips the MPUSX, DNNMembershipX and MPUS2X entries from both the
 * classic system.web/httpModules list and the integrated system.webServer/modules list before
 * enableInModules appends a fresh set. The provider methods rewrite attributes on existing
 * members, roles and profiles sections, and the link-click handler is swapped on its own flag.
 */
using System.IO;
using System.Xml;
using DotNetNuke.Common;

namespace ZalneLix.MPUS.X.Config
{
    using Utils = ZalneLix.MPUS.X.UI.Utils;

    /// <summary>
    /// Holds no fields, so each SaveConfig call works only on its own stream and document and
    /// nothing carries over between calls.
    /// </summary>
    public class WebConfigController
    {
        /// <summary>
        /// isEnabled chooses MPUS-X over the built-in setup, isSSO chooses the SSO module types,
        /// changeMpusMainConfig gates the module and provider edits, and changeLinkClickHandler
        /// gates the handler swap. With both change flags false the file is still loaded and
        /// written back with no edits applied. Example: (true, false, true, false) removes
        /// DNNMembership, clears old MPUS entries, appends the non-SSO MPUS entries and points
        /// members, roles and profiles at the MPUS providers.
        /// </summary>
        public void SaveConfig(bool isEnabled, bool isSSO, bool changeMpusMainConfig, bool changeLinkClickHandler)
        {
            // The path is joined with a backslash, so it assumes a Windows-style application map
            // path.
            string path = Globals.ApplicationMapPath + "\\web.config";

            var xmlDocument = new XmlDocument();
            // The stream is opened before the try block, so if opening fails the exception leaves
            // before finally and there is nothing to close. FileShare.ReadWrite lets other
            // processes open the file while this stream holds it.
            var xmlFile = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);

            try
            {
                xmlDocument.Load(xmlFile);

                if (changeMpusMainConfig)
                {
                    if (isEnabled)
                    {
                        // Order matters here: disableInModules first removes MPUS entries left by
                        // an earlier save, and only then does enableInModules append the new set;
                        // swapping those two calls would delete the entries just added.
                        removeDNNMembership(xmlDocument);
                        disableInModules(xmlDocument, isSSO);
                        enableInModules(xmlDocument, isSSO);
                    }
                    else
                    {
                        // Disabling also clears any built-in module entry before adding it, so a
                        // config that already has one keeps a single DNNMembership entry.
                        removeDNNMembership(xmlDocument);
                        addDNNMembership(xmlDocument);
                        // disableInModules removes by name and never reads isSSO, so SSO and
                        // non-SSO variants both go, since they share the same names.
                        disableInModules(xmlDocument, isSSO);
                    }

                    // These three run on both branches; isEnabled alone decides whether each
                    // section points at the MPUS provider or the built-in one.
                    enableDisableMembersProvider(xmlDocument, isEnabled);
                    enableDisableRoleProvider(xmlDocument, isEnabled);
                    enableDisableProfilesProvider(xmlDocument, isEnabled);
                }

                if (changeLinkClickHandler)
                {
                    enableDisableLinkClickHandler(xmlDocument, isEnabled);
                }

                // Rewind and truncate before saving so the new document replaces the old bytes;
                // without SetLength(0) a shorter document would leave the tail of the old file
                // after it. No bytes are changed before this point, so an exception from Load or
                // any edit leaves the file content as it was.
                xmlFile.Seek(0, SeekOrigin.Begin);
                xmlFile.SetLength(0);
                xmlDocument.Save(xmlFile);
            }
            finally
            {
                // Runs whether or not the edits succeeded, releasing the file handle.
                xmlFile.Close();
                xmlFile.Dispose();
            }
        }

        /// <summary>
        /// Overwrites the attribute if present, otherwise creates it through the owning document
        /// and appends it; either way the node ends with exactly the given value. Static because it
        /// uses only its arguments.
        /// </summary>
        private static void setAttribute(string name, string value, XmlNode node, XmlDocument configFile)
        {
            XmlAttribute attr = node.Attributes[name];
            if (attr == null)
            {    //attribute doesn't exist
                attr = configFile.CreateAttribute(name);
                node.Attributes.Append(attr);
            }
            attr.Value = value;
        }

        /// <summary>
        /// Does nothing when the node has no attribute of that name.
        /// </summary>
        private void removeAttribute(string name, XmlNode node)
        {
            XmlAttribute attr = node.Attributes[name];
            if (attr != null)
            {
                //remove attribute
                node.Attributes.Remove(attr);
            }
        }

        /// <summary>
        /// Removes the first MPUSX, DNNMembershipX and MPUS2X entry from each of the two module
        /// lists; a name not found is skipped, and a second entry with the same name would stay.
        /// </summary>
        private void disableInModules(XmlDocument configFile, bool isSSO)
        {
            if (configFile.DocumentElement != null)
            {
                // The XPath starts with //, so it is evaluated from the document root even though
                // it is called on DocumentElement.
                XmlNode node = configFile.DocumentElement.SelectSingleNode("//configuration/system.web/httpModules/add[@name='MPUSX']");
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }

                node = configFile.DocumentElement.SelectSingleNode("//configuration/system.web/httpModules/add[@name='DNNMembershipX']");
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }

                node = configFile.DocumentElement.SelectSingleNode("//configuration/system.web/httpModules/add[@name='MPUS2X']");
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }

            // Same three removals for the integrated-pipeline list, which IIS reads in integrated
            // mode in place of httpModules.
            if (configFile.DocumentElement != null)
            {
                XmlNode node = configFile.DocumentElement.SelectSingleNode("//configuration/system.webServer/modules/add[@name='MPUSX']");
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }

                node = configFile.DocumentElement.SelectSingleNode("//configuration/system.webServer/modules/add[@name='DNNMembershipX']");
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }

                node = configFile.DocumentElement.SelectSingleNode("//configuration/system.webServer/modules/add[@name='MPUS2X']");
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
        }

        /// <summary>
        /// Removes the first DNNMembership entry from each module list, leaving the lists unchanged
        /// when none is present.
        /// </summary>
        private void removeDNNMembership(XmlDocument configFile)
        {
            if (configFile.DocumentElement != null)
            {
                XmlNode node = configFile.DocumentElement.SelectSingleNode("//configuration/system.web/httpModules/add[@name='DNNMembership']");
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }

            if (configFile.DocumentElement != null)
            {
                XmlNode node = configFile.DocumentElement.SelectSingleNode("//configuration/system.webServer/modules/add[@name='DNNMembership']");
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
        }

        /// <summary>
        /// Appends a DNNMembership entry with the built-in module type to each list; the classic
        /// entry is added only when httpModules exists.
        /// </summary>
        private void addDNNMembership(XmlDocument configFile)
        {
            if (configFile.DocumentElement != null)
            {
                XmlNode node = configFile.DocumentElement.SelectSingleNode("//configuration/system.web/httpModules");
                if (node != null)
                {
                    XmlElement addMembership = configFile.CreateElement("add");

                    addMembership.SetAttribute("name", "DNNMembership");
                    addMembership.SetAttribute("type", "DotNetNuke.HttpModules.Membership.MembershipModule, DotNetNuke.HttpModules");
                    node.AppendChild(addMembership);
                }
            }

            if (configFile.DocumentElement != null)
            {
                XmlNode node = configFile.DocumentElement.SelectSingleNode("//configuration/system.webServer/modules");

                // The integrated entry also gets preCondition="managedHandler", so IIS runs the
                // module only for requests served by managed code.
                XmlElement add = configFile.CreateElement("add");
                add.SetAttribute("name", "DNNMembership");
                add.SetAttribute("type", "DotNetNuke.HttpModules.Membership.MembershipModule, DotNetNuke.HttpModules");
                setAttribute("preCondition", "managedHandler", add, configFile);
                node.AppendChild(add);
            }
        }

        /// <summary>
        /// Appends three entries in the order MPUSX, DNNMembershipX, MPUS2X to the end of each
        /// list, after any modules already registered. isSSO changes only the MPUSX and MPUS2X
        /// types; DNNMembershipX has the same type in both modes. Example: isSSO true gives MPUSX
        /// the SSO Module2 type and MPUS2X the SSO Module type, while false gives MPUSX
        /// HttpModule.Module and MPUS2X HttpModule2.Module2.
        /// </summary>
        private void enableInModules(XmlDocument configFile, bool isSSO)
        {
            if (isSSO)
            {
                if (configFile.DocumentElement != null)
                {
                    XmlNode node = configFile.DocumentElement.SelectSingleNode("//configuration/system.web/httpModules");
                    if (node != null)
                    {
                        XmlElement addMPUSX = configFile.CreateElement("add");
                        addMPUSX.SetAttribute("name", "MPUSX");
                        addMPUSX.SetAttribute("type", "ZalneLix.MPUS.X.HttpModule.SSO.Module2, ZalneLix.MPUS-X.SSO.Module2");
                        node.AppendChild(addMPUSX);

                        XmlElement addMembershipX = configFile.CreateElement("add");
                        addMembershipX.SetAttribute("name", "DNNMembershipX");
                        addMembershipX.SetAttribute("type", "ZalneLix.MPUS.X.HTTPMembership.HTTPMembership, ZalneLix.MPUS-X.HTTPMembership");
                        node.AppendChild(addMembershipX);

                        XmlElement addMPUS2X = configFile.CreateElement("add");
                        addMPUS2X.SetAttribute("name", "MPUS2X");
                        addMPUS2X.SetAttribute("type", "ZalneLix.MPUS.X.HttpModule.SSO.Module, ZalneLix.MPUS-X.SSO.Module");
                        node.AppendChild(addMPUS2X);
                    }
                }
            }
            else
            {
                // Non-SSO classic list: same three names as above, with the non-SSO module types;
                // nothing is added when httpModules is absent.
                XmlNode node = configFile.DocumentElement.SelectSingleNode("//configuration/system.web/httpModules");
                if (node != null)
                {
                    XmlElement addMPUSX = configFile.CreateElement("add");
                    addMPUSX.SetAttribute("name", "MPUSX");
                    addMPUSX.SetAttribute("type", "ZalneLix.MPUS.X.HttpModule.Module,ZalneLix.MPUS-X.HttpModule");
                    node.AppendChild(addMPUSX);

                    XmlElement addMembershipX = configFile.CreateElement("add");
                    addMembershipX.SetAttribute("name", "DNNMembershipX");
                    addMembershipX.SetAttribute("type", "ZalneLix.MPUS.X.HTTPMembership.HTTPMembership, ZalneLix.MPUS-X.HTTPMembership");
                    node.AppendChild(addMembershipX);

                    XmlElement addMPUS2X = configFile.CreateElement("add");
                    addMPUS2X.SetAttribute("name", "MPUS2X");
                    addMPUS2X.SetAttribute("type", "ZalneLix.MPUS.X.HttpModule2.Module2, ZalneLix.MPUS-X.HttpModule2");
                    node.AppendChild(addMPUS2X);
                }
            }

            // Second half targets system.webServer/modules with the same names and types, each
            // also marked preCondition="managedHandler" through setAttribute.
            if (isSSO)
            {
                if (configFile.DocumentElement != null)
                {
                    XmlNode node = configFile.DocumentElement.SelectSingleNode("//configuration/system.webServer/modules");

                    XmlElement addMPUSX = configFile.CreateElement("add");
                    addMPUSX.SetAttribute("name", "MPUSX");
                    addMPUSX.SetAttribute("type", "ZalneLix.MPUS.X.HttpModule.SSO.Module2, ZalneLix.MPUS-X.SSO.Module2");
                    setAttribute("preCondition", "managedHandler", addMPUSX, configFile);
                    node.AppendChild(addMPUSX);

                    XmlElement addMembershipX = configFile.CreateElement("add");
                    addMembershipX.SetAttribute("name", "DNNMembershipX");
                    addMembershipX.SetAttribute("type", "ZalneLix.MPUS.X.HTTPMembership.HTTPMembership, ZalneLix.MPUS-X.HTTPMembership");
                    setAttribute("preCondition", "managedHandler", addMembershipX, configFile);
                    node.AppendChild(addMembershipX);

                    XmlElement addMPUS2X = configFile.CreateElement("add");
                    addMPUS2X.SetAttribute("name", "MPUS2X");
                    addMPUS2X.SetAttribute("type", "ZalneLix.MPUS.X.HttpModule.SSO.Module, ZalneLix.MPUS-X.SSO.Module");
                    setAttribute("preCondition", "managedHandler", addMPUS2X, configFile);
                    node.AppendChild(addMPUS2X);
                }
            }
            else
            {
                // Non-SSO integrated list, mirroring the SSO block above with the non-SSO types.
                XmlNode node = configFile.DocumentElement.SelectSingleNode("//configuration/system.webServer/modules");

                XmlElement addMPUSX = configFile.CreateElement("add");
                addMPUSX.SetAttribute("name", "MPUSX");
                addMPUSX.SetAttribute("type", "ZalneLix.MPUS.X.HttpModule.Module,ZalneLix.MPUS-X.HttpModule");
                setAttribute("preCondition", "managedHandler", addMPUSX, configFile);
                node.AppendChild(addMPUSX);

                XmlElement addMembershipX = configFile.CreateElement("add");
                addMembershipX.SetAttribute("name", "DNNMembershipX");
                addMembershipX.SetAttribute("type", "ZalneLix.MPUS.X.HTTPMembership.HTTPMembership, ZalneLix.MPUS-X.HTTPMembership");
                setAttribute("preCondition", "managedHandler", addMembershipX, configFile);
                node.AppendChild(addMembershipX);

                XmlElement addMPUS2X = configFile.CreateElement("add");
                addMPUS2X.SetAttribute("name", "MPUS2X");
                addMPUS2X.SetAttribute("type", "ZalneLix.MPUS.X.HttpModule2.Module2, ZalneLix.MPUS-X.HttpModule2");
                setAttribute("preCondition", "managedHandler", addMPUS2X, configFile);
                node.AppendChild(addMPUS2X);
            }
        }

        /// <summary>
        /// Scans the direct children of the dotnetnuke element for one named members, sets its
        /// defaultProvider, then rewrites name, type and providerPath on the first provider add.
        /// defaultProvider and the add's name get the same string, so the default always names that
        /// rewritten entry. Example: isEnabled false sets both to AspNetMembershipProvider with the
        /// DotNetNuke type.
        /// </summary>
        private void enableDisableMembersProvider(XmlDocument configFile, bool isEnabled)
        {
            if (configFile.DocumentElement != null)
            {
                XmlNodeList nodes = configFile.DocumentElement.SelectSingleNode("//configuration/dotnetnuke").ChildNodes;
                foreach (XmlNode node in nodes)
                {
                    if (node.Name == "members")
                    {
                        setAttribute("defaultProvider", isEnabled ? "MPUSMembershipProvider" : "AspNetMembershipProvider", node, configFile);

                        // Searched from the document root, not from node, so it always picks the
                        // first members/providers/add in the document; any other provider entries
                        // are left as they are.
                        XmlNode node2 = configFile.DocumentElement.SelectSingleNode("//configuration/dotnetnuke/members/providers/add");
                        if (node2 != null)
                        {
                            setAttribute("name", isEnabled ? "MPUSMembershipProvider" : "AspNetMembershipProvider", node2, configFile);
                            setAttribute("type", isEnabled ? "ZalneLix.MPUS.X.MPUSMembershipProvider.MPUSMembershipProvider, ZalneLix.MPUS-X.MembershipProvider" :
                                "DotNetNuke.Security.Membership.AspNetMembershipProvider, DotNetNuke", node2, configFile);

                            setAttribute("providerPath", isEnabled ? "~\\Providers\\MembershipProviders\\MPUSMembershipProvider\\" :
                                "~\\Providers\\MembershipProviders\\AspNetMembershipProvider\\", node2, configFile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as the members section, applied to roles: defaultProvider and the first
        /// provider add switch together between MPUSRoleProvider and DNNRoleProvider.
        /// </summary>
        private void enableDisableRoleProvider(XmlDocument configFile, bool isEnabled)
        {
            if (configFile.DocumentElement != null)
            {
                XmlNodeList nodes = configFile.DocumentElement.SelectSingleNode("//configuration/dotnetnuke").ChildNodes;
                foreach (XmlNode node in nodes)
                {
                    if (node.Name == "roles")
                    {
                        setAttribute("defaultProvider", isEnabled ? "MPUSRoleProvider" : "DNNRoleProvider", node, configFile);

                        // Again the first roles/providers/add in the whole document; the loop only
                        // decides whether the roles section exists.
                        XmlNode node2 = configFile.DocumentElement.SelectSingleNode("//configuration/dotnetnuke/roles/providers/add");
                        if (node2 != null)
                        {
                            setAttribute("name", isEnabled ? "MPUSRoleProvider" : "DNNRoleProvider", node2, configFile);
                            setAttribute("type", isEnabled ? "ZalneLix.MPUS.X.MPUSRoleProvider.MPUSRoleProvider, ZalneLix.MPUS-X.RoleProvider" :
                                "DotNetNuke.Security.Roles.DNNRoleProvider, DotNetNuke", node2, configFile);

                            setAttribute("providerPath", isEnabled ? "~\\Providers\\MembershipProviders\\MPUSRoleProvider\\" :
                                "~\\Providers\\MembershipProviders\\DNNMembershipProvider\\", node2, configFile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for profiles, switching between MPUSProfileProvider and DNNProfileProvider
        /// on the section and its first provider add.
        /// </summary>
        private void enableDisableProfilesProvider(XmlDocument configFile, bool isEnabled)
        {
            if (configFile.DocumentElement != null)
            {
                XmlNodeList nodes = configFile.DocumentElement.SelectSingleNode("//configuration/dotnetnuke").ChildNodes;
                foreach (XmlNode node in nodes)
                {
                    if (node.Name == "profiles")
                    {
                        setAttribute("defaultProvider", isEnabled ? "MPUSProfileProvider" : "DNNProfileProvider", node, configFile);

                        XmlNode node2 = configFile.DocumentElement.SelectSingleNode("//configuration/dotnetnuke/profiles/providers/add");
                        if (node2 != null)
                        {
                            setAttribute("name", isEnabled ? "MPUSProfileProvider" : "DNNProfileProvider", node2, configFile);
                            setAttribute("type", isEnabled ? "ZalneLix.MPUS.X.MPUSProfileProvider.MPUSProfileProvider, ZalneLix.MPUS-X.ProfileProvider" :
                                "DotNetNuke.Security.Profile.DNNProfileProvider, DotNetNuke", node2, configFile);

                            setAttribute("providerPath", isEnabled ? "~\\Providers\\MembershipProviders\\MPUSProfileProvider\\" :
                                "~\\Providers\\MembershipProviders\\DNNProfileProvider\\", node2, configFile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the link-click handler type in both handler lists. The classic httpHandlers list
        /// is found by type and edited only when the entry being switched away from is present; the
        /// integrated handlers list is found by name, so that one entry is updated in place
        /// whichever type it holds, or created if missing.
        /// </summary>
        private void enableDisableLinkClickHandler(XmlDocument configFile, bool isEnabled)
        {
            XmlNode node = configFile.SelectSingleNode("//configuration/system.web/httpHandlers");
            if (node != null)
            {
                // Looks for the type being replaced. Example: isEnabled true removes the
                // DotNetNuke-type entry, then finds or creates the MPUS-X one below; when no old
                // entry exists the classic list is left untouched.
                XmlNode nodeRem = node.SelectSingleNode(string.Format("add[@type='{0}']", isEnabled ? Utils.Consts._c_ZalneLix_LC_Handler_Type_DotNetNuke : Utils.Consts._c_ZalneLix_LC_Handler_Type_MPUSX));
                if (nodeRem != null)
                {
                    node.RemoveChild(nodeRem);

                    // Reuses an entry that already has the target type so a repeat save does not
                    // add a second one.
                    XmlNode nodeAdd = node.SelectSingleNode(string.Format("add[@type='{0}']", isEnabled ? Utils.Consts._c_ZalneLix_LC_Handler_Type_MPUSX : Utils.Consts._c_ZalneLix_LC_Handler_Type_DotNetNuke));
                    if (nodeAdd == null)
                    {
                        nodeAdd = configFile.CreateElement("add");
                        node.AppendChild(nodeAdd);
                    }

                    setAttribute("type", isEnabled ? Utils.Consts._c_ZalneLix_LC_Handler_Type_MPUSX : Utils.Consts._c_ZalneLix_LC_Handler_Type_DotNetNuke, nodeAdd, configFile);
                    // verb "*" makes the handler answer every HTTP method on the configured path.
                    setAttribute("verb", "*", nodeAdd, configFile);
                    setAttribute("path", Utils.Consts._c_ZalneLix_LC_Handler_Path, nodeAdd, configFile);
                }
            }

            XmlNode node2 = configFile.SelectSingleNode("//configuration/system.webServer/handlers");
            if (node2 != null)
            {
                // Keyed on name rather than type, so switching back and forth keeps a single
                // integrated entry.
                XmlNode nodeAdd = node2.SelectSingleNode(string.Format("add[@name='{0}']", Utils.Consts._c_ZalneLix_LC_Handler_Name));
                if (nodeAdd == null)
                {
                    nodeAdd = configFile.CreateElement("add");
                    node2.AppendChild(nodeAdd);
                }

                setAttribute("type", isEnabled ? Utils.Consts._c_ZalneLix_LC_Handler_Type_MPUSX : Utils.Consts._c_ZalneLix_LC_Handler_Type_DotNetNuke, nodeAdd, configFile);
                setAttribute("name", Utils.Consts._c_ZalneLix_LC_Handler_Name, nodeAdd, configFile);
                setAttribute("verb", "*", nodeAdd, configFile);
                setAttribute("path", Utils.Consts._c_ZalneLix_LC_Handler_Path, nodeAdd, configFile);
                // integratedMode limits this entry to IIS integrated-pipeline application pools;
                // classic mode uses the httpHandlers entry above.
                setAttribute("preCondition", "integratedMode", nodeAdd, configFile);
            }
        }
    }
}
