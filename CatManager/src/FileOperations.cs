/*
 * Copies files into an HFS directory ("add"), extracts HFS files to disk ("extract"), and deletes
 * HFS nodes, each on a dedicated worker thread. A public Begin method builds the file list on the
 * caller's thread, shows a ProgressDialog, makes an engine and starts ThreadProc, which calls the
 * engine once per entry. Two ManualResetEvents, shared by the worker and the UI-thread
 * Cancel/Pause/Resume methods, gate each step. Engines marshal error and overwrite prompts to the
 * progress dialog's thread through Control.Invoke. The volatile Busy flag allows one operation at
 * a time.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

using GALRALIX.X2Core.HFS;
using GALRALIX.X2Core.X2FD;
using GALRALIX.Text;
using GALRALIX.Win32;
using GALRALIX.IO;

using File = GALRALIX.X2Core.X2FD.File;
using Path = System.IO.Path;
using Exception = System.Exception;

namespace GALRALIX.X3E.CatManager
{
	class FileOperations : IDisposable
	{
		#region CopyPreset
		/// <summary>
		/// auto defers to AddFilesPreset.defaultCompressionMethod, pck maps to FileType.PFS and
		/// deflate to FileType.Deflate, as GetCompressionMethod resolves them.
		/// </summary>
		public enum CompressionMethod
		{
			auto,
			pck,
			deflate
		}

		/// <summary>
		/// Read by AddCopyEngine.OpenSourceAndGetDestinationInfo: never stores everything
		/// uncompressed, always compresses every uncompressed source, and auto compresses an
		/// uncompressed source only when ShouldCompressFile accepts its name.
		/// </summary>
		public enum CompressionPolicy
		{
			auto,
			always,
			never
		}

		/// <summary>
		/// overwrite and skip preset CopyEngine's all-file flags in its constructor, so no dialog
		/// is shown; ask prompts on each name clash.
		/// </summary>
		public enum OverwritePolicy
		{
			ask,
			overwrite,
			skip
		}

		public class CopyPresetBase
		{
			public OverwritePolicy overwritePolicy;
		}

		public class ExtensionList : List<string>
		{
			public enum Type
			{
				whitelist,
				blacklist
			}

			public Type type;
		}

		/// <summary>
		/// Turns each pattern of an ExtensionList into a Wildcard and keeps the list's
		/// whitelist/blacklist type, which ShouldCompressFile uses to invert the match result.
		/// </summary>
		public class CompressionFilter : List<Wildcard>
		{
			public ExtensionList.Type type;

			public CompressionFilter(ExtensionList list)
				:
				base()
			{
				this.type = list.type;

				foreach (string filter in list)
					Add(new Wildcard(filter));
			}
		}

		public class ExtractFilesPreset : CopyPresetBase
		{
			public bool decompress;
			public string directory;
			public MimeRenameRules mimeRenameRules;
			public ExtensionRenameRules extensionRenameRules;
			public bool queueBobFiles;

			/// <summary>
			/// Extraction decompresses by default; with false, sources are opened as
			/// FileType.Uncompressed and copied byte for byte.
			/// </summary>
			public ExtractFilesPreset()
			{
				decompress = true;
			}
		}

		public class AddFilesPreset : CopyPresetBase
		{
			public CompressionMethod compressionMethod;
			public CompressionPolicy compressionPolicy;
			public FileType defaultCompressionMethod;
			public ExtensionRenameRules renameRules;
			public CompressionFilter compressionFilter;
		}
		#endregion

		#region Inner types
		/// <summary>
		/// Everything ThreadProc needs, passed as the single object argument of Thread.Start;
		/// cleanupProc may be null.
		/// </summary>
		private struct ThreadParams<T>
		{
			public List<T> fileEntries;
			public EngineBase engine;
			public OperationType operation;
			public FileOperationHandler<T> operationCallback;
			public Action<T> cleanupProc;

			public ThreadParams(
				EngineBase engine,
				List<T> names,
				OperationType type,
				FileOperationHandler<T> callback,
				Action<T> cleanup)
			{
				this.engine = engine;
				this.fileEntries = names;
				this.operation = type;
				this.operationCallback = callback;
				this.cleanupProc = cleanup;
			}
		}

		public class BusyException : ApplicationException
		{
			public BusyException()
				: base("Another operation is in progress.") { }
		}

		/// <summary>
		/// A source item for copying; relativeName always uses '\\' separators and decides the
		/// destination folder.
		/// </summary>
		private class FileEntry : UniversalFileDescriptor
		{
			public new string fileName
			{
				get
				{
					return base.fileName;
				}
				set
				{
					base.fileName = value;
				}
			}
			public string relativeName;

			public FileEntry()
				: base() { }
			private FileEntry(UniversalFileDescriptor ufd)
				: base(ufd) { }

			public static FileEntry FromDescriptor(UniversalFileDescriptor ufd)
			{
				return new FileEntry(ufd);
			}
		}

		/// <summary>
		/// Describes an existing destination file; a default value, with null fileName, means no
		/// file exists there.
		/// </summary>
		public struct FileInfo
		{
			public string fileName;
			public DateTime modificationTime;
			public long size;

			public bool isEmpty
			{
				get
				{
					return fileName == null;
				}
			}
		}

		/// <summary>
		/// Shared base of all engines; Cancel is assigned by StartOperation and points at
		/// FileOperations.Cancel.
		/// </summary>
		private class EngineBase
		{
			public Func Cancel;
			protected Hfs m_hfs;
			protected Form m_dlg;

			public Form dialog
			{
				get
				{
					return m_dlg;
				}
			}

			public EngineBase(Hfs hfs, Form dialog)
			{
				m_hfs = hfs;
				m_dlg = dialog;
			}

			public void LockHfs()
			{
				m_hfs.LockSource();
			}

			public void UnlockHfs()
			{
				m_hfs.UnlockSource();
			}

			delegate DialogResult AbortRetryHandler(string a, string b, string c);

			//call from worker thread
			protected DialogResult ShowAbortRetry(
				string fileName,
				string operation,
				string exception)
			{
				// Called from the worker thread, so it re-invokes itself on the dialog's thread;
				// Invoke blocks until the user answers.
				if (m_dlg.InvokeRequired)
				{
					return (DialogResult)m_dlg.Invoke(
						new AbortRetryHandler(ShowAbortRetry),
						new object[] { fileName, operation, exception });
				}
				return MessageBox.Show(m_dlg,
					string.Format("Error {0} {1}:\n\n{2}", operation, fileName, exception),
					"Error",
					MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Template for add and extract: CopyFile drives the abstract steps in a fixed order, and
		/// the two flags below remember "all" answers across files for the engine's lifetime.
		/// </summary>
		private abstract class CopyEngine : EngineBase
		{
			CopyPresetBase m_preset;

			bool m_overwriteAll;
			bool m_skipAll;

			public CopyFileHandler FileCopyStart;
			public CopyFileHandler FileCopyEnd;

			public CopyEngine(
				Form dialog,
				CopyPresetBase preset,
				Hfs hfs)
				: base(hfs, dialog)
			{
				this.m_preset = preset;
				this.m_overwriteAll =
				m_preset.overwritePolicy == FileOperations.OverwritePolicy.overwrite;
				this.m_skipAll =
				m_preset.overwritePolicy == FileOperations.OverwritePolicy.skip;
			}

			//called from worker thread
			public void CopyFile(FileEntry file, OperationType operation)
			{
				// Names are computed once, so a retry reuses them and FileCopyStart fires only for
				// the first attempt.
				string destName;
				Stream src = null;
				File dst = null;
				bool started = false;
				string srcName = null;
				string dstName = null;

				// Each pass is one attempt; only the Retry answer in the catch re-enters the loop,
				// every other path reaches the break below.
				while (true)
				{
					try
					{
						try
						{
							//!!! these can throw exceptions
							CreatePath(file);
							FileType destType;
							src = OpenSourceAndGetDestinationInfo(file, out destType, out destName);

							// CreatePath must run before OpenSourceAndGetDestinationInfo and
							// GetFileInfo, because the add engine's m_lastPath is set there.
							if (srcName == null)
								srcName = GetUserFriendlySourceName(file.fileName);
							if (dstName == null)
								dstName = GetUserFriendlyDestinationName(destName);

							if (!started)
							{
								if(FileCopyStart != null)
									FileCopyStart(operation, srcName, dstName);
								started = true;
							}

							/////
							bool skipFile = false;

							// With "overwrite all" the destination is not even looked up;
							// otherwise an existing file is skipped silently under "skip all" or
							// else the user is asked.
							if (!m_overwriteAll)
							{
								var dstFile = GetFileInfo(destName);
								if (!dstFile.isEmpty)
								{
									if (!m_skipAll)
									{
										// Cancel signals the abort event and returns at once, so
										// FileCopyEnd is not raised for this file; the finally
										// block still closes the source.
										var result = ShowOverwriteDialog(file, dstFile);
										switch (result)
										{
											case OverwriteFileDialog.Result.yes:
												break;
											case OverwriteFileDialog.Result.cancel:
												Cancel();
												return;
											case OverwriteFileDialog.Result.yesAll:
												m_overwriteAll = true;
												break;
											case OverwriteFileDialog.Result.skip:
												skipFile = true;
												break;
											case OverwriteFileDialog.Result.skipAll:
												m_skipAll = skipFile = true;
												break;
										}
									}
									else
										skipFile = true;
								}
							}

							// Leaves the whole retry loop (after the finally), so a skipped file
							// still raises FileCopyEnd.
							if (skipFile)
								break;
							/////

							dst = CreateFile(destName, destType);
							File.Copy(src, dst); //!!! can throw exceptions
						}
						catch (Exception ex)
						{
							// Abort calls Cancel, which stops ThreadProc before the next entry;
							// Ignore just moves on to the next file.
							var result = ShowAbortRetry(file.fileName, "copying", ex.Message);
							if (result == DialogResult.Abort)
								Cancel();
							else if (result == DialogResult.Retry)
								continue;
						}
					}
					finally
					{
						// Runs on every exit, including the break for a skipped file and the
						// return after cancel.
						if (src != null) src.Close();
						if (dst != null) dst.Close();
					}
					break;	//exit loop if retry was not pressed
				}

				if (FileCopyEnd != null)
					FileCopyEnd(operation, srcName, dstName);
			}

			delegate OverwriteFileDialog.Result ShowDialogHandler(FileEntry a, FileInfo b);

			//called from worker thread
			private OverwriteFileDialog.Result ShowOverwriteDialog(FileOperations.FileEntry srcFile, FileOperations.FileInfo destFile)
			{
				// Same marshaling as ShowAbortRetry: the worker thread blocks until the dialog on
				// the UI thread returns a result.
				if (m_dlg.InvokeRequired)
				{
					return (OverwriteFileDialog.Result)m_dlg.Invoke(
						new ShowDialogHandler(ShowOverwriteDialog),
						new object[] { srcFile, destFile });
				}

				OverwriteFileDialog ofd = new OverwriteFileDialog();

				EnhancedDataObject.FileDescriptor srcFileDesc;
				if (srcFile.descriptor != null)
				{
					srcFileDesc = srcFile.descriptor;
				}
				else
				{
					// Without a shell descriptor the source is a path known to X2FD, so its
					// modification time and physical size are read from there; the other times are
					// left at DateTime.MinValue.
					GALRALIX.X2Core.X2FD.FileInfo info;
					File.GetInfo(srcFile.fileName, out info);
					srcFileDesc = new EnhancedDataObject.FileDescriptor(
						srcFile.fileName,
						DateTime.MinValue,
						info.GetModificationTime(),
						DateTime.MinValue,
						info.physicalSize,
						System.IO.FileAttributes.Normal,
						0);
				}

				return ofd.ShowDialog(m_dlg, srcFileDesc, destFile);
			}

			//overriden in Extract and Add
			protected abstract void CreatePath(FileEntry file);
			//return source file as non-pos-able, non-encrypted stream
			protected abstract Stream OpenSourceAndGetDestinationInfo(FileEntry file, out FileType destType, out string newFileName);
			//create destination file with passed parameters
			protected abstract File CreateFile(string fileName, FileType type);
			//return the information about the file (with coresponding extension for extract operation)
			protected abstract FileInfo GetFileInfo(string fileName);

			/// <summary>
			/// These names are only used as arguments to the FileCopyStart and FileCopyEnd
			/// notifications.
			/// </summary>
			protected abstract string GetUserFriendlyDestinationName(string name);
			protected abstract string GetUserFriendlySourceName(string name);
		}

		private class DeleteEngine : EngineBase
		{
			public DeleteFileHandler FileDeleteStart;
			public DeleteFileHandler FileDeleteEnd;
			public FileOperationHandler FileOperationCompleted;

			public DeleteEngine(Hfs hfs, Form dialog)
				: base(hfs, dialog) { }

			/// <summary>
			/// Needs a single-source HFS, because catalog order is taken from the catalog file
			/// named hfs.name.
			/// </summary>
			public static List<HfsNode> GetFileList(Hfs hfs, List<FileView.FileItem> files)
			{
				if (!hfs.hasSingleSource)
					throw new InvalidOperationException("Cannot delete from multisource HFS.");

				// Entry names in catalog order; a file's position here becomes its OrderedNode
				// index.
				var entries = new List<string>();

				//get the list of catalog entries to use for optimized delete 
				using (var cat = Catalog.Open(hfs.name, CreateDisposition.OpenExisting))
					foreach (var e in cat.Find("*"))
						entries.Add(e.fileName);

				List<OrderedNode> orderedFiles;
				List<HfsNode> directories;
				// Directories are collected after all their children, and sorting puts files in
				// descending catalog index, so deletion starts from the end of the catalog.
				GetAllFiles(files, entries, out orderedFiles, out directories);

				//sort the files 
				orderedFiles.Sort();

				//return list of files and directories 
				List<HfsNode> ret = orderedFiles.ConvertAll(
					delegate(OrderedNode o)
					{
						return o.node;
					}
				);
				// Directories follow every file, so by the time one is reached its files have been
				// deleted and Delete finds it empty.
				ret.AddRange(directories);

				return ret;
			}

			private static void GetAllFiles(
				List<FileView.FileItem> inputFiles, List<string> catEntries,
				out List<OrderedNode> files, out List<HfsNode> directories)
			{
				files = new List<OrderedNode>();
				directories = new List<HfsNode>();

				foreach (var item in inputFiles)
					GetAllFiles(item.node, catEntries, files, directories);
			}

			private static void GetAllFiles(
				HfsNode node, List<string> catEntries,
				List<OrderedNode> files, List<HfsNode> directories)
			{
				// A file missing from the catalog list gets index -1 from IndexOf and therefore
				// sorts last.
				if (node is HfsFile)
				{
					files.Add(new OrderedNode(catEntries.IndexOf(node.GetFullPath(true)), node));
					return;
				}

				//it is directory 
				var startDir = (HfsDirectory)node;

				// Post-order walk: children are added first, so a nested directory precedes its
				// parent in the directory list.
				foreach (var item in startDir)
					GetAllFiles(item, catEntries, files, directories);

				//process directory 
				directories.Add(startDir);
			}

			/// <summary>
			/// Runs on the worker thread for each node of GetFileList, with the same
			/// Abort/Retry/Ignore handling as CopyFile.
			/// </summary>
			public void Delete(HfsNode node, OperationType operation)
			{
				var fullPath = node.GetFullPath(true);

				if (FileDeleteStart != null)
					FileDeleteStart(fullPath);

				while (true)
				{
					try
					{
						// A directory that still has children, for example because a child's
						// delete was ignored, is passed over without error.
						if (!(node is HfsDirectory) || ((HfsDirectory)node).count == 0)
						{
							var parent = node.parent;
							parent.Delete(node);
							if (FileOperationCompleted != null)
								FileOperationCompleted(parent, node, FileOperations.OperationType.delete);
						}
					}
					catch (Exception ex)
					{
						// Abort calls Cancel, which stops ThreadProc before the next node; Retry
						// loops and Ignore continues.
						var result = ShowAbortRetry(node.GetFullPath(), "deleting", ex.Message);
						if (result == DialogResult.Abort)
							Cancel();
						else if (result == DialogResult.Retry)
							continue;
					}
					break;	//exit loop if retry was not pressed
				}

				if (FileDeleteEnd != null)
					FileDeleteEnd(fullPath);
			}

			struct OrderedNode : IComparable<OrderedNode>
			{
				public HfsNode node;
				public int index;

				public OrderedNode(int i, HfsNode n)
				{
					node = n;
					index = i;
				}

				/// <summary>
				/// Reversed comparison gives descending order: indices 3, 7 and -1 sort as 7, 3,
				/// -1.
				/// </summary>
				public int CompareTo(OrderedNode other)
				{
					return other.index - index;
				}
			}
		}

		/// <summary>
		/// Adds disk files or shell-supplied streams into an HFS directory, rebuilding each entry's
		/// relative folder structure under m_root.
		/// </summary>
		private class AddCopyEngine : CopyEngine
		{
			HfsDirectory m_root;
			AddFilesPreset addFilesSettings;
			/// <summary>
			/// Directory of the file being copied, set by CreatePath and then used by GetFileInfo,
			/// CreateFile and GetUserFriendlyDestinationName.
			/// </summary>
			HfsDirectory m_lastPath;

			public FileOperationHandler FileOperationCompleted;

			public AddCopyEngine(Form dialog, HfsDirectory root, AddFilesPreset preset)
				: base(dialog, preset, root.root)
			{
				m_root = root;
				addFilesSettings = preset;
			}

			//This function is called synchronously and therefore it doesn't have to be re-entrant
			public static List<FileEntry> GetFileList(
				IEnumerable<UniversalFileDescriptor> rootNames)
			{
				List<FileEntry> ret = new List<FileEntry>();
				var enumerator = rootNames.GetEnumerator();
				// Only the first item is looked at to choose the mode: if it carries a descriptor,
				// every item is treated as descriptor-based.
				UniversalFileDescriptor firstItem = enumerator.MoveNext() ? enumerator.Current : null;
				enumerator.Dispose();

				if (firstItem != null)
				{
					// Directory descriptors are skipped; their files appear as separate
					// descriptors whose names already hold the relative path.
					if (firstItem.descriptor != null)
					{
						foreach (var item in rootNames)
							if ((item.descriptor.Attributes & System.IO.FileAttributes.Directory) <= 0)
							{
								FileEntry entry = FileEntry.FromDescriptor(item);
								entry.fileName = item.descriptor.FileName;
								// Converts any platform separators in the descriptor name into the
								// '\\' form that CreatePath splits on.
								entry.relativeName = entry.fileName.Replace(Path.DirectorySeparatorChar, '\\');
								ret.Add(entry);
							}
					}
					else
						foreach (var item in rootNames)
							GetFileList(Path.GetDirectoryName(item.fileName), item.fileName, ret);
				}

				return ret;
			}

			private static void GetFileList(
				string root, string fileName, List<FileEntry> list)
			{
				// The root is the parent of the selected item, so a selected folder keeps its own
				// name: selecting C:\data\mods with file C:\data\mods\t\a.txt gives root C:\data\
				// and relative name mods\t\a.txt.
				if (!root.EndsWith("\\"))
					root += System.IO.Path.DirectorySeparatorChar;

				if ((System.IO.File.GetAttributes(fileName) & System.IO.FileAttributes.Directory) > 0)
				{
					string[] subdirs = System.IO.Directory.GetFileSystemEntries(fileName);
					foreach (var subdir in subdirs)
						GetFileList(root, subdir, list);
				}
				else
				{
					FileEntry entry = new FileEntry();
					entry.fileName = fileName;
					// A drive root such as C:\ already ends with a separator and is not extended
					// again, so the Substring cuts exactly the root prefix.
					entry.relativeName = fileName.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '\\');
					list.Add(entry);
				}
			}

			protected override Stream OpenSourceAndGetDestinationInfo(
				FileEntry file, out FileType destType, out string newFileName)
			{
				Stream src;
				if (file.descriptor == null)
					src = GALRALIX.X2Core.X2FD.File.Open(
						file.fileName, OpenMode.ReadOnly,
						CreateDisposition.OpenExisting, FileType.Uncompressed);
				else
					src = file.OpenStream();

				// A non-seekable source is copied completely into memory, so memory use equals the
				// file size.
				if (!src.CanSeek)
				{
					var mem = new MemoryStream();
					StreamUtils.Copy(mem, src);
					src.Dispose();
					src = mem;
				}

				// The compression detected on the source decides the destination type and, below,
				// whether a rename rule applies.
				FileType srcType = File.GetCompression(src);

				string srcName =
				Path.GetFileNameWithoutExtension(file.fileName);

				string srcExtension =
				Path.GetExtension(file.fileName);

				switch (addFilesSettings.compressionPolicy)
				{
					case CompressionPolicy.never:
						destType = FileType.Uncompressed;
						break;

					// Under always, an uncompressed source gets the configured method, while a
					// source that already is compressed gets Uncompressed as destination type.
					case CompressionPolicy.always:
						destType =
							srcType == FileType.Uncompressed ?
							GetCompressionMethod(srcType, addFilesSettings) :
							FileType.Uncompressed;
						break;

					// Example with a whitelist filter of "*.xml": an uncompressed a.xml gets the
					// configured method, while a.txt and any compressed source get Uncompressed.
					case CompressionPolicy.auto:
					default:
						if (srcType == FileType.Uncompressed)
						{
							if (ShouldCompressFile(file.fileName))
								destType = GetCompressionMethod(srcType, addFilesSettings);
							else
								destType = FileType.Uncompressed;
						}
						else
							destType = FileType.Uncompressed;
						break;
				}

				newFileName = null;

				// Renaming only applies when a new compression is introduced: with a rule xml→pck,
				// a.xml becomes a.pck; a rule with empty "to" leaves a bare "a".
				if (srcType != destType && destType != FileType.Uncompressed)
				{
					string extension =
						(srcExtension != null && srcExtension.Length > 0) ?
						srcExtension.Substring(1) : srcExtension;

					// The leading dot is stripped before lookup, so a rule's "from" holds the
					// extension without a dot; a file without extension looks up "".
					var rec = addFilesSettings.renameRules.Find(extension);

					if (rec != null)
					{
						newFileName = srcName;
						if (!string.IsNullOrEmpty(rec.to))
							newFileName += "." + rec.to;
					}
				}

				// No matching rule, or no compression change, keeps the original file name.
				if (newFileName == null)
					newFileName = srcName + srcExtension;

				return src;
			}

			private bool ShouldCompressFile(string fileName)
			{
				bool shouldCompress = false;

				// Stops at the first matching wildcard; an empty filter leaves shouldCompress
				// false, so a whitelist then compresses nothing and a blacklist compresses
				// everything.
				foreach (var wildcard in addFilesSettings.compressionFilter)
					if ((shouldCompress = wildcard.IsFileNameMatch(fileName)) == true)
						break;

				//if list type is whitelist, then result = contained_in_list 
				//if list type is blacklist, then result = not contained_in_list 
				if (addFilesSettings.compressionFilter.type == ExtensionList.Type.whitelist)
					return shouldCompress;
				else
					return !shouldCompress;
			}

			/// <summary>
			/// Callers pass only Uncompressed sources, so the first branch returns the source type
			/// unchanged for any other input.
			/// </summary>
			private FileType GetCompressionMethod(FileType srcType, AddFilesPreset settings)
			{
				if (srcType != FileType.Uncompressed)
					return srcType;

				if (settings.compressionMethod != CompressionMethod.auto)
				{
					if (settings.compressionMethod == CompressionMethod.pck)
						return FileType.PFS;
					else
						return FileType.Deflate;
				}
				else
					return settings.defaultCompressionMethod;
			}

			protected override FileInfo GetFileInfo(string fileName)
			{
				// Looks only inside the directory CreatePath just selected; a directory with that
				// name yields null from the cast and counts as no existing file.
				var existingDestFile = m_lastPath.FindFirst(fileName) as HfsFile;
				var ret = new FileInfo();
				if (existingDestFile != null)
				{
					ret.fileName = existingDestFile.GetFullPath();
					ret.modificationTime = existingDestFile.GetModificationTime();
					ret.size = existingDestFile.physicalSize;
				}
				return ret;
			}

			protected override void CreatePath(FileEntry file)
			{
				var lastPath = m_lastPath;
				// The notification fires only when the target directory differs from the previous
				// file's (by reference), so a folder is reported once per run of files in it.
				m_lastPath = CreatePath(m_root, file);
				if (FileOperationCompleted != null && lastPath != m_lastPath)
					FileOperationCompleted.Invoke(m_lastPath.parent, m_lastPath, FileOperations.OperationType.add);
			}

			private HfsDirectory CreatePath(HfsDirectory root, FileEntry file)
			{
				HfsDirectory dir = root;
				// Every component except the last is a directory: "mods\t\a.txt" creates or steps
				// through mods and t and returns t.
				string[] path = file.relativeName.Split('\\');

				for (int i = 0; i < path.Length - 1; i++)
					dir = dir.CreateDirectory(path[i]);

				return dir;
			}

			protected override File CreateFile(string fileName, FileType type)
			{
				File file;
				// If a listener throws, the new file is closed before rethrowing, so CopyFile's
				// catch reports the error without leaving the file open.
				var f = m_lastPath.CreateFile(fileName, FileType.Uncompressed, type, out file);
				if (FileOperationCompleted != null)
				{
					try
					{
						FileOperationCompleted(m_lastPath, f, FileOperations.OperationType.add);
					}
					catch
					{
						file.Close();
						throw;
					}
				}
				return file;
			}

			protected override string GetUserFriendlyDestinationName(string name)
			{
				// Used only for display in copy notifications; files at the HFS root show just
				// their name.
				string path = m_lastPath.GetFullPath(true);
				if (!string.IsNullOrEmpty(path))
					return Path.Combine(m_lastPath.GetFullPath(true), name);
				else
					return name;
			}

			protected override string GetUserFriendlySourceName(string name)
			{
				return name;
			}
		}

		#region Extract
		#region MimeRenameRecord
		public class MimeRenameRecord
		{
			public byte[] bytes;
			public string extension;

			public MimeRenameRecord() { }
			public MimeRenameRecord(string extension, byte[] bytes)
			{
				this.extension = extension;
				this.bytes = bytes;
			}

			/// <summary>
			/// True when this record's bytes are a prefix of the given buffer; a record longer than
			/// the buffer never matches, and an empty record matches anything.
			/// </summary>
			public bool StartsWith(byte[] bytes)
			{
				if (this.bytes.Length > bytes.Length)
					return false;
				for (int i = 0; i < this.bytes.Length; i++)
					if (this.bytes[i] != bytes[i])
						return false;
				return true;
			}

			public static string BytesToString(byte[] bytes)
			{
				StringBuilder sb = new StringBuilder(bytes.Length * 6);
				foreach (var value in bytes)
				{
					// Produces text such as "0x1, 0xFF" for the bytes 1 and 255, without zero
					// padding; the final ", " is removed below.
					sb.AppendFormat("0x{0:X}, ", value);
				}
				if (sb.Length > 0)
					sb.Length -= 2;
				return sb.ToString();
			}

			public static byte[] ParseBytes(string str)
			{
				// Empty tokens are accepted only at the end: "1, 2," parses to two bytes, "1,,2"
				// throws, and an empty string yields an empty array.
				string[] values = str.Split(',');
				List<byte> ret = new List<byte>(values.Length);
				foreach (var v in values)
				{
					string v2 = v.Trim();
					if (v2.Length == 0)
					{
						if (ret.Count < values.Length - 1)
							throw new ApplicationException(string.Format("Invalid byte specifier encountered: '{0}'", v2));
						else
							continue;
					}

					int val;
					if (!Conversion.TryParseInt(v2, out val))
						throw new ApplicationException(string.Format("Invalid byte specifier encountered: '{0}'", v2));

					// Only the upper bound is checked here.
					if (val > 0xff)
						throw new System.OverflowException("Value greater than 0xFF encountered: 0x" + val.ToString("X"));

					ret.Add((byte)val);
				}
				return ret.ToArray();
			}
		}

		public class MimeRenameRules: List<MimeRenameRecord>
		{
			public MimeRenameRecord Find(byte[] bytes)
			{
				foreach (var r in this)
					if (r.StartsWith(bytes))
						return r;

				return null;
			}
		}
		#endregion	//MimeRenameRecord

		#region ExtensionRenameRecord
		public class ExtensionRenameRecord
		{
			public string from;
			public string to;

			public ExtensionRenameRecord() { }

			public ExtensionRenameRecord(string from, string to)
			{
				this.from = from;
				this.to = to;
			}
		}

		public class ExtensionRenameRules: List<ExtensionRenameRecord>
		{
			public ExtensionRenameRecord Find(string extension)
			{
				ExtensionRenameRecord anyRecord = null;

				foreach (var r in this)
				{
					// The first "*" record is remembered as a fallback while the loop keeps
					// looking for an exact, case-insensitive match, which always wins.
					if (anyRecord == null && r.from == "*")
						anyRecord = r;

					if (string.Compare(r.from, extension, true) == 0)
						return r;
				}

				return anyRecord;
			}
		}
		#endregion	//ExtensionRenameRecord

		/// <summary>
		/// Extracts HFS files into a disk folder, optionally decompressing them and choosing new
		/// extensions from content bytes or extension rules.
		/// </summary>
		private class ExtractCopyEngine : CopyEngine
		{
			ExtractFilesPreset preset;
			string root;
			string m_lastPath;

			public ExtractCopyEngine(
				Form dialog,
				Hfs hfs, 
				string root,
				ExtractFilesPreset preset)
				: base(dialog, preset, hfs)
			{
				this.root = root;
				this.preset = preset;
			}

			public static List<FileEntry> GetFileList(IEnumerable<HfsNode> rootItems)
			{
				List<FileEntry> ret = new List<FileEntry>();

				foreach (var item in rootItems)
				{
					// The root is the parent of each selected node: selecting a\b containing
					// a\b\c.txt gives relative name b\c.txt, preserving the selected folder's
					// name.
					string path = Path.GetDirectoryName(item.GetFullPath(true).Replace('\\', Path.DirectorySeparatorChar));
					GetFileList(path, item, ret);
				}

				return ret;
			}

			private static void GetFileList(string root, HfsNode node, List<FileEntry> list)
			{
				if (node is HfsDirectory)
				{
					var dir = (HfsDirectory)node;
					foreach (var subdir in dir)
						GetFileList(root, subdir, list);

					return;
				}

				var file = (HfsFile)node;

				var entry = new FileEntry();
				entry.fileName = file.physicalName;
				var fullPath = file.GetFullPath(true);
				// The +1 removes the separator after the root; a node at the top level has an
				// empty root and keeps its full path.
				if (root.Length > 0)
					entry.relativeName = fullPath.Substring(root.Length + 1);
				else
					entry.relativeName = fullPath;
				list.Add(entry);
			}

			private string GetDestinationPath(string relativeName)
			{
				string destName = Path.Combine(root, relativeName.Replace('\\', Path.DirectorySeparatorChar));
				string basePath = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
				if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
					basePath += Path.DirectorySeparatorChar;
				// The base path ends with a separator so a sibling such as C:\outer cannot pass as
				// inside C:\out; a relative name like "..\x" resolving to C:\x throws IOException.
				if (!Path.GetFullPath(destName).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
					throw new IOException(string.Format("Entry name leads outside the destination folder: {0}", relativeName));
				return destName;
			}

			/// <summary>
			/// Creates the whole destination directory chain before the file is opened; a name
			/// leading outside the root fails here and goes through the Abort/Retry/Ignore dialog.
			/// </summary>
			protected override void CreatePath(FileEntry file)
			{
				string destName = GetDestinationPath(file.relativeName);
				string dirName = Path.GetDirectoryName(destName);
				Directory.CreateDirectory(dirName);
				m_lastPath = dirName;
			}

			protected override Stream OpenSourceAndGetDestinationInfo(FileEntry file, out FileType destType, out string newFileName)
			{
				string ext = null;
				newFileName = null;
				// For a multi-source HFS the extension of the physical file name is applied to the
				// destination name below.
				if (!m_hfs.hasSingleSource)
					ext = Path.GetExtension(file.fileName);

				FileType srcType;
				
				// File.Open then decompresses on read when srcType is a compressed type.
				if(!preset.decompress)
					srcType = FileType.Uncompressed;
				else
					srcType = File.GetCompression(file.fileName);

				File src = File.Open(
					file.fileName, OpenMode.ReadOnly, 
					CreateDisposition.OpenExisting, srcType);

				newFileName = GetDestinationPath(file.relativeName);

				// The extension chosen from content or rename rules replaces any extension taken
				// from the physical name.
				if (preset.decompress && srcType != FileType.Uncompressed)
					ext = GetExtensionForDecompressedFile(preset, file.fileName, src);

				destType = FileType.Uncompressed;

				// A null ext leaves the name taken from relativeName unchanged.
				if (ext != null)
					newFileName = Path.ChangeExtension(newFileName, ext);

				return src;
			}

			public static string GetExtensionForDecompressedFile(
				ExtractFilesPreset preset, string fileName, Stream stream)
			{
				string ext = Path.GetExtension(fileName);
				string newExt = null;

				//if file type database is defined, we use it to determine the
				//file extension of the destination file. The file is considered
				//to be of type X2FD.FileType.Uncompressed, therefore we only need
				//to find the new extension for the file.
				if(preset.mimeRenameRules.Count > 0)
				{
					// The buffer is sized for the longest rule, so every rule's prefix can be
					// compared; bytes that Read does not fill stay zero.
					int maxBytes = 0;
					foreach(var rename in preset.mimeRenameRules)
						maxBytes = Math.Max(maxBytes, rename.bytes.Length);

					byte[] mimeBytes = new byte[maxBytes];
					// Rewinding requires a seekable stream, so the following copy starts at the
					// first byte.
					stream.Read(mimeBytes, 0, maxBytes);
					stream.Position = 0;

					var rec = preset.mimeRenameRules.Find(mimeBytes);
					if (rec != null)
						newExt = rec.extension;
				}

				// Extension rules are the fallback: with rule pck→xml, a.pck gets ".xml"; a rule
				// with empty "to" yields "." as the extension.
				if (newExt == null)
				{
					//if we did not determine new extension, we try to translate the extension from the rename rules
					string oldExtension = Path.GetExtension(fileName);
					if (oldExtension.Length > 0)
						oldExtension = oldExtension.Substring(1);

					var rec = preset.extensionRenameRules.Find(oldExtension);
					if (rec != null)
						newExt = rec.to;
				}

				// With no matching rule the original extension, possibly empty, is returned.
				if (newExt != null)
					ext = "." + newExt;

				return ext;
			}

			protected override File CreateFile(string fileName, FileType type)
			{
				// CreateAlways replaces an existing file, which is why CopyFile checks for a name
				// clash first.
				return File.OpenConvert(fileName, CreateDisposition.CreateAlways, FileType.Uncompressed, type);
			}

			/// <summary>
			/// Reads the disk file; a missing file leaves the FileInfo empty, so CopyFile copies
			/// without asking.
			/// </summary>
			protected override FileInfo GetFileInfo(string fileName)
			{
				var info = new FileInfo();
				System.IO.FileInfo i = new System.IO.FileInfo(fileName);
				if (i.Exists)
				{
					info.fileName = fileName;
					info.modificationTime = i.LastWriteTime;
					info.size = i.Length;
				}
				return info;
			}

			protected override string GetUserFriendlyDestinationName(string name)
			{
				return name;
			}

			protected override string GetUserFriendlySourceName(string name)
			{
				string dir, file;
				// Shows only the file part of the HFS path in progress notifications.
				GALRALIX.X2Core.X2FD.Path.Parse(name, out dir, out file);
				return file;
			}
		}
		#endregion
		#endregion

		#region Public
		public enum OperationType
		{
			add,
			extract,
			delete
		}

		public delegate void CopyFileHandler(OperationType operation, string source, string destination);
		public delegate void DeleteFileHandler(string file);
		public delegate void AsyncOperationHandler(OperationType operation);
		public delegate void FileOperationHandler(HfsDirectory parent, HfsNode node, OperationType operation);
		private delegate void FileOperationHandler<T>(T file, OperationType type);

		public event AsyncOperationHandler AsyncOperationStart;
		public event AsyncOperationHandler AsyncOperationEnd;
		public event CopyFileHandler FileCopyStart;
		public event CopyFileHandler FileCopyEnd;
		public event DeleteFileHandler FileDeleteStart;
		public event DeleteFileHandler FileDeleteEnd;
		public event FileOperationHandler FileOperationCompleted;

		/// <summary>
		/// icon is given to the progress dialog, and control, if set, is used to centre it.
		/// </summary>
		public Icon icon;
		public Control control;

		//events used for synchronization 
		ManualResetEvent m_doWorkEvent;
		ManualResetEvent m_abortWorkEvent;

		//thread handle 
		Thread m_thread;
		/// <summary>
		/// Volatile because it is written on the worker thread and polled by the UI thread, for
		/// example by the message pump in CopyFilesToCatalog.
		/// </summary>
		volatile bool m_busy;

		public FileOperations()
		{
			// doWork starts signalled (running) and abort starts clear; ThreadProc waits on both
			// before each entry.
			m_doWorkEvent = new ManualResetEvent(true);
			m_abortWorkEvent = new ManualResetEvent(false);
		}

		private void DeleteWaitHandles()
		{
			m_doWorkEvent.Close();
			m_abortWorkEvent.Close();

			m_doWorkEvent = null;
			m_abortWorkEvent = null;
		}

		public void BeginCopyFilesToCatalog(
			IEnumerable<UniversalFileDescriptor> files, 
			HfsDirectory root,
			AddFilesPreset preset)
		{
			// The file list is built on the caller's thread before the worker starts, so a
			// directory walk on disk blocks the caller.
			if (Busy)
				throw new BusyException();

			var inputFiles = AddCopyEngine.GetFileList(files);
			var progressWnd = ShowProgressDialog(inputFiles.Count, ProgressDialog.Mode.copy);
			var engine = new AddCopyEngine(progressWnd, root,	preset);
			engine.FileOperationCompleted = FileOperationCompleted;
			StartCopy(engine, inputFiles, OperationType.add);
		}

		public void CopyFilesToCatalog(
			IEnumerable<UniversalFileDescriptor> files,
			HfsDirectory root,
			AddFilesPreset preset)
		{
			BeginCopyFilesToCatalog(files, root, preset);
			// Blocks the caller while still pumping window messages, so the progress dialog and
			// marshaled prompts keep working, until the worker clears Busy.
			Win32.MessagePump.Run(() => Busy);
		}

		public void BeginExtractFiles(
			string root, Hfs hfs, IEnumerable<HfsNode> fileNames,
			ExtractFilesPreset preset)
		{
			if (Busy)
				throw new BusyException();

			var inputFiles = ExtractCopyEngine.GetFileList(fileNames);
			var progressWnd = ShowProgressDialog(inputFiles.Count, ProgressDialog.Mode.copy);
			var engine = new ExtractCopyEngine(progressWnd, hfs, root, preset);
			StartCopy(engine, inputFiles, OperationType.extract);
		}

		public void BeginDelete(Hfs hfs, List<FileView.FileItem> files)
		{
			if (Busy)
				throw new BusyException();

			//the HFS and the destination path cannot be read-only
			if (hfs.isFixed)
				throw new HfsReadonlyException();

			// Throws InvalidOperationException for a multi-source HFS before any dialog is shown.
			var fileList = DeleteEngine.GetFileList(hfs, files);
			var progressWnd = ShowProgressDialog(fileList.Count, ProgressDialog.Mode.delete);
			var engine = new DeleteEngine(hfs, progressWnd);
			engine.FileDeleteStart = FileDeleteStart;
			engine.FileDeleteEnd = FileDeleteEnd;
			engine.FileOperationCompleted = FileOperationCompleted;
			// No cleanup is needed because the entries are HFS nodes, not FileEntry objects.
			StartOperation<HfsNode>(
				new ThreadParams<HfsNode>(engine, fileList, OperationType.delete, engine.Delete, null));
		}

		private void StartCopy(CopyEngine engine, List<FileEntry> files, OperationType operation)
		{
			engine.FileCopyEnd = FileCopyEnd;
			engine.FileCopyStart = FileCopyStart;
			var args = new ThreadParams<FileEntry>(engine, files, operation, engine.CopyFile, null); 
			 // Every FileEntry is disposed after the loop, including entries that were never
			 // processed because of cancel.
			 args.cleanupProc = file => file.Dispose();
			StartOperation(args);
		}

		private void StartOperation<T>(ThreadParams<T> args)
		{
			// Re-arms both events, so a pause or cancel left over from an earlier operation does
			// not affect this one.
			args.engine.Cancel = Cancel;
			m_abortWorkEvent.Reset();
			m_doWorkEvent.Set();

			// Set before the thread starts, so a Busy check right after a Begin call already sees
			// the operation.
			Busy = true;
			m_thread = new Thread(ThreadProc<T>);
			m_thread.SetApartmentState(ApartmentState.STA);
			// A foreground thread keeps the process alive until the current operation finishes.
			m_thread.IsBackground = false;
			m_thread.Start(args);	//we keep the handle as reminder that thread can still be running 
		}

		private ProgressDialog ShowProgressDialog(int fileCount, ProgressDialog.Mode mode)
		{
			ProgressDialog dlg = new ProgressDialog();
			dlg.Icon = icon;
			dlg.Show(this, mode, fileCount);
			if (control != null)
			{
				// Centres the dialog over the control: with rc.Left 100, control width 800 and
				// dialog width 400, x becomes 100 + 200 = 300.
				var rc = control.RectangleToScreen(control.ClientRectangle);
				dlg.SetBounds(
					rc.Left + (control.Width - dlg.Width) / 2,
					rc.Top + (control.Height - dlg.Height) / 2,
					0, 0, BoundsSpecified.Location);
			}
			return dlg;
		}

		private void ThreadProc<T>(object a)
		{
			Busy = true;
			var args = (ThreadParams<T>)a;

			// AsyncOperationStart and AsyncOperationEnd are raised on the worker thread, not the
			// UI thread.
			if(AsyncOperationStart != null)
				AsyncOperationStart(args.operation);
			WaitHandle[] handles = new WaitHandle[] { m_doWorkEvent, m_abortWorkEvent };
			// The HFS source stays locked for the whole loop and is unlocked after it finishes or
			// is cancelled.
			args.engine.LockHfs();
			foreach (var file in args.fileEntries)
			{
				// WaitAny returns 0 while doWork is set; Pause clears doWork and blocks here, and
				// Cancel also sets abort, returning 1 and stopping the loop.
				int r = WaitHandle.WaitAny(handles);
				if (r == 1) //abort event
					break;

				args.operationCallback(file, args.operation);
			}
			args.engine.UnlockHfs();

			if (args.cleanupProc != null)
				args.fileEntries.ForEach(file => args.cleanupProc(file));

			// Busy is cleared before the end event, so listeners may start a new operation; the
			// dialog is closed afterward.
			Busy = false;
			if (AsyncOperationEnd != null)
				AsyncOperationEnd(args.operation);
			
			// Invoke runs CloseForm on the dialog's thread and blocks the worker until the form is
			// closed.
			args.engine.dialog.Invoke(new FormHandler(CloseForm), args.engine.dialog);
		}

		delegate void FormHandler(Form frm);
		private void CloseForm(Form frm)
		{
			frm.Close();
		}

		//called from foreground
		public bool Busy
		{
			get
			{
				return this.m_busy;
			}
			private set
			{
				this.m_busy = value;
			}
		}

		//called from foreground
		public void Cancel()
		{
			// Resetting doWork as well ensures WaitAny can only be released by the abort event.
			m_doWorkEvent.Reset();
			m_abortWorkEvent.Set();
		}

		//called from foreground
		public void Pause()
		{
			// The worker finishes its current file and then blocks in WaitAny until Resume or
			// Cancel.
			m_doWorkEvent.Reset();
		}

		//called from foreground
		public void Resume()
		{
			m_doWorkEvent.Set();
		}

		/// <summary>
		/// Closes and nulls both events, so no operation may be started, paused, resumed or
		/// cancelled afterward.
		/// </summary>
		public void Dispose()
		{
			//should call when foreground thread exits
			DeleteWaitHandles();
		}

		public HfsDirectory CreateDirectory(HfsDirectory parent, string dirName)
		{
			// Any existing node with this name, file or directory, counts as a clash.
			if (parent.FindFirst(dirName) != null)
				throw new HfsObjectAlreadyExistsException();
			var ret = parent.CreateDirectory(dirName);

			if (FileOperationCompleted != null)
				FileOperationCompleted.Invoke(parent, ret, OperationType.add);

			return ret;
		}

		public static string GetExtensionForDecompressedFile(
			ExtractFilesPreset preset, string fileName, Stream stream)
		{
			// Lets callers outside the class pick an extension with the same rules an extract
			// uses; the stream must be seekable.
			return ExtractCopyEngine.GetExtensionForDecompressedFile(preset, fileName, stream);
		}
		#endregion
	}
}
