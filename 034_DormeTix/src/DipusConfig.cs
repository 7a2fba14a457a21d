/*
 * Settings object filled by XmlUtil.LoadConfig with application, parent and base paths and a
 * format version.
 */
namespace DormeTix
{
	using System;

	/********************************************* domain object ***************************************/
	public class DipusConfig
	{
		public String appPath;

		public String parent;

		public String compBasePath;

		public String pkgBasePath;

		public int version;
	}
}
