// Stand-in for System.Data.SqlServerCe, the handheld's embedded SQL engine, which is not available
// here. It hands the work to SQLite through Mono.Data.Sqlite and answers as the engine the library
// code was written for: "@@IDENTITY" is the id of the row just inserted, and integers come back as
// Int32. Only the members the library code calls are here.
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
  public class SqlCeException : Exception
  {
    public SqlCeException(string message, int nativeError, Exception inner) : base(message, inner)
    {
      NativeError = nativeError;
    }

    public int NativeError { get; private set; }
  }

  public class SqlCeConnection
  {
    private readonly string path;
    internal SqliteConnection Inner;

    /// <summary>Takes "Data Source = path;" as the engine does.</summary>
    public SqlCeConnection(string connectionString)
    {
      Match m = Regex.Match(connectionString, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
      path = m.Groups[1].Value.Trim();
    }

    public void Open()
    {
      // The engine opens only an existing library file; it never makes an empty one.
      try
      {
        Inner = new SqliteConnection("Data Source=" + path + ";FailIfMissing=True");
        Inner.Open();
      }
      catch (Exception e)
      {
        Inner = null;
        throw new SqlCeException(e.Message, 0, e);
      }
    }

    public void Close()
    {
      if (Inner != null)
      {
        Inner.Close();
        Inner = null;
      }
    }

    public SqlCeCommand CreateCommand()
    {
      return new SqlCeCommand("", this);
    }
  }

  public class SqlCeCommand : IDisposable
  {
    private readonly SqlCeConnection connection;

    public SqlCeCommand(string commandText, SqlCeConnection connection)
    {
      CommandText = commandText;
      this.connection = connection;
    }

    public string CommandText { get; set; }

    private SqliteCommand Make()
    {
      SqliteCommand cmd = connection.Inner.CreateCommand();
      cmd.CommandText = Regex.Replace(CommandText, "@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
      return cmd;
    }

    public int ExecuteNonQuery()
    {
      using (SqliteCommand cmd = Make())
      {
        return cmd.ExecuteNonQuery();
      }
    }

    public SqlCeDataReader ExecuteReader()
    {
      SqliteCommand cmd = Make();
      return new SqlCeDataReader(cmd, cmd.ExecuteReader());
    }

    public void Dispose()
    {
    }
  }

  public class SqlCeDataReader : IDisposable
  {
    private readonly SqliteCommand command;
    private readonly SqliteDataReader reader;

    internal SqlCeDataReader(SqliteCommand command, SqliteDataReader reader)
    {
      this.command = command;
      this.reader = reader;
    }

    public int FieldCount { get { return reader.FieldCount; } }

    public bool Read() { return reader.Read(); }

    public string GetName(int i) { return reader.GetName(i); }

    public bool IsDBNull(int i) { return reader.IsDBNull(i); }

    /// <summary>Integers within Int32's range come back as Int32, as the engine gives them.</summary>
    public object GetValue(int i)
    {
      object value = reader.GetValue(i);
      if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
      {
        return (int)(long)value;
      }
      return value;
    }

    public object this[int i] { get { return GetValue(i); } }

    public Type GetFieldType(int i)
    {
      Type type = reader.GetFieldType(i);
      return type == typeof(long) ? typeof(int) : type;
    }

    public SqlString GetSqlString(int i)
    {
      return IsDBNull(i) ? SqlString.Null : new SqlString(Convert.ToString(reader.GetValue(i)));
    }

    /// <summary>Asked with no buffer, as the library code does first: the length of the field's text.</summary>
    public long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
    {
      string text = Convert.ToString(reader.GetValue(i));
      if (buffer == null)
      {
        return text.Length;
      }
      int count = (int)Math.Min(length, text.Length - fieldOffset);
      text.CopyTo((int)fieldOffset, buffer, bufferOffset, count);
      return count;
    }

    public void Close()
    {
      reader.Close();
      command.Dispose();
    }

    public void Dispose()
    {
      Close();
    }
  }

  public class SqlCeDataAdapter : IDisposable
  {
    public SqlCeCommand SelectCommand { get; set; }

    /// <summary>Adds the query's columns and rows to the table.</summary>
    public int Fill(DataTable table)
    {
      int rows = 0;
      using (SqlCeDataReader reader = SelectCommand.ExecuteReader())
      {
        for (int i = 0; i < reader.FieldCount; i++)
        {
          if (!table.Columns.Contains(reader.GetName(i)))
          {
            table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
          }
        }
        while (reader.Read())
        {
          DataRow row = table.NewRow();
          for (int i = 0; i < reader.FieldCount; i++)
          {
            row[reader.GetName(i)] = reader.GetValue(i);
          }
          table.Rows.Add(row);
          rows++;
        }
      }
      return rows;
    }

    public void Dispose()
    {
    }
  }

  public class SqlCeEngine
  {
    public SqlCeEngine(string connectionString)
    {
    }

    /// <summary>A SQLite file has no older engine format to bring up to date.</summary>
    public void Upgrade()
    {
    }
  }
}
