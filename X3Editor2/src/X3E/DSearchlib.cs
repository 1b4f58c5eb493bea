/*
 * Holds three small building blocks. SettingsKey wraps a settings Key and turns lookups into typed
 * reads; these fall back to a default when a value is missing or will not convert. Sub-keys it
 * opens or creates are wrapped in new SettingsKey objects. TextWriter writes values to an
 * underlying System.IO.TextWriter as semicolon-terminated fields, with booleans as 1 or 0 and
 * floats in invariant culture. HfsNode is the base of a tree of named nodes whose parent links
 * lead up to an Hfs root, and full paths are built by walking up to that root.
 */
using System;
using System.IO;
using static GALRALIX.Data.XmlSettings;
using GALRALIX.X2Core;
using GALRALIX.X2Core.Text;

namespace GALRALIX.X3E
{
	public class SettingsKey : IDisposable
	{
		private Key m_key;

		#region Properties

		public string name
		{
			get { return m_key.name; }
		}

		#endregion
		#region Constructors

		internal SettingsKey(Key key)
		{
			m_key = key;
		}

		#endregion
		#region Methods

		public int GetIntValue(string name)
		{
			return GetIntValue(name, 0);
		}

		/// <summary>
		/// A missing value already comes back as defaultValue through GetValue. A stored value that
		/// Convert.ToInt32 rejects, such as "abc", is caught and also yields defaultValue.
		/// </summary>
		public int GetIntValue(string name, int defaultValue)
		{
			try
			{
				return Convert.ToInt32(GetValue(name, defaultValue));
			}
			catch
			{
			}

			return defaultValue;
		}

		public string GetStringValue(string name)
		{
			return GetStringValue(name, string.Empty);
		}

		public string GetStringValue(string name, string defaultValue)
		{
			try
			{
				return Convert.ToString(GetValue(name, defaultValue));
			}
			catch
			{
			}

			return defaultValue;
		}

		public float GetFloatValue(string name)
		{
			return GetFloatValue(name, 0f);
		}

		public float GetFloatValue(string name, float defaultValue)
		{
			try
			{
				return Convert.ToSingle(GetValue(name, defaultValue));
			}
			catch
			{
			}

			return defaultValue;
		}

		public object GetValue(string name)
		{
			return GetValue(name, null);
		}

		public object GetValue(string name, object defaultValue)
		{
			// Reads on a wrapper without an underlying key return the default rather than
			// throwing.
			if (m_key == null)
			{
				return defaultValue;
			}

			return m_key.GetValue(name, defaultValue);
		}

		public void SetValue(string name, object value)
		{
			// Booleans are stored as 1 or 0, so GetIntValue reads true back as 1.
			if (value is Boolean)
				value = ((Boolean)value) ? 1 : 0;

			m_key.SetValue(name, value);
		}

		void IDisposable.Dispose()
		{
			Close();
		}

		/// <summary>
		/// Close releases nothing, so disposing through a using block has no effect on the
		/// underlying key.
		/// </summary>
		public void Close()
		{
		}

		public SettingsKey OpenSubKey(string name)
		{
			// When the underlying sub-key does not exist, null is returned instead of a wrapper,
			// so callers must check for it.
			var key = m_key.OpenSubKey(name);
			if (key == null)
			{
				return null;
			}

			return new SettingsKey(key);
		}

		public SettingsKey CreateSubKey(string name)
		{
			var key = m_key.CreateSubKey(name);
			if (key == null)
			{
				return null;
			}

			return new SettingsKey(key);
		}

		public string[] GetSubKeyNames()
		{
			return m_key.GetSubKeyNames();
		}

		public void DeleteSubKey(string name)
		{
			// Removes the named sub-key together with everything beneath it.
			m_key.DeleteSubKeyTree(name);
		}

		public string[] GetValueNames()
		{
			return m_key.GetValueNames();
		}

		public void DeleteValue(string name)
		{
			m_key.DeleteValue(name);
		}

		#endregion
	}
}

namespace GALRALIX.X2Core.Text
{
	public class TextWriter : IDisposable
	{
		/// <summary>
		/// Must be assigned before any Write call. Close flushes it and drops the reference but
		/// does not close the underlying writer.
		/// </summary>
		public System.IO.TextWriter stream;

		public void Write(uint value)
		{
			// The cast reinterprets the bits, so values above int.MaxValue are written as
			// negatives; for example 4294967295 is written as -1.
			Write((int)value, false);
		}

		public void Write(uint value, bool noSemicolon)
		{
			Write((int)value, noSemicolon);
		}

		public void Write(int value)
		{
			Write(value, false);
		}

		public void Write(int value, bool noSemicolon)
		{
			stream.Write(value);
			if (!noSemicolon)
			{
				stream.Write(';');
			}
		}

		public void Write(string value)
		{
			Write(value, false);
		}

		public void Write(string value, bool noSemicolon)
		{
			stream.Write(value);
			if (!noSemicolon)
			{
				stream.Write(';');
			}
		}

		public void Write(bool value)
		{
			Write(value, false);
		}

		public void Write(bool value, bool noSemicolon)
		{
			Write((value ? 1 : 0), noSemicolon);
		}

		public void Write(float value)
		{
			Write(value, false);
		}

		public void Write(float value, bool noSemicolon)
		{
			// The format always gives at least one and at most six decimals, with '.' as the
			// separator in every locale: 2f becomes "2.0" and 0.1234567f becomes "0.123457".
			Write(value.ToString("0.0#####", global::System.Globalization.CultureInfo.InvariantCulture), noSemicolon);
		}

		public void WriteLine()
		{
			stream.WriteLine();
		}

		public virtual void Close()
		{
			if (stream != null)
			{
				stream.Flush();
			}
			stream = null;
		}

		void IDisposable.Dispose()
		{
			Close();
		}

	}
}

namespace GALRALIX.X2Core.HFS
{
	public abstract class HfsNode
	{
		#region Properties

		public string name
		{
			get;
			internal set;
		}

		public HfsNodeType type
		{
			get;
			private set;
		}

		public HfsDirectory parent
		{
			get;
			private set;
		}

		public virtual HfsConstraints constraints
		{
			get { return parent.constraints; }
		}

		/// <summary>
		/// Follows parent links up to the top node and casts it to Hfs; the cast throws if that
		/// node is not an Hfs.
		/// </summary>
		public Hfs root
		{
			get
			{
				HfsNode node = this;
				while (node.parent != null)
				{
					node = node.parent;
				}

				return (Hfs)node;
			}
		}

		#endregion
		#region Operators

		/// <summary>
		/// Each failure throws a different exception type: null, an empty string, or any character
		/// from Path.GetInvalidFileNameChars.
		/// </summary>
		public static void CheckIsValidNodeName(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException();
			}

			if (name.Length == 0)
			{
				throw new ArgumentException("Name cannot be zero length string.", "name");
			}

			if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				throw new ApplicationException("Name contains invalid character(s).");
			}
		}

		#endregion
		#region Constructors

		public HfsNode(HfsNodeType type)
		{
			this.type = type;
		}

		#endregion
		#region Methods

		internal void SetParent(HfsDirectory parent)
		{
			this.parent = parent;
		}

		public string GetFullPath()
		{
			return GetFullPath(false);
		}

		/// <summary>
		/// An absolute path starts at the root's "name::", while a relative path leaves the root
		/// out. With root "data", directory "maps" and file "a.txt", the absolute path is
		/// "data::maps\a.txt" and the relative one is "maps\a.txt", because the root gives null and
		/// "maps" is returned without a separator.
		/// </summary>
		public string GetFullPath(bool relative)
		{
			if (parent == null)
			{
				return (relative ? null : name + "::");
			}

			var ppath = parent.GetFullPath(relative);
			if (!string.IsNullOrEmpty(ppath))
			{
				return Combine(ppath, name);
			}

			return name;
		}

		/// <summary>
		/// Joins a node path and a name with '\' (after the "catalog::" root no separator).
		/// </summary>
		internal static string Combine(string path, string name)
		{
			return path.EndsWith("::") ? path + name : path + "\\" + name;
		}

		public override string ToString()
		{
			return name;
		}

		public abstract void Rename(string newName);
		internal abstract void OnParentRenameNotification(string parentFullPath);

		#endregion
	}
}
