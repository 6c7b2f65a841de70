/*
 * Implements the sync steps as static methods that share one SQLDB connection and trade text files
 * with a desktop peer, all kept beside the executable. Outgoing steps write modified, added and
 * deleted records to hhmdata, hhadata and hhddata files. Incoming steps apply adata, mdata and
 * ddata files and write host-to-device id pairs to hhmap.txt. Fields in these files are separated
 * by NUL characters. Steps return an empty string on success or a message otherwise, and the
 * chaining methods go on only while the result stays empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Data.SqlServerCe;


namespace ENFileSync
{
  public static class sync
  {
    // win32 api
    private const string delim = "\0";

    /// <summary>
    /// A toolhelp snapshot handle is walked with Process32First and then Process32Next until the
    /// call returns zero.
    /// </summary>
    [DllImport("toolhelp.dll")]
    private static extern int Process32First(IntPtr hSnapshot,
        ref PROCESSENTRY32 lppe);
    [DllImport("toolhelp.dll")]
    private static extern int Process32Next(IntPtr hSnapshot,
        ref PROCESSENTRY32 lppe);
    private const uint TH32CS_SNAPPROCESS = 0x00000002;
    [DllImport("toolhelp.dll")]
    private static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags,
        uint th32ProcessID);
    [DllImport("coredll.dll")]
    private static extern bool CloseHandle(IntPtr hSnapshot);

    /// <summary>
    /// Set by openDB, so every database step needs openDB to have run first and closeDB to run
    /// last.
    /// </summary>
    private static EndNote.SQLDB sqlDB;
    /// <summary>
    /// Host and device id pairs built by doReadAddedFile and written by doMakeMap, so the two must
    /// run in that order.
    /// </summary>
    private static string map;

    /// <summary>
    /// Gives the executable's folder, a separator, then name; for example, status.txt lands next to
    /// the program.
    /// </summary>
    public static string fullPath(string name)
    {
      return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
        + Path.DirectorySeparatorChar + name;
    }

    /// <summary>
    /// Field order and sizes must match the native process entry, because the toolhelp calls fill
    /// it in place.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct PROCESSENTRY32
    {
      public uint dwSize;
      public uint cntUsage;
      public uint th32ProcessID;
      public IntPtr th32DefaultHeapID;
      public uint th32ModuleID;
      public uint cntThreads;
      public uint th32ParentProcessID;
      public int pcPriClassBase;
      public uint dwFlags;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260/*MAX_PATH*/)]
      public string szExeFile;
      public uint MemoryBaseOffset;
      public uint AccessKeyOffset;
    }
    /// <summary>
    /// Compares each process's executable name with applicationName, ignoring case; any failure
    /// during the walk yields false.
    /// </summary>
    public static bool IsRunning(string applicationName)
    {
      IntPtr handle = IntPtr.Zero;

      // The finally block closes the snapshot both when a match returns early and when the walk
      // fails.
      try
      {

        //do the snapshot for all the processes on the device

        handle = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
        //initialize the process entry structure

        PROCESSENTRY32 entry = new PROCESSENTRY32();
        // dwSize must hold the structure size: nine 4-byte fields give 36 bytes, the 260-character
        // name takes 520 as two-byte characters, and two trailing offsets add 8, for 564.
        entry.dwSize = 564;
        //get the first process from the snapshot

        int result = Process32First(handle, ref entry);
        //if the result is zero, there was an error

        if (result == 1)
        {
          //iteratw through the processes

          do
          {
            //if the name of the process matches the one being passed in

            if ((string.Compare(entry.szExeFile, applicationName, true) == 0))
            {
              //return a match

              return true;
            }
            //get the next process

            result = Process32Next(handle, ref entry);
          }
          while ((result != 0));
        }
      }
      catch
      {
        //prepare for the return of false if the method cannot return true

      }
      finally
      {
        //close the handle

        CloseHandle(handle);
        handle = IntPtr.Zero;
      }
      //return a no match

      return false;
    }

    public static string dbPath()
    {
      return EndNote.PrefStorage.LibraryLocation;
    }

    public static string templatePath()
    {
      return fullPath(@"\Resources\Library.sdf");
    }

    /// <summary>
    /// Creates or overwrites the named file beside the executable and returns an empty string, or a
    /// message naming the file on failure.
    /// </summary>
    public static string writeFile(String name, String data)
    {
      String fname = fullPath(name);

      try
      {
        // The writer is closed even when a write fails, so the file can be written again.
        using (StreamWriter sw = new StreamWriter(fname))
        {
          sw.Write(data);
          sw.Flush();
        }
      }
      catch
      {
        return "Failed to write file: " + name;
      }
      return "";

    }
    /// <summary>
    /// Any failure, a missing file included, yields an empty string, so callers treat a missing
    /// file as an empty one.
    /// </summary>
    public static string readFile(String name)
    {
      string filePath = sync.fullPath(name);
      string rc = "";
      try
      {
        StreamReader sr = new StreamReader(filePath);
        rc = sr.ReadToEnd();
        sr.Close();
      }
      catch
      {
        rc = "";
      }

      return rc;
    }

    /// <summary>
    /// Creates a fresh SQLDB on each call and reports a failure to open in the same
    /// empty-on-success form as the steps.
    /// </summary>
    public static String openDB()
    {
      sqlDB = new EndNote.SQLDB();

      if (sqlDB.Open())
      {
        return "";
      }
      else
      {
        return "Failed to open database";
      }
    }
    public static void closeDB()
    {
      sqlDB.Close();
    }

    /// <summary>
    /// Writes the first library name to hhname.txt, or an empty file when there are none; a failed
    /// query writes nothing.
    /// </summary>
    public static String doGenDatabaseName()
    {
      ArrayList arr = new ArrayList();
      String rc;

      rc = "Failed to get database name";

      if (sqlDB.GetListOfDatabaseNames(arr))
      {
        string name;
        if (arr.Count > 0)
        {
          name = (string)arr[0];
        }
        else
        {
          name = "";
        }
        return writeFile("hhname.txt", name);
      }
      return rc;
    }
    public static String doClearDatabase()
    {
      if (sqlDB.ClearDatabase())
      {
        return "";
      }
      else
      {
        return "Failed to clear database";
      }
    }
    /// <summary>
    /// Each modified record becomes host id, device id and RSXML text, each followed by NUL; host
    /// 12, device 5 and &lt;r/&gt; add 12\05\0&lt;r/&gt;\0.
    /// </summary>
    public static String doModifiedSyncFile()
    {
      string rc = "";
      string fullrecord = "";
      string ret = "";
      int hostid = 0;
      string hid = "";

      ArrayList arr = new ArrayList();

      // Removed first because nothing is written when no record qualifies, so an empty result
      // leaves no file instead of an old one.
      System.IO.File.Delete(fullPath("hhmdata.txt"));
      if (sqlDB.GetListOfModifiedRecords(ref arr))
      {
        foreach (string recId in arr)
        {
          int index = int.Parse(recId);
          if (sqlDB.GetSingleFieldByName(index, "DeskTopId", ref hid))
          {
            try
            {
              // A DeskTopId that is empty or not a number becomes host id 0.
              hostid = int.Parse(hid);
            }
            catch
            {
              hostid = 0;
            }
            if (sqlDB.GetRSXMLRecord(index, ref fullrecord))
            {
              ret = ret + hostid.ToString() + delim + index.ToString() + delim + fullrecord + delim;
            }
            else
            {
              rc = "Failed to get record: " + index.ToString();
              break;
            }
          }
          else
          {
            rc = "Failed to get record id: " + index.ToString();
            break;
          }
        }
        // The file is written only when every record succeeded and at least one was found.
        if (rc.Length == 0)
        {
          if (ret.Length > 0)
          {
            rc = writeFile("hhmdata.txt", ret);
          }
        }
      }
      return rc;
    }

    /// <summary>
    /// Uses the same layout as doModifiedSyncFile, but built from the records flagged as added.
    /// </summary>
    public static String doAddedSyncFile()
    {
      string rc = "";
      string fullrecord = "";
      string ret = "";
      int hostid = 0;
      string hval = "";

      ArrayList arr = new ArrayList();

      System.IO.File.Delete(fullPath("hhadata.txt"));
      if (sqlDB.GetListOfAddedRecords(ref arr))
      {
        foreach (string recId in arr)
        {
          int index = int.Parse(recId);
          if (sqlDB.GetSingleFieldByName(index, "DeskTopId", ref hval))
          {
            // Here only an empty DeskTopId maps to 0; any other text goes straight to int.Parse.
            if (hval.Length > 0)
            {
              hostid = int.Parse(hval);
            }
            else
            {
              hostid = 0;
            }
            if (sqlDB.GetRSXMLRecord(index, ref fullrecord))
            {
              ret = ret + hostid.ToString() + delim + index.ToString() + delim + fullrecord + delim;
            }
            else
            {
              rc = "Failed to get record: " + index.ToString();
              break;
            }
          }
          else
          {
            rc = "Failed to get record id: " + index.ToString();
            break;
          }
        }
        if (rc.Length == 0)
        {
          if (ret.Length > 0)
          {
            rc = writeFile("hhadata.txt", ret);
          }
        }
      }
      return rc;
    }
    /// <summary>
    /// Lists each deleted record as its DeskTopId text and device id, each followed by NUL; no
    /// record text is included.
    /// </summary>
    public static String doDeletedSyncFile()
    {
      string rc = "";
      string ret = "";
      string hval = "";

      ArrayList arr = new ArrayList();

      System.IO.File.Delete(fullPath("hhddata.txt"));
      if (sqlDB.GetListOfDeletedRecords(ref arr))
      {
        foreach (string recId in arr)
        {
          int index = int.Parse(recId);
          if (sqlDB.GetSingleFieldByName(index, "DeskTopId", ref hval))
          {
            // hval is written as read, so an empty DeskTopId leaves the first field empty.
            ret = ret + hval + delim + index.ToString() + delim;
          }
          else
          {
            rc = "Failed to get record id: " + index.ToString();
            break;
          }
        }
        if (rc.Length == 0)
        {
          if (ret.Length > 0)
          {
            rc = writeFile("hhddata.txt", ret);
          }
        }
      }
      return rc;
    }
    /// <summary>
    /// Sets the library name, then writes the modified, added and deleted files in that order,
    /// stopping at the first error.
    /// </summary>
    public static String doGenSyncFiles(String db_name)
    {
      string rc;
      sqlDB.LibraryName = db_name;
      rc = doModifiedSyncFile();
      if (rc.Length == 0)
      {
        rc = doAddedSyncFile();
        if (rc.Length == 0)
        {
          rc = doDeletedSyncFile();
        }
      }
      return rc;
    }

    /// <summary>
    /// Subcommands match without regard to case; clear does not use db_name.
    /// </summary>
    public static String doProcessSyncOrClear(String command, String db_name)
    {
      String rc;
      switch (command.ToLower())
      {
        case "sync":
          rc = doGenSyncFiles(db_name); break;
        case "clear":
          rc = doClearDatabase(); break;
        default:
          rc = "Invalid sync subcommand"; break;
      }
      return rc;
    }

    /// <summary>
    /// Applies mdata.txt by updating each record, found by its device id, from its RSXML text.
    /// </summary>
    public static String doReadModifiedFile()
    {
      string rc = "";
      Dictionary<int, string> fieldvals = new Dictionary<int, string>();

      string fullrecord;
      string fileRecords = readFile("mdata.txt");

      if (fileRecords.Length > 0)
      {
        // The trailing NUL leaves an empty last element that the Length - 1 bound skips;
        // 12\05\0<r/>\0 splits into four elements, so the loop runs once with i = 0.
        string[] recs = fileRecords.Split("\0".ToCharArray());
        int index;
        for (int i = 0; i < recs.Length - 1; i += 3)
        {
          // The host id is parsed, so it must be numeric, but its value is not kept.
          Int32.Parse(recs[i]);
          index = Int32.Parse(recs[i + 1]);
          fullrecord = recs[i + 2];
          // The same fieldvals dictionary goes by reference to ConvertRSXMLToRecord and then to
          // UpdateRecordByID for every record.
          if (sqlDB.ConvertRSXMLToRecord(fullrecord, ref fieldvals))
          {
            if (!sqlDB.UpdateRecordByID(index, fieldvals))
            {
              rc = "Update failed: " + index.ToString();
              break;
            }
          }
          else
          {
            rc = "Conversion failed: " + index.ToString();
            break;
          }
        }
      }
      return rc;
    }
    /// <summary>
    /// Adds each record from adata.txt and rebuilds map from scratch.
    /// </summary>
    public static String doReadAddedFile()
    {
      string rc = "";
      string fullrecord;
      string fileRecords = readFile("adata.txt");
      int hostid;
      int index;
      
      map = "";

      if (fileRecords.Length > 0)
      {
        string[] recs = fileRecords.Split("\0".ToCharArray());
        for (int i = 0; i < recs.Length - 1; i += 3)
        {
          hostid = Int32.Parse(recs[i]);
          index = Int32.Parse(recs[i + 1]);
          fullrecord = recs[i + 2];
          // index goes in as the id from the file; since it is passed by reference, the value that
          // comes back is what map pairs with the host id.
          if (sqlDB.AddRSXMLRecord(fullrecord, ref index))
          {
            map = map + hostid.ToString() + delim + index.ToString() + delim;
          }
          else
          {
            rc = "Add Record failed: " + hostid.ToString();
            break;
          }
        }
      }
      return rc;
    }
    /// <summary>
    /// ddata.txt is a flat NUL-separated list of device ids, so the loop steps by one, and the
    /// first failed delete stops the rest.
    /// </summary>
    public static String doReadDeletedFile()
    {
      string fileRecords = readFile("ddata.txt");
      int deviceId;
      
      if (fileRecords.Length > 0)
      {
        string[] recs = fileRecords.Split("\0".ToCharArray());
        for (int i = 0; i < recs.Length-1; i++)
        {
          deviceId = Int32.Parse(recs[i]);
          if (!sqlDB.DeleteRecord(deviceId))
          {
            return "Faild to delete record: " + deviceId.ToString();
          }
        }
      }
      return "";
    }
    /// <summary>
    /// map is empty unless doReadAddedFile added records earlier in this run.
    /// </summary>
    public static String doMakeMap()
    {
      System.IO.File.Delete(fullPath("hhmap.txt"));
      return writeFile("hhmap.txt", map);
    }
    /// <summary>
    /// Because || stops early, ClearAllFlags is skipped when DeleteMarkedRecords fails.
    /// </summary>
    public static String doResetDBFlags(String db_name)
    {
      sqlDB.LibraryName = db_name;
      if (!sqlDB.DeleteMarkedRecords() || !sqlDB.ClearAllFlags())
      {
        return "Failed to reset database flags";
      }
      return "";
    }
    /// <summary>
    /// Added records go first so the map can be written before the modified and deleted files are
    /// applied.
    /// </summary>
    public static String doReadFilesAndMakeMap(String db_name)
    {
      string rc;
      sqlDB.LibraryName = db_name;
      rc = doReadAddedFile();
      if (rc.Length == 0)
      {
        rc = doMakeMap();
        if (rc.Length == 0)
        {
          rc = doReadModifiedFile();
          if (rc.Length == 0)
          {
            rc = doReadDeletedFile();
          }
        }
      }
      return rc;
    }
    /// <summary>
    /// Writes a code line and a message line; an empty status always writes code 0, so
    /// returnStatusCode(1, "") gives 0 and a blank line. Write errors are ignored.
    /// </summary>
    public static void returnStatusCode(int code, string status)
    {
      string cval;
      if (status.Length > 0)
      {
        cval = code.ToString();
      }
      else
      {
        cval = "0";
      }
      try
      {
        StreamWriter sw = new StreamWriter(fullPath("status.txt"));
        sw.WriteLine(cval);
        sw.WriteLine(status);
        sw.Flush();
        sw.Close();
      }
      catch
      {
      }
     }
    }
}
