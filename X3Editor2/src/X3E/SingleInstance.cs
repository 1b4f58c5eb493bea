using System;
using System.Linq;
using System.Diagnostics;
using GALRALIX.Win32;

namespace GALRALIX.X3E {
  /// <summary>
  /// Class that manages, whether our program is already running
  /// </summary>
  static class SingleInstance {
    /// <summary>
    /// Returns the first instance of a window that has the same Image name and running from the same directory
    /// as our program, or null if no such window is found.
    /// </summary>
    public static Window FindAnotherInstanceWindow() {
      Process current = Process.GetCurrentProcess();

      foreach (Process p in Process.GetProcessesByName(current.ProcessName)) {
        if (p.Id != current.Id) {
          // A matching process name is not enough; the full executable path must also match,
          // compared case-sensitively.
          if (string.Compare(p.MainModule.FileName, current.MainModule.FileName) == 0) {
            // Instances without a main window are skipped, and the search continues.
            if (p.MainWindowHandle != IntPtr.Zero) {
              return new Window(p.MainWindowHandle);
            }
          }
        }
      }

      return null;
    }
  }
}
