using System;
using System.Xml;

namespace Welmenex.Silverlight.WindowsPhone
{
	/// <summary>
	/// Helper for reading the WMAppManifest.xml.
	/// </summary>
	public class WmAppManifestHelper
	{
		/// <summary>
		/// Gets the app attribute.
		/// </summary>
		/// <param name="attributeName">Name of the attribute.</param>
		/// <returns>Value of the requested attribute.</returns>
		public static string GetAppAttribute(string attributeName)
		{
			// XmlXapResolver lets the manifest be read from inside the app package.
			var xrs = new XmlReaderSettings { XmlResolver = new XmlXapResolver() };

			using (var reader = XmlReader.Create("WMAppManifest.xml", xrs))
			{
				// If no App element is found the reader ends at end of file, and IsStartElement
				// then reports false.
				reader.ReadToDescendant("App");

				if (!reader.IsStartElement())
				{
					throw new FormatException("WMAppManifest.xml is missing App");
				}

				// Returns null when the App element lacks the attribute.
				return reader.GetAttribute(attributeName);
			}
		}

		/// <summary>
		/// Gets the version.
		/// </summary>
		/// <returns>Value of the app attribute Version.</returns>
		public static string GetVersion()
		{
			return GetAppAttribute("Version");
		}

		/// <summary>
		/// Gets the version major minor.
		/// </summary>
		/// <returns></returns>
		public static string GetVersionMajorMinor()
		{
			// A null version makes Split throw.
			var version = GetVersion();
			var versions = version.Split('.');
			return versions.Length > 1 ? string.Format("{0}.{1}", versions[0], versions[1]) : version;
		}

		/// <summary>
		/// Gets the application title.
		/// </summary>
		/// <returns>Value of the app attribute Title.</returns>
		public static string GetApplicationTitle()
		{
			return GetAppAttribute("Title");
		}
	}
}
