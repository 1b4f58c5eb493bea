/*
 * Records a settings page as a path plus either a Type with its owning plugin or a page name, and
 * provides a list type to hold such records.
 */
namespace GALRALIX.X3E {
	
	using System;
	using System.Collections.Generic;
	
	
	internal struct RegisteredSettingsPage {
		/// <summary>
		/// Holds a Type or a string, depending on which constructor ran.
		/// </summary>
		public object nameOrType;
		public string path;
		public RegisteredPlugin plugin;
		
		public RegisteredSettingsPage(string path, Type type, RegisteredPlugin plg) {
			this.path = path;
			this.nameOrType = type;
			this.plugin = plg;
		}
		
		public RegisteredSettingsPage(string path, string pageName) {
			this.path = path;
			this.nameOrType = pageName;
			this.plugin = null;
		}
	}

	internal class SettingsPageList : List<RegisteredSettingsPage>
	{
		public SettingsPageList()
		{
		}
	}

}
