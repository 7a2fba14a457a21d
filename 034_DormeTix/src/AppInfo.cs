/*
 * Plain data holders filled by XmlUtil.LoadAppXml: AppInfo carries version, language, base path
 * and check-frequency values, plus a list of Component entries that each pair a ComponentID with a
 * url.
 */
namespace DormeTix
{
	using System.Collections.Generic;
	using System;

	/********************************************* domain object ***************************************/
	public class AppInfo
	{
		public String application;

		public  int version;

		public  String appVersion;

		public  String lang;

		public  String compBasePath;

		public int frequency;

		public int nagFrequency;

		public int nagFrequencyExpiration;

		public int nagFreqEx;

		public string nagFreqExType;

		public int nagFreqExExpiration;

		/****************************************component info*************************************/

		public List<Component> components;
	}

	public class Component
	{
		public ComponentID id;

		public String url;
	}
}
