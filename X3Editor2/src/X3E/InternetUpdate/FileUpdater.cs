/*
 * Applies an update in the executable's folder: each updateFiles entry is copied in from the
 * UPDATE_DIR subfolder, each deleteFiles entry is removed, and whatever cannot be removed yet,
 * including locked targets renamed to random names, is saved by file name to the DELETE_FILES
 * list. DeletePendingFiles later retries that list and keeps only the failures. Every target path
 * is checked to lie inside the folder before it is touched.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GALRALIX.X3E.InternetUpdate {
  class FileUpdater : UpdateCommon {
    public List<string> updateFiles = new List<string>();
    public List<string> deleteFiles = new List<string>();

    /// <summary>
    /// A locked target can often be renamed but not deleted, so it is moved to a random name in the
    /// same folder and queued in delayedDelete; a missing folder is ignored and created before
    /// copying.
    /// </summary>
    private void CopyFile(string source, string destination, List<string> delayedDelete)
    {
      try
      { 
        // Attempt to delete an existing target
        System.IO.File.Delete(destination);
      }
      catch (System.IO.DirectoryNotFoundException) { }
      catch
      {
        // Probably the file is locked. Move it to a temp name and try to delete it later
        string tempFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(destination), System.IO.Path.GetRandomFileName());
        try
        {
          System.IO.File.Move(destination, tempFile);
        }
        catch
        {
          // rethrow so the user will know where the problem is.
          throw;
        }
        delayedDelete.Add(tempFile);
      }

      System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destination));
      // Copy the new file
      System.IO.File.Copy(source, destination);
    }

    public void Update()
    {
      string dir = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
      string updateDir = System.IO.Path.Combine(dir, UPDATE_DIR);
      List<string> delayedDelete = new List<string>();

      // update the files
      foreach (string file in updateFiles)
      {
        string sourceFile = System.IO.Path.Combine(updateDir, file);
        if (!System.IO.File.Exists(sourceFile))
        {
          throw new ApplicationException(string.Format("Cannot find file '{0}' refferenced in {1}.", sourceFile, UPDATE_FILES));
        }
        string destFile = System.IO.Path.Combine(dir, file);
        // Rejects list entries whose full path resolves outside dir, such as ones climbing out
        // with .. segments.
        CheckFileLocation(dir, destFile);
        try
        {
          CopyFile(sourceFile, destFile, delayedDelete);
        }
        catch (Exception ex)
        {
          throw new ApplicationException(string.Format("Error copying file {0}:\n{1}", file, ex.Message), ex);
        }
      }

      // delete unused files
      foreach (string file in deleteFiles)
      {
        string destFile = System.IO.Path.Combine(dir, file);
        CheckFileLocation(dir, destFile);
        try
        {
          // Directory.Delete without recursion only succeeds on an empty folder; any failure
          // defers the entry to the pending list.
          if (System.IO.Directory.Exists(destFile))
            System.IO.Directory.Delete(destFile);
          else
            System.IO.File.Delete(destFile);
        }
        catch
        {
          delayedDelete.Add(destFile);
        }
      }

      // to make sure the temp files will be deleted next time we run an update or the app, store them in a file
      StringBuilder ourFilesLoc = new StringBuilder();
      foreach (string file in delayedDelete)
      {
        // Only bare names are stored; DeletePendingFiles rejoins each with the executable folder.
        ourFilesLoc.AppendLine(System.IO.Path.GetFileName(file));
      }

      string deleteListFile = System.IO.Path.Combine(dir, DELETE_FILES);
      if (ourFilesLoc.Length > 0)
      {
        // Save file for further processing
        System.IO.File.WriteAllText(deleteListFile, ourFilesLoc.ToString());
      }
      else
      {
        // delete file, if it exists
        System.IO.File.Delete(deleteListFile);
      }

      // Make sure extracted files are removed
      try
      {
        // Cleanup of the extracted update folder is best effort; failures are swallowed.
        System.IO.Directory.Delete(updateDir, true);
      }
      catch (System.Exception) { }
    }

    private void CheckFileLocation(string directory, string fileName)
    {
      string fullDir = System.IO.Path.GetFullPath(directory);
      if (!fullDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
        fullDir += System.IO.Path.DirectorySeparatorChar;
      string fullFile = System.IO.Path.GetFullPath(fileName);
      // Example: dir C:\App becomes C:\App\; a file resolving to C:\App\ itself or to C:\Apps\x
      // fails, since the separator appended above keeps sibling folders with the same prefix out.
      if (fullFile.Length <= fullDir.Length)
        throw new ApplicationException();
      if (!fullFile.StartsWith(fullDir, StringComparison.OrdinalIgnoreCase))
        throw new ApplicationException();
    }

    public void DeletePendingFiles()
    {
      string dir = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
      string deleteFiles = System.IO.Path.Combine(dir, DELETE_FILES);
      if (System.IO.File.Exists(deleteFiles))
      {
        string[] files = System.IO.File.ReadAllLines(deleteFiles);
        StringBuilder ourFilesLoc = new StringBuilder();
        foreach (string file in files)
        {
          // GetFileName strips any path from the stored line, so deletions stay in dir.
          string fileName = System.IO.Path.GetFileName(file);
          try
          {
            System.IO.File.Delete(System.IO.Path.Combine(dir, fileName));
          }
          catch
          {
            ourFilesLoc.AppendLine(fileName);
          }
        }

        // The list shrinks to just the files still undeletable; an empty result removes the list.
        if (ourFilesLoc.Length > 0)
        {
          // Save file for further processing
          System.IO.File.WriteAllText(deleteFiles, ourFilesLoc.ToString());
        }
        else
        {
          System.IO.File.Delete(deleteFiles);
        }
      }
    }

    /// <summary>
    /// Empties both lists so the object can be refilled for another update.
    /// </summary>
    public void Clear()
    {
      updateFiles.Clear();
      deleteFiles.Clear();
    }
  }
}
