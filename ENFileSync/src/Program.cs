/*
 * Runs one handheld sync step. It stops at once if EndNote.exe is running, and otherwise takes the
 * step name and its arguments from the command line or from param.txt. It then makes sure the
 * library database exists, opens it, hands the step to the sync class and closes it again. Results
 * are reported through status.txt.
 */
using System;
using System.Windows.Forms;
using ENFileSync;
using System.IO;


namespace ENFileSync {
  static class Program {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [MTAThread]
    static void Main(string[] args) {
      EndNote.RefTypeTable.RefTypeFromID(0); // initialize the static reference in RTT class

      // The old status is removed first, so a run that stops early leaves no stale result behind.
      File.Delete(sync.fullPath("status.txt"));
      string rc = "";

      if (sync.IsRunning("EndNote.exe"))
      {
        sync.returnStatusCode(2, "EndNote is currently running on the device.");
        return;
      }

      if (args.Length == 0)
      {
        // param.txt holds one argument per line; a missing file reads as an empty string, which
        // splits into one empty argument and ends in Invalid Parameters.
        string cmdstr = sync.readFile("param.txt");
        cmdstr = cmdstr.Replace("\r", ""); // get rid of crs
        args = cmdstr.Split("\n".ToCharArray());
      }

      if (args.Length > 0)
      {
        if (!File.Exists(sync.dbPath()))
        {
          File.Copy(sync.templatePath(), sync.dbPath());
          FileInfo fi = new FileInfo(EndNote.PrefStorage.LibraryLocation);
          // The copied library may be read-only, so that attribute is cleared before the database
          // is opened.
          if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
          {
            fi.Attributes = fi.Attributes & ~FileAttributes.ReadOnly;
          }
        }

        if ((rc = sync.openDB()) == "")
        {
          switch (args[0].ToLower())
          {
            case "phase1":
              rc = sync.doGenDatabaseName(); break;
            case "phase2":
              if (args.Length > 2)
              {
                // Here args[1] is the library name and args[2] is the sync or clear subcommand.
                rc = sync.doProcessSyncOrClear(args[2], args[1]);
              } break;
            case "phase3":
              if (args.Length > 1)
              {
                rc = sync.doReadFilesAndMakeMap(args[1]);
              } break;
            case "phase4":
              if (args.Length > 1)
              {
                rc = sync.doResetDBFlags(args[1]);
              } break;
            default:
              rc = "Invalid Parameters";
              break;
          }
          sync.closeDB();
        }
        else
        {
          rc = "Cannot open database on device";
        }
      }
      sync.returnStatusCode(1, rc);
    }
  }
}
