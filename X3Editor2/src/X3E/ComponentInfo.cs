/*
 * Holds the descriptive data of one editor component in settable properties. Whether it counts as
 * internal depends only on m_isExternal, which derived classes set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GALRALIX.X3E
{
	/// <summary>
	/// A component of the editor (the editor itself or a plugin), as listed in Program.components.
	/// </summary>
	public class ComponentInfo : IX3ComponentInfo
	{
		/// <summary>
		/// This is false by default, so a component is internal unless a derived class sets it.
		/// </summary>
		protected bool m_isExternal;
		private UriList m_updateUrls = new UriList();

		public string pluginID { get; set; }
		public string pluginName { get; set; }
		public Version pluginVersion { get; set; }
		public string pluginAuthor { get; set; }
		public string pluginDescription { get; set; }
		public Icon pluginIcon { get; set; }
		public PluginFeatures features { get; set; }
		public string pluginWebUrl { get; set; }

		public bool isInternal
		{
			get { return !m_isExternal; }
		}

		public UriList updateUrls
		{
			get { return m_updateUrls; }
		}

		/// <summary>
		/// Returns the same list, seen through the interface as a sequence of Uri.
		/// </summary>
		IEnumerable<Uri> IX3ComponentInfo.updateUrls
		{
			get { return m_updateUrls; }
		}

		public virtual Type GetUnderlyingType()
		{
			return GetType();
		}
	}
}
