/*
 * Parses three XML control formats into domain objects. An app control document fills AppInfo and
 * its Component list, a component control document fills ComponentInfo and its Package list, and a
 * configuration document fills DipusConfig. Each loader clears XmlResolver, requires exactly one
 * element with its expected tag, reads that element's version attribute and walks its direct
 * children by lower-cased name. Any exception makes a loader return false, but fields already
 * assigned stay on the passed object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Collections;
using System.Runtime.CompilerServices;
using System.IO.Packaging;

namespace DormeTix
{
	public static class XmlUtil
	{
		/***********************Load AppCtrl.xml************************/


		public static bool LoadAppXml(string path, ref AppInfo info)
		{
			// info must be non-null, since fields are written straight into it. The method returns
			// true even when no recognized child is found.
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				// With no resolver, external DTDs and entities are not fetched while loading.
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(path);
				XmlNodeList xnl = xmlDoc.GetElementsByTagName("dipus_app_ctrl");
				XmlNode appNode;
				// GetElementsByTagName searches the whole document, so zero matches or several
				// matches both give false, with info left unchanged.
				if (xnl.Count != 1)
				{
					return false;
				}
				XmlNode ctrlNode = xnl[0];

				/* <version>
				 * 1.0
				 * </version>
				 */
				string version = ctrlNode.Attributes.GetNamedItem("version")?.InnerText;
				// A missing or empty attribute leaves info.version as it was. A non-integer such
				// as "1.0" fails TryParse and becomes 1.
				if (!String.IsNullOrEmpty(version))
				{
					if (!Int32.TryParse(version, out info.version))
					{
						info.version = 1; //default
					}
				}

				info.lang = ctrlNode.Attributes.GetNamedItem("lang")?.InnerText;
				List<Component> components = new List<Component>();

				/*<UpdateCheckFrequency>
					 * 30
                        </UpdateCheckFrequency>
                        */

				IEnumerator it = ctrlNode.GetEnumerator();
				while (it.MoveNext())
				{
					appNode = (XmlNode)it.Current;
					string nodeName = appNode.Name.ToLower();

					// Every "components" child appends to the same list, so several such elements
					// merge into one info.components list.
					if (nodeName.ToLower().Equals("components"))
					{//components

						XmlUtil.GetComponents(appNode, components);
						info.components = components;
					}
					else
					{
						switch (nodeName.ToLower())
						{
							case "updatecheckfrequency":
								string frequencyStr = appNode.InnerText;
								// Empty text leaves info.frequency unchanged; non-numeric text
								// sets it to 30.
								if (!string.IsNullOrEmpty(frequencyStr) && !Int32.TryParse(frequencyStr, out info.frequency))
								{//set default value

									info.frequency = 30;

								}
								continue;
							// The nag cases read nothing, so the nag fields keep whatever values
							// they already had.
							case "nagfrequency":
								break;
							case "nagfrequencyexpiration":
								break;
							case "nagfreqex":
								break;
							case "nagfreqextype":
								break;
							case "nagfreqexexpiration":
								break;
							case "version":
								// An empty version element is skipped and leaves appVersion
								// unchanged.
								string cversion = appNode.InnerText;
								if (string.IsNullOrEmpty(cversion))
								{//set default value
									continue;

								}
								info.appVersion = cversion;

								break;
							case "compbasepath":
								string pkgbasepath = appNode.InnerText;
								if (!string.IsNullOrEmpty(pkgbasepath))
								{
									info.compBasePath = pkgbasepath;
								}
								continue;
							default:
								continue;
						}
					}
				}
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Adds one Component for every child node, including comment and text nodes, which get
		/// UnKnown. Only the "url" attribute is kept. Nodes without attributes get no url.
		/// </summary>
		public static void GetComponents(XmlNode node, List<Component> components)
		{
			// Names are matched in lower case, so "PdfUtil" and "pdfutil" give the same id. If
			// several attributes match "url" ignoring case, the last one wins.
			XmlNodeList nodeList = node.ChildNodes;
			int count = nodeList.Count;
			for (int i = 0; i < count; i++)
			{
				Component component = new Component();
				string nodeName = nodeList[i].Name.ToLower();
				switch (nodeName)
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
					case "asposelibs":
						component.id = ComponentID.AsposeLibs;
						break;
					case "quavotor":
						component.id = ComponentID.DormeTix;
						break;
					default:
						component.id = ComponentID.UnKnown;
						break;
				}

				// Text and comment nodes have null Attributes, which the null check turns into
				// zero attributes.
				int acount = nodeList[i].Attributes?.Count ?? 0;
				for (int a = 0; a < acount; a++)
				{
					string value = nodeList[i].Attributes[a].InnerText;
					if (nodeList[i].Attributes[a].Name.ToLower() == "url")
					{
						component.url = value;
					}
				}
				components.Add(component);
			}
		}
		/***********************Load Component.xml************************/
		public static bool LoadXml(string path, ref ComponentInfo info)
		{
			// Works like LoadAppXml: an unparsable version attribute becomes 1, every "packages"
			// child appends to one list, and the text of a "component" element is stored without
			// any emptiness check.
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(path);
				XmlNodeList xnl = xmlDoc.GetElementsByTagName("dipus_comp_ctrl");
				XmlNode appNode;
				if (xnl.Count != 1)
				{
					return false;
				}
				XmlNode ctrlNode = xnl[0];

				/* <version>
				 * 1.0
				 * </version>
				 */
				string version = ctrlNode.Attributes.GetNamedItem("version")?.InnerText;
				if (!String.IsNullOrEmpty(version))
				{
					if (!Int32.TryParse(version, out info.version))
					{
						info.version = 1; //default
					}
				}

				List<Package> packages = new List<Package>();

				IEnumerator it = ctrlNode.GetEnumerator();
				while (it.MoveNext())
				{
					appNode = (XmlNode)it.Current;
					string nodeName = appNode.Name.ToLower();

					if (nodeName.ToLower().Equals("packages"))
					{//Packages

						XmlUtil.GetPackages(appNode, packages);
						info.packages = packages;
					}
					else
					{
						switch (nodeName.ToLower())
						{
							case "component":
								info.component = appNode.InnerText;
								continue;
							case "version":
								string cversion = appNode.InnerText;
								if (string.IsNullOrEmpty(cversion))
								{//set default value
									continue;

								}
								info.componentVersion = cversion;

								break;
							case "pkgbasepath":
								string pkgbasepath = appNode.InnerText;
								if (!string.IsNullOrEmpty(pkgbasepath))
								{
									info.pkgBasePath = pkgbasepath;
								}
								continue;
							default:
								continue;
						}
					}
				}

			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Adds one Package per child element, named after the element.
		/// </summary>
		public static void GetPackages(XmlNode node, List<Package> packages)
		{
			// Only element children become packages. Each package's applet and main-program flags
			// come from CommonUtil checks on the element name, before its attributes are read.
			XmlNodeList nodeList = node.ChildNodes;
			int count = nodeList.Count;
			for (int i = 0; i < count; i++)
			{
				if (nodeList[i].NodeType != XmlNodeType.Element)
				{
					continue;
				}
				Package package = new Package();
				package.packageName = nodeList[i].Name;
				package.isAppletPackage = CommonUtil.CheckAppletName(nodeList[i].Name);
				package.isQuavoTorPackage = CommonUtil.CheckQuavoTorName(nodeList[i].Name);

				packages.Add(XmlUtil.AddNewPackage(nodeList[i], package));
			}
			packages = packages.OrderBy(o => o.isAppletPackage).ToList();
		}

		/// <summary>
		/// Resets the options on the given Package, fills it from the element's attributes and
		/// returns the same instance. Option tokens are split on ',' and compared in lower case
		/// without trimming, so " install" after a space matches nothing. Unknown tokens are
		/// ignored.
		/// </summary>
		public static Package AddNewPackage(XmlNode node, Package package)
		{
			package.optionList = new List<PackageOptions>();
			package.options = 0;
			foreach (XmlAttribute attr in node.Attributes)
			{
				string nodeName = attr.Name.ToLower();
				switch (nodeName)
				{
					case "url":
						package.url = attr.Value;
						continue;
					case "destination":
						package.destination = attr.Value;
						continue;
					case "options":
						string[] opts = attr.Value.Split(new char[] { ',' });

						for (int i = 0; i < opts.Length; i++)
						{
							switch (opts[i].ToLower())
							{
								// "Copy,Remove" gives options 0x1 | 0x4 = 5 and the list [Copy,
								// Remove]. Repeating a token leaves the mask the same but adds it
								// to the list again.
								case "copy":
									package.options = package.options | 0x1;
									package.optionList.Add(PackageOptions.Copy);
									break;
								case "install":
									package.options = package.options | 0x2;
									package.optionList.Add(PackageOptions.Install);
									break;
								case "remove":
									package.options = package.options | 0x4;
									package.optionList.Add(PackageOptions.Remove);
									break;
								case "noremove":
									package.options = package.options | 0x8;
									package.optionList.Add(PackageOptions.NoRemove);
									break;
								case "uninstall":
									package.options = package.options | 0x10;
									package.optionList.Add(PackageOptions.Uninstall);
									break;
								case "nouninstall":
									package.options = package.options | 0x20;
									package.optionList.Add(PackageOptions.NoUninstall);
									break;
							}
						}
						continue;
					default:
						continue;
				}
			}
			return package;
		}
		/***********************Load configure file************************/
		public static bool LoadConfig(string path, ref DipusConfig config)
		{
			// Works like the other loaders: it needs exactly one element with the expected tag,
			// and an unparsable version becomes 1. Empty child elements are skipped, so earlier
			// values in config stay.
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(path);
				XmlNodeList xnl = xmlDoc.GetElementsByTagName("dipus");
				XmlNode ctrlNode;
				if (xnl.Count != 1)
				{
					return false;
				}
				ctrlNode = xnl[0];

				/* <version>
				 * 1.0
				 * </version>
				 */
				string version = ctrlNode.Attributes.GetNamedItem("version")?.InnerText;
				if (!String.IsNullOrEmpty(version))
				{
					if (!Int32.TryParse(version, out config.version))
					{
						config.version = 1; //default
					}
				}

				IEnumerator it = ctrlNode.GetEnumerator();
				while (it.MoveNext())
				{
					// ctrlNode is reused for the current child. The enumerator was taken from the
					// root element earlier, so the loop still walks the root's children.
					ctrlNode = (XmlNode)it.Current;
					switch (ctrlNode.Name.ToLower().ToLower())
					{
						//get info about the application path
						case "apppath":
							if (string.IsNullOrEmpty(ctrlNode.InnerText))
							{
								continue;
							}
							config.appPath = ctrlNode.InnerText;
							break;

						case "parent":
							if (string.IsNullOrEmpty(ctrlNode.InnerText))
							{
								continue;
							}
							config.parent = ctrlNode.InnerText;
							break;

						//get info about the component path
						case "compbasepath":
							if (string.IsNullOrEmpty(ctrlNode.InnerText))
							{
								continue;
							}
							config.compBasePath = ctrlNode.InnerText;
							break;

						//get info about the package path
						case "pkgbasepath":
							if (!string.IsNullOrEmpty(ctrlNode.InnerText))
							{
								config.pkgBasePath = ctrlNode.InnerText;
							}
							continue;
						default:
							continue;
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
	}
}
