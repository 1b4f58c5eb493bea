using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GALRALIX.Text;

namespace GALRALIX.X2Core.HFS
{
	/// <summary>
	/// A directory node. Children are kept in name order (case-insensitive); paths use '\'.
	/// </summary>
	public class HfsDirectory : HfsNode, IEnumerable<HfsNode>
	{
		List<HfsNode> m_nodes = new List<HfsNode>();

		public HfsDirectory(string name)
			: base(HfsNodeType.directory)
		{
			this.name = name;
		}

		#region Properties

		public int count
		{
			get { return m_nodes.Count; }
		}

		public HfsNode this[int index]
		{
			get { return m_nodes[index]; }
		}

		#endregion
		#region Lookup

		public int IndexOf(HfsNode node)
		{
			return m_nodes.IndexOf(node);
		}

		/// <summary>
		/// Binary search of a child name; the complement of the insert position when not found.
		/// </summary>
		int IndexOfName(string name)
		{
			// Relies on m_nodes being sorted with the same OrdinalIgnoreCase comparison that Add
			// uses. For example, with children [a, c], searching "b" ends with lo = 1 and returns
			// ~1 = -2, and Add inserts at ~(-2) = 1.
			int lo = 0, hi = m_nodes.Count - 1;
			while (lo <= hi)
			{
				int mid = (lo + hi) / 2;
				int c = string.Compare(m_nodes[mid].name, name, StringComparison.OrdinalIgnoreCase);
				if (c == 0)
					return mid;
				if (c < 0)
					lo = mid + 1;
				else
					hi = mid - 1;
			}
			return ~lo;
		}

		HfsNode GetChild(string name)
		{
			int index = IndexOfName(name);
			return index >= 0 ? m_nodes[index] : null;
		}

		static bool IsKind(HfsNode node, HfsNodeKind kind)
		{
			return (kind & (node is HfsDirectory ? HfsNodeKind.directory : HfsNodeKind.file)) != 0;
		}

		/// <summary>
		/// Finds a node by a relative path, case-insensitively. A last part without extension also matches "name.ext".
		/// </summary>
		public HfsNode FindFirst(string path)
		{
			return FindFirst(path, HfsNodeKind.any);
		}

		public HfsNode FindFirst(string path, HfsNodeKind kind)
		{
			return Find(path, kind, true);
		}

		/// <summary>
		/// Finds a node by its exact relative path (null or empty: this directory).
		/// </summary>
		public HfsNode FindPath(string path)
		{
			return Find(path, HfsNodeKind.any, false);
		}

		HfsNode Find(string path, HfsNodeKind kind, bool matchWithoutExtension)
		{
			// Both separators are accepted, and empty parts are dropped, so "\a\\b" resolves like
			// "a\b".
			string[] parts = (path ?? "").Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				return IsKind(this, kind) ? this : null;

			HfsDirectory dir = this;
			// An intermediate part that is missing or is a file ends the walk with null.
			for (int i = 0; i < parts.Length - 1 && dir != null; i++)
				dir = dir.GetChild(parts[i]) as HfsDirectory;
			if (dir == null)
				return null;

			string name = parts[parts.Length - 1];
			HfsNode node = dir.GetChild(name);
			if (node != null && IsKind(node, kind))
				return node;
			if (!matchWithoutExtension || System.IO.Path.HasExtension(name))
				return null;
			// Only reached when the last part has no extension. It returns the first child in name
			// order whose name minus its extension matches, so "readme" finds "readme.txt".
			return dir.m_nodes.Find(n => IsKind(n, kind) &&
				string.Equals(System.IO.Path.GetFileNameWithoutExtension(n.name), name, StringComparison.OrdinalIgnoreCase));
		}

		public IEnumerable<HfsNode> Find(string pattern, HfsFindOption option)
		{
			return Find(pattern, option, false);
		}

		/// <summary>
		/// Finds the nodes whose names match the last part of the pattern in the directory its other parts name.
		/// </summary>
		public IEnumerable<HfsNode> Find(string pattern, HfsFindOption option, bool recursive)
		{
			List<HfsNode> result = new List<HfsNode>();
			// the dir part is split off first: Wildcard treats '\' as its escape char
			int pos = pattern.LastIndexOf('\\');
			// A leading '\' gives an empty dir part, which FindPath resolves to this directory.
			HfsDirectory dir = pos < 0 ? this : FindPath(pattern.Substring(0, pos)) as HfsDirectory;
			if (dir == null)
				return result;

			string name = pattern.Substring(pos + 1);
			Predicate<string> match;
			switch (option)
			{
				case HfsFindOption.match:
					match = n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase);
					break;
				case HfsFindOption.regexp:
					// Not anchored: the pattern matches anywhere in the name.
					match = new Regex(name, RegexOptions.IgnoreCase).IsMatch;
					break;
				default:
					match = new Wildcard(name).IsFileNameMatch;
					break;
			}
			// Only ExcludeDirs drops directories, and it matches by wildcard through the default
			// case.
			dir.Find(match, option == HfsFindOption.ExcludeDirs, recursive, result);
			return result;
		}

		void Find(Predicate<string> match, bool excludeDirs, bool recursive, List<HfsNode> result)
		{
			foreach (HfsNode node in m_nodes)
			{
				bool isDir = node is HfsDirectory;
				if (!(isDir && excludeDirs) && match(node.name))
					result.Add(node);
				// Subdirectories are searched even when their own name did not match or
				// directories are excluded.
				if (isDir && recursive)
					((HfsDirectory)node).Find(match, excludeDirs, recursive, result);
			}
		}

		#endregion
		#region Structure changes

		void CheckConstraints(bool structureChange)
		{
			// Read-only is checked first, so a read-only, fixed tree reports HfsReadonlyException.
			if ((constraints & HfsConstraints.readOnlyMask) != 0)
				throw new HfsReadonlyException();
			if (structureChange && (constraints & HfsConstraints.fixedStructure) != 0)
				throw new HfsFixedStructureException();
		}

		/// <summary>
		/// Creates a sub directory, or returns the existing one of that name. Directories are virtual.
		/// </summary>
		public HfsDirectory CreateDirectory(string name)
		{
			// An existing directory is returned before any constraint check, so this also succeeds
			// on a read-only tree.
			HfsNode node = GetChild(name);
			if (node is HfsDirectory)
				return (HfsDirectory)node;
			CheckConstraints(true);
			if (node != null)
				throw new HfsObjectAlreadyExistsException();
			CheckIsValidNodeName(name);

			HfsDirectory dir = new HfsDirectory(name);
			Add(dir);
			return dir;
		}

		/// <summary>
		/// Creates (or replaces) a file in this directory and opens it for writing data of srcType, stored as dstType.
		/// </summary>
		public HfsFile CreateFile(string name, X2FD.FileType srcType, X2FD.FileType dstType, out X2FD.File file)
		{
			HfsNode node = GetChild(name);
			// Replacing an existing file counts as a content change; only a new name counts as a
			// structure change.
			CheckConstraints(node == null);
			if (node is HfsDirectory)
				throw new HfsObjectAlreadyExistsException();
			CheckIsValidNodeName(name);

			string physicalName = Combine(GetFullPath(), name);
			// Opened before the node list is touched, so if this throws, the tree is unchanged.
			file = X2FD.File.OpenConvert(physicalName, X2FD.CreateDisposition.CreateAlways, srcType, dstType);
			if (node is HfsFile && string.Equals(((HfsFile)node).physicalName, physicalName, StringComparison.OrdinalIgnoreCase))
				return (HfsFile)node; // overwritten in place: the views keep showing this node
			if (node != null)
				m_nodes.Remove(node);
			HfsFile result = new HfsFile(name, physicalName);
			Add(result);
			return result;
		}

		/// <summary>
		/// Deletes a file, or an empty directory.
		/// </summary>
		public void Delete(HfsNode node)
		{
			// Every delete counts as a structure change, for files as well as directories.
			CheckConstraints(true);
			if (node is HfsDirectory)
			{
				if (((HfsDirectory)node).count > 0)
					throw new HfsDirectoryNotEmptyException();
			}
			else
			{
				((HfsFile)node).Delete();
			}
			// Removed from the list only after the physical delete returned.
			m_nodes.Remove(node);
		}

		public override void Rename(string newName)
		{
			CheckIsValidNodeName(newName);
			if ((constraints & HfsConstraints.fixedStructure) != 0)
				throw new HfsFixedStructureException();

			string oldName = name;
			// Set before GetFullPath, so the children receive the new path.
			name = newName;
			string fullPath = GetFullPath();
			// Iterates over a copy, so changes to m_nodes during the notifications cannot break
			// the enumeration.
			foreach (HfsNode node in m_nodes.ToArray())
				node.OnParentRenameNotification(fullPath);
			if (parent != null)
				parent.ChildRenamedNotification(this, oldName);
		}

		internal override void OnParentRenameNotification(string parentFullPath)
		{
			string fullPath = Combine(parentFullPath, name);
			foreach (HfsNode node in m_nodes.ToArray())
				node.OnParentRenameNotification(fullPath);
		}

		/// <summary>
		/// Keeps the name order after a child got a new name.
		/// </summary>
		internal void ChildRenamedNotification(HfsNode node, string oldName)
		{
			// Remove and reinsert, so the binary search in IndexOfName keeps seeing a sorted list.
			m_nodes.Remove(node);
			Add(node);
		}

		internal void Add(HfsNode node)
		{
			int index = IndexOfName(node.name);
			// On an equal name, the node goes before the existing one; callers that need unique
			// names remove the old node first.
			m_nodes.Insert(index < 0 ? ~index : index, node);
			node.SetParent(this);
		}

		/// <summary>
		/// Adds a file by its virtual path, creating the directories on the way. The file overlays the file of the
		/// same name, and in the game's file system also the one with or without ".pck" in place of the extension
		/// (the game's compressed form of a file); a single catalog lists both.
		/// </summary>
		internal HfsFile AddFile(string virtualPath, string physicalName)
		{
			// Only '\' splits here, unlike Find. An empty virtualPath leaves no parts, and the
			// indexing below throws.
			string[] parts = virtualPath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
			HfsDirectory dir = this;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				HfsDirectory sub = dir.GetChild(parts[i]) as HfsDirectory;
				if (sub == null)
					dir.Add(sub = new HfsDirectory(parts[i]));
				dir = sub;
			}

			string name = parts[parts.Length - 1];
			HfsNode old = dir.GetChild(name);
			// Only a file is replaced. A directory of the same name stays, and the new file is
			// inserted beside it.
			if (old is HfsFile)
				dir.m_nodes.Remove(old);
			if (this is MergedHfs && System.IO.Path.HasExtension(name))
			{
				// names starting with "stem." stand together in name order
				string stem = System.IO.Path.GetFileNameWithoutExtension(name) + ".";
				bool isPck = name.EndsWith(".pck", StringComparison.OrdinalIgnoreCase);
				int index = dir.IndexOfName(stem);
				// The index advances only when nothing was removed. For example, adding "x.pck"
				// drops "x.txt", while adding "x.txt" drops only "x.pck". "x.a.b" is never
				// touched, because it holds a second dot after the stem.
				for (index = index < 0 ? ~index : index; index < dir.m_nodes.Count && dir.m_nodes[index].name.StartsWith(stem, StringComparison.OrdinalIgnoreCase); )
				{
					HfsNode n = dir.m_nodes[index];
					if (n is HfsFile && n.name.IndexOf('.', stem.Length) < 0 && (isPck || n.name.EndsWith(".pck", StringComparison.OrdinalIgnoreCase)))
						dir.m_nodes.RemoveAt(index);
					else
						index++;
				}
			}

			HfsFile file = new HfsFile(name, physicalName);
			dir.Add(file);
			return file;
		}

		#endregion
		#region IEnumerable

		public IEnumerator<HfsNode> GetEnumerator()
		{
			return m_nodes.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
