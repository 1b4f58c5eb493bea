using System;
using GALRALIX.Data;

namespace GALRALIX.X2Core.HFS
{
	/// <summary>
	/// Specifies the type constraints for a file system.
	/// </summary>
	[Flags]
	public enum HfsConstraints
	{
		none = 0,
		fixedStructure = 1,
		readOnlyMask = 2,
		/// <summary>
		/// readOnly is fixedStructure | readOnlyMask (1 | 2), so a read-only system also has a
		/// fixed structure; test the readOnlyMask bit to ask about write access alone.
		/// </summary>
		readOnly = 3,
		ReadOnly = readOnly,
	}

	/// <summary>
	/// Determines how compression and decompression is handled on a file based on it's extension
	/// and a dedicated extension list in the file system.
	/// </summary>
	public enum CompressionType
	{
		none,//uncompressed
		None = none,
		pck,//use .pck algorithm
		deflate
	}

	/// <summary>
	/// Specifies nodes types
	/// </summary>
	[Flags]
	public enum HfsNodeKind
	{
		file=1,
		File = file,
		directory=2,
		/// <summary>
		/// any is file | directory (1 | 2), so it matches both kinds.
		/// </summary>
		any = 3
	}

	/// <summary>
	/// Specifies nodes types
	/// </summary>
	public enum HfsNodeType
	{
		file,
		directory,
		File = file,
		Directory = directory,
		/// <summary>
		/// folder is another name for directory and has the same value.
		/// </summary>
		folder = directory
	}

	/// <summary>
	/// Speicifies where the data stream is located.
	/// </summary>
	public enum HfsFileStorage
	{
		fileSystem,
		catalog
	}

	/// <summary>
	/// Determines how find operation should treat input argument.
	/// </summary>
	public enum HfsFindOption
	{
		match,
		wildcard,
		regexp,
		/// <summary>Wildcard search that leaves directories out.</summary>
		ExcludeDirs
	}

	/// <summary>
	/// Custom flags for use by the plugin.
	/// </summary>
	[Flags]
	public enum HfsFlags
	{
		none = 0,
		multipleSources = 1
	}

}
