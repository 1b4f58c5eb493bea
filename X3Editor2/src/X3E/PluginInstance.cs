/*
 * Public wrapper that forwards commands, closing and plugin details to a PrivatePluginInstance
 * until that instance raises Closed. On that event the wrapper raises its own Closed and drops the
 * reference. From then on every member throws ObjectDisposedException through Assert.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GALRALIX.X3E.Config;
using Microsoft.Win32;

namespace GALRALIX.X3E {
	public class PluginInstance : IPluginInstance, IX3ComponentInfo {
		private PrivatePluginInstance m_instance;

		public event Func Closed;

		internal PluginInstance(PrivatePluginInstance instance) {
			m_instance = instance;
			m_instance.Closed += OnInstanceClosed;
		}

		private void Assert() {
			if(m_instance == null) {
				throw new ObjectDisposedException(GetType().FullName);
			}
		}

		/// <summary>
		/// Closed is raised before the reference is cleared, so handlers can still read plugin
		/// details.
		/// </summary>
		private void OnInstanceClosed() {
			if(Closed != null) {
				Closed();
			}
			m_instance = null;
		}

		public object DoCommand(string command, params object[] args) {
			Assert();
			return m_instance.DoCommand(command, args);
		}

		public void Close() {
			Assert();
			((IPluginInstance)m_instance).Close();
		}

		public string pluginID {
			get { Assert(); return m_instance.pluginID; }
		}

		public string pluginName {
			get { Assert(); return m_instance.pluginName; }
		}

		public Version pluginVersion {
			get { Assert(); return m_instance.pluginVersion; }
		}

		public string pluginAuthor {
			get { Assert(); return m_instance.pluginAuthor; }
		}

		public string pluginDescription {
			get { Assert(); return m_instance.pluginDescription; }
		}

		public Icon pluginIcon {
			get { Assert(); return m_instance.pluginIcon; }
		}

		public PluginFeatures features {
			get { Assert(); return m_instance.features; }
		}

		public bool isInternal {
			get { Assert(); return m_instance.isInternal; }
		}

		public IEnumerable<Uri> updateUrls {
			get { Assert(); return m_instance.updateUrls; }
		}
	}
}
