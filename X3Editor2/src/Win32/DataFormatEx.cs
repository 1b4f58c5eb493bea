/*
 * Holds string constants naming the file group descriptor and file contents data formats.
 */
namespace GALRALIX.Win32
{
	public static class DataFormatEx
	{
		public const string FileGroupDescriptor = "FileGroupDescriptor";
		public const string FileGroupDescriptorW = "FileGroupDescriptorW";
		public const string FileContents = "FileContents";
	}
}
