/*
 * Reads three XML descriptor formats into plain objects: LoadAppXml fills AppInfo from a
 * dipus_app_ctrl element, LoadXml fills ComponentInfo from a dipus_comp_ctrl element, and
 * LoadConfig fills DipusConfig from a dipus element. Each loader requires exactly one element with
 * its tag, reads that element's children by case-insensitive name, ignores names it does not know,
 * and turns any exception into false while leaving fields already assigned on the target.
 * GetComponents and GetPackages build the child lists; AddNewPackage parses each package's
 * attributes, and applet packages are moved behind the others.
 */
namespace SbkupStub
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Xml;

    /// <summary> 
    /// Utility class used to help load and manipulate the xml.
    /// </summary>   
    public static class XmlUtil
    {
        #region Static Methods

        /// <summary>
        /// Loads the Application description XML.
        /// </summary>
        /// <param name="path">Path to the xml.</param>
        /// <param name="info">Out xml to store the data.</param>
        /// <returns>Returns true if xml is successfully loaded, false otherwise.</returns>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Xml.XmlElement", Justification = "NA")]
        public static bool LoadAppXml(string path, ref AppInfo info)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // A null XmlResolver keeps Load from resolving external entities or DTDs while
                // reading the file.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(path);

                XmlNodeList xmlNodeListCtrl = xmlDocument.GetElementsByTagName("dipus_app_ctrl");
                // GetElementsByTagName searches the whole document and is case-sensitive, so the
                // file must hold exactly one dipus_app_ctrl element; none or duplicates make the
                // load fail.
                if (xmlNodeListCtrl.Count != 1)
                {
                    return false;
                }

                XmlNode xnCtrl = xmlNodeListCtrl[0];

                // version
                string versionStr = xnCtrl.Attributes.GetNamedItem("version")?.InnerText;
                // A missing or empty version attribute leaves info.version untouched; a
                // non-numeric one such as "2a" makes TryParse write 0, which is then replaced by
                // 1.
                if (!string.IsNullOrEmpty(versionStr) && !int.TryParse(versionStr, out info.version))
                {
                    info.version = 1;
                }

                // language
                info.lang = xnCtrl.Attributes.GetNamedItem("lang")?.InnerText;

                // components
                List<Component> components = new List<Component>();

                // Enumerating the control node visits its direct children; names are lowered so
                // "Components" and "components" both match, unknown names are skipped, and a
                // repeated element is processed again with later values overwriting earlier ones.
                foreach (XmlNode xn in xnCtrl)
                {
                    switch (xn.Name.ToLower())
                    {
                        // A second components element appends into the same list, so components
                        // from both end up in info.components.
                        case "components":
                            GetComponents(xn, components);
                            info.components = components;
                            break;
                        case "updatecheckfrequency":
                            string freStr = xn.InnerText;
                            // Empty text keeps the current frequency; non-numeric text such as
                            // "weekly" falls back to 30, while any parsable number, even 0, is
                            // kept.
                            if (!string.IsNullOrEmpty(freStr) && !int.TryParse(freStr, out info.frequency))
                            {
                                info.frequency = 30;  //默认30天检查一次
                            }
                            break;

                        // This child element's text goes into appVersion as a string, apart from
                        // the integer version attribute on the root; an empty element keeps the
                        // previous appVersion.
                        case "version":
                            versionStr = xn.InnerText;
                            if (string.IsNullOrEmpty(versionStr))
                            {
                                break;
                            }

                            info.appVersion = versionStr;
                            break;
                        case "compbasepath":
                            string compBasePath = xn.InnerText;
                            if (!string.IsNullOrEmpty(compBasePath))
                            {
                                info.compBasePath = compBasePath;
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // A missing file, malformed XML or any parsing error lands here, with fields
                // assigned before the failure still set on info.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get the components for ALM ClientStub.
        /// </summary>
        /// <param name="node">Source Node to get the attributes of component.</param>
        /// <param name="components">List of components to be added.</param>
        public static void GetComponents(XmlNode node, List<Component> components)
        {
            XmlNodeList xnClients = node.ChildNodes;
            // Every child element becomes a Component whatever its name. Names outside the four known
            // ones get ComponentID.UnKnown.
            for (int i = 0; i < xnClients.Count; i++)
            {
                // Text, comment and whitespace nodes are skipped so only elements become
                // components.
                if (xnClients[i].NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                Component component = new Component();

                // Element names are matched case-insensitively, so PdfUtil and pdfutil give the
                // same id.
                string name = xnClients[i].Name.ToLower();

                switch (name)
                {
                    case "pdfutil":
                        component.id = ComponentID.PdfUtil;
                        break;
                    case "imgutil":
                        component.id = ComponentID.ImgUtil;
                        break;
                    case "sbkup":
                        component.id = ComponentID.Sbkup;
                        break;
                    case "quavotor":
                        component.id = ComponentID.QuavoTor;
                        break;
                    default:
                        component.id = ComponentID.UnKnown;
                        break;
                }

                // Only the url attribute is read, matched case-insensitively; without one,
                // component.url stays null.
                for (int j = 0; j < xnClients[i].Attributes.Count; j++)
                {
                    string value = xnClients[i].Attributes[j].InnerText;
                    switch (xnClients[i].Attributes[j].Name.ToLower())
                    {
                        case "url":
                            component.url = value;
                            break;
                    }
                }

                // add the newly created component to the existing components list
                components.Add(component);
            }
        }

        /// <summary>
        /// Loads the XML detailing downloads for Application.
        /// </summary>
        /// <param name="path">Path to the xml.</param>
        /// <param name="info">Xml to be loaded to get package details.</param>
        /// <returns>Returns true if the xml is successfully loaded, false otherwise.</returns>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Xml.XmlElement", Justification = "NA")]
        public static bool LoadXml(string path, ref ComponentInfo info)
        {
            try
            {

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(path);

                // Exactly one dipus_comp_ctrl element must exist anywhere in the file.
                XmlNodeList xmlNodeListCtrl = xmlDocument.GetElementsByTagName("dipus_comp_ctrl");
                if (xmlNodeListCtrl.Count != 1)
                {
                    return false;
                }

                XmlNode xnCtrl = xmlNodeListCtrl[0];

                // version
                string versionStr = xnCtrl.Attributes.GetNamedItem("version")?.InnerText;
                // Same version rule as LoadAppXml: absent or empty keeps the value, unparsable
                // text becomes 1.
                if (!string.IsNullOrEmpty(versionStr) && !int.TryParse(versionStr, out info.version))
                {
                    info.version = 1;
                }

                // packages
                List<Package> packages = new List<Package>();

                foreach (XmlNode xn in xnCtrl)
                {
                    switch (xn.Name.ToLower())
                    {
                        // A second packages element appends into the same list, which GetPackages
                        // sorts again as a whole.
                        case "packages":
                            GetPackages(xn, packages);
                            info.packages = packages;
                            break;
                        // The component text is stored even when empty, unlike the version and
                        // pkgbasepath cases.
                        case "component":
                            info.component = xn.InnerText;
                            break;

                        case "version":
                            versionStr = xn.InnerText;
                            if (string.IsNullOrEmpty(versionStr))
                            {
                                break;
                            }

                            info.componentVersion = versionStr;
                            break;
                        case "pkgbasepath":
                            string pkgBasePath = xn.InnerText;
                            if (string.IsNullOrEmpty(pkgBasePath))
                            {
                                break;
                            }

                            info.pkgBasePath = pkgBasePath;
                            break;
                        // The updatewinzip element sets needUpdateQuavotor: exactly "1" gives
                        // true, any other non-empty text such as "true" or "yes" gives false, and
                        // an empty element leaves the field as it was.
                        case "updatewinzip":
                            string needUpdateQuavotorStr = xn.InnerText;
                            if (!string.IsNullOrEmpty(needUpdateQuavotorStr))
                            {
                                info.needUpdateQuavotor = needUpdateQuavotorStr == "1" ? true : false;
                            }
                            break;
                    } // switch
                } // foreach
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get the packages for the component.
        /// </summary>
        /// <param name="node">Source node to get the attributes of component.</param>
        /// <param name="packages">List of packages to be added.</param>
        public static void GetPackages(XmlNode node, List<Package> packages)
        {
            XmlNodeList xnClients = node.ChildNodes;

            for (int i = 0; i < xnClients.Count; i++)
            {
                if (xnClients[i].NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                // The package name is the element's tag exactly as written, not lowered, and
                // CheckAppletName decides from that name whether it counts as an applet package.
                Package package = new Package();
                package.packageName = xnClients[i].Name;
                package.isAppletPackage = CommonUtil.CheckAppletName(xnClients[i].Name);
                // AddNewPackage fills the same instance it is given and returns it.
                packages.Add(XmlUtil.AddNewPackage(xnClients[i], package));
            }
            // OrderBy is a stable sort and false orders before true, so non-applet packages come
            // first in document order, then applet packages in document order. Example: A
            // (applet), B, C (applet) becomes B, A, C.
            List<Package> orderedPackages = packages.OrderBy(o => o.isAppletPackage).ToList();
            // The sorted copy is written back into the caller's list because the caller holds that
            // list reference.
            packages.Clear();
            packages.AddRange(orderedPackages);
        }

        /// <summary>
        /// Add a package to the list of packages.
        /// </summary>
        /// <param name="node">Source node to retrieve the attributes.</param>
        /// <param name="package">Package to fill with the attributes.</param>
        /// <returns>Package.</returns>
        public static Package AddNewPackage(XmlNode node, Package package)
        {
            package.optionList = new List<PackageOptions>();
            package.options = 0;

            // Attribute names are case-insensitive; url and destination keep their values as
            // written, and other attributes are ignored.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                switch (attribute.Name.ToLower())
                {
                    case "url":
                        package.url = attribute.Value;
                        break;
                    case "destination":
                        package.destination = attribute.Value;
                        break;
                    case "options":
                        // Options is a comma list; each recognised word sets one bit and appends
                        // an enum entry. Example: "copy,install" gives options 3 (1|2) and
                        // optionList [Copy, Install]. Entries are not trimmed, so "copy, install"
                        // matches only copy; unknown words are skipped, and a repeated word adds a
                        // second list entry while the bit stays the same.
                        string[] optionList = attribute.Value.Split(new[] { ',' });
                        for (int iOption = 0; iOption < optionList.Length; iOption++)
                        {
                            switch (optionList[iOption].ToLower())
                            {
                                case "copy":
                                    {
                                        package.options |= 1;
                                        package.optionList.Add(PackageOptions.Copy);
                                    } break;
                                case "install":
                                    {
                                        package.options |= 2;
                                        package.optionList.Add(PackageOptions.Install);
                                    } break;
                                case "remove":
                                    {
                                        package.options |= 4;
                                        package.optionList.Add(PackageOptions.Remove);
                                    } break;
                                case "noremove":
                                    {
                                        package.options |= 8;
                                        package.optionList.Add(PackageOptions.NoRemove);
                                    } break;
                                case "uninstall":
                                    {
                                        package.options |= 16;
                                        package.optionList.Add(PackageOptions.Uninstall);
                                    } break;
                                case "nouninstall":
                                    {
                                        package.options |= 32;
                                        package.optionList.Add(PackageOptions.NoUninstall);
                                    } break;
                            }
                        }
                        break;
                }
            }

            return package;
        }

        /// <summary>
        /// Loads the Config XML.
        /// </summary>
        /// <param name="path">Path to the xml.</param>
        /// <param name="info">Out xml to store the data.</param>
        /// <returns>Returns true if xml is successfully loaded,false otherwise.</returns>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Xml.XmlElement", Justification = "NA")]
        public static bool LoadConfig(string path, ref DipusConfig config)
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(path);

                // The file must contain exactly one dipus element.
                XmlNodeList xmlNodeListCtrl = xmlDocument.GetElementsByTagName("dipus");
                if (xmlNodeListCtrl.Count != 1)
                {
                    return false;
                }

                XmlNode xnCtrl = xmlNodeListCtrl[0];

                // version
                string versionStr = xnCtrl.Attributes.GetNamedItem("version")?.InnerText;
                if (!string.IsNullOrEmpty(versionStr) && !int.TryParse(versionStr, out config.version))
                {
                    config.version = 1;
                }

                // Each of the four path elements is stored only when its text is non-empty, so an
                // empty element keeps any value already on config.
                foreach (XmlNode xn in xnCtrl)
                {
                    switch (xn.Name.ToLower().ToLower())
                    {
                        case "apppath":
                            if (string.IsNullOrEmpty(xn.InnerText))
                            {
                                break;
                            }

                            config.appPath = xn.InnerText;
                            break;
                        case "parent":
                            if (string.IsNullOrEmpty(xn.InnerText))
                            {
                                break;
                            }

                            config.parent = xn.InnerText;
                            break;
                        case "compbasepath":
                            if (string.IsNullOrEmpty(xn.InnerText))
                            {
                                break;
                            }
                            config.compBasePath = xn.InnerText;
                            break;
                        case "pkgbasepath":
                            {
                                string pkgBasePath = xn.InnerText;
                                if (!string.IsNullOrEmpty(pkgBasePath))
                                {
                                    config.pkgBasePath = pkgBasePath;
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including a missing file, returns false with earlier fields left
                // set on config.
                return false;
            }

            return true;
        }
        #endregion
    }
}
