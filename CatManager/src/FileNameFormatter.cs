/*
 * Turns a set of HFS nodes into a short English label, such as "file 'a.txt'" for one item or "3
 * files and 2 directories" for several. The descriptor overload converts each descriptor into an
 * HfsDirectory or HfsFile, then hands the list to the HfsNode overload, which does all the
 * wording.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALRALIX.Win32;
using GALRALIX.X2Core.HFS;

namespace GALRALIX.X3E.CatManager
{
    internal static class FileNameFormatter
    {
        public static string GetNameForFiles(List<HfsNode> files)
        {
            // A single node is named individually; larger or empty lists are summarised by counts.
            if (files.Count == 1)
            {
                var typeName = files[0] is HfsDirectory ? "directory" : "file";
                return string.Format("{0} '{1}'", typeName, files[0].name);
            }

            var dircount = 0;
            var filecount = 0;
            foreach (var i in files)
            {
                if (i is HfsDirectory)
                {
                    dircount++;
                }
                else
                {
                    filecount++;
                }
            }

            // With both kinds present, each noun agrees with its own count: 2 files and 1
            // directory give "2 files and 1 directory".
            if (filecount > 0 && dircount > 0)
            {
                var fileType = filecount == 1 ? "file" : "files";
                var dirType = dircount == 1 ? "directory" : "directories";
                return string.Format("{0} {1} and {2} {3}", filecount, fileType, dircount, dirType);
            }
            else
            {
                // Only one kind is present here, so files.Count equals that kind's count; an empty
                // list yields "0 directories".
                var toDisplay = filecount > 0 ? "files" : "directories";
                return string.Format("{0} {1}", files.Count, toDisplay);
            }
        }

        public static string GetNameForFiles(IEnumerable<UniversalFileDescriptor> files)
        {
            var converted = new List<HfsNode>(files.Count());
            var first = files.FirstOrDefault();
            foreach (var i in files)
            {
                HfsNode node;
                // The source is chosen once, from the first descriptor: without a descriptor,
                // every entry's type is read from the file system at its fileName; otherwise it
                // comes from the descriptor's own attributes.
                if (first.descriptor == null)
                {
                    if ((File.GetAttributes(i.fileName) & FileAttributes.Directory) > 0)
                    {
                        node = new HfsDirectory(Path.GetFileName(i.fileName));
                    }
                    else
                    {
                        node = new HfsFile(Path.GetFileName(i.fileName), i.fileName);
                    }
                }
                else
                {
                    if ((i.descriptor.Attributes & System.IO.FileAttributes.Directory) > 0)
                    {
                        node = new HfsDirectory(Path.GetFileName(i.descriptor.FileName));
                    }
                    else
                    {
                        node = new HfsFile(Path.GetFileName(i.descriptor.FileName), i.descriptor.FileName);
                    }
                }

                converted.Add(node);
            }

            return GetNameForFiles(converted);
        }
    }
}
