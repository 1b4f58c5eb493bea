using System;
using System.IO;

namespace GALRALIX.X2Core.HFS
{
	/// <summary>
	/// Base of the errors of the hierarchical file system.
	/// </summary>
	public class HfsException : ApplicationException
	{
		public HfsException()
		{
		}

		public HfsException(string message)
			:
			base(message)
		{
		}
	}

	/// <summary>
	/// Thrown while applying structural changes if the file system type forbids such operations.
	/// See FileSystem, structure config element
	/// </summary>
	public class HfsFixedStructureException : HfsException
	{
		/// <summary>
		/// Thrown when creating, deleting or renaming nodes, or opening with createNew, while
		/// fixedStructure is set.
		/// </summary>
		public HfsFixedStructureException()
			:
			base("Structure of this file system cannot be modified.")
		{

		}
	}

	/// <summary>
	/// Thrown when the name is already held by a node of the other kind: a file where a directory
	/// is created, or a directory where a file is created.
	/// </summary>
	public class HfsObjectAlreadyExistsException : HfsException
	{
		public HfsObjectAlreadyExistsException()
			:
			base("Cannot create file or directory. Object with that name already exists.")
		{

		}
	}

	/// <summary>
	/// Delete removes only empty directories.
	/// </summary>
	public class HfsDirectoryNotEmptyException : HfsException
	{
		public HfsDirectoryNotEmptyException()
			:
			base("Directory is not empty.")
		{

		}
	}

	/// <summary>
	/// Thrown for writes and structure changes while any readOnlyMask flag is set. Reading is still
	/// allowed.
	/// </summary>
	public class HfsReadonlyException : HfsException
	{
		public HfsReadonlyException()
			:
			base("This file system is read-only.")
		{

		}
	}

	public class HfsFileNotFoundException : HfsException
	{
		public HfsFileNotFoundException()
			:
			base("File does not exist.")
		{

		}
	}

}
