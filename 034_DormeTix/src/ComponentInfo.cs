/*
 * Plain data holders filled by XmlUtil.LoadXml: ComponentInfo names a component and its package
 * base path. Each Package carries a url, a destination and options kept both as a bit mask and as
 * a list.
 */
namespace DormeTix
{
	using System;
	using System.Collections.Generic;

	/********************************************* domain object ***************************************/
	public class ComponentInfo
	{
		public String component;

		public int version;

		public String pkgBasePath;

		public String componentVersion;

		/****************************************package Info*************************************/
		public List<Package> packages;
	}

	public class Package
	{
		public String packageName;

		public String url;

		public String destination;

		public List<PackageOptions> optionList;

		public int options;

		public bool isAppletPackage;

		public bool isQuavoTorPackage;
	}
}
