using System.Diagnostics;
using Microsoft.Maui.Storage;
using Shifter.Database;
using Shifter.Database.Model;
using ShifterApp.Platforms.Utils;
using SQLite;

namespace ShifterApp.Platforms.Database
{
  public class EquipmentDatabaseImpl : IDatabase, IDisposable
  {
    private readonly string _dbFilePath;

    internal static object SyncObj = new object();
    private static readonly object LockObj = new object();
    /// <summary>
    /// Null until CreateConnection and again after CloseConnection; GetConnection hands out this
    /// value unchecked.
    /// </summary>
    private static SQLiteConnection _connection;

    /// <summary>
    /// Stored in user_version once an upgrade finishes, so later starts that read 3 skip
    /// UpgradeDatabaseIfNecessary's body.
    /// </summary>
    public const int DATABASE_VERSION = 3;

    public string GetPath()
    {
      return this._dbFilePath;
    }

    private SQLiteConnection GetConnection()
    {
      return _connection;
    }

    public void CreateConnection()
    {
      // The outer check skips the lock once a connection exists; the inner one stops a thread that
      // waited on the lock from opening a second connection.
      if (_connection == null)
      {
        lock (SyncObj)
        {
          if (_connection == null)
          {
            _connection = new SQLiteConnection(_dbFilePath);

            // Sent before any other statement on the new connection, so the user_version read
            // during the upgrade comes after it.
            _connection.Query<int>("PRAGMA key=YOUR_DATABASE_KEY");

            UpgradeDatabaseIfNecessary();
          }
        }
      }
    }

    public EquipmentDatabaseImpl(string dbFilePath)
    {
      _dbFilePath = dbFilePath;
    }

    /// <summary>
    /// Returns 1 only when sqlite-net reports the table as newly created, 0 when it already
    /// existed.
    /// </summary>
    public int CreateTable<T>()
    {
      if (GetConnection().CreateTable<T>(CreateFlags.None) == CreateTableResult.Created)
      {
        return 1;
      }

      return 0;
    }

    public int CreateEnumTable(string tableName)
    {
      return GetConnection().Execute("Create table " + tableName + " ( _id integer UNIQUE PRIMARY KEY, name string)");
    }

    private static void SetDatabaseToVersion(int version)
    {
      _connection.ExecuteScalar<int>("PRAGMA user_version = " + version);
    }

    /// <summary>
    /// SQLite reports 0 for a file whose version was never set, which is how a new database is told
    /// apart.
    /// </summary>
    private static int GetDatabaseVersion()
    {
      return _connection.ExecuteScalar<int>("PRAGMA user_version");
    }

    private static void UpgradeDatabaseIfNecessary()
    {
      var currentVersion = GetDatabaseVersion();
      if (currentVersion < DATABASE_VERSION)
      {
        FileLoggerImp.Instance.LogAndFlush("Update of database required from " + currentVersion + " to " +
                                           DATABASE_VERSION);
        // Only the step to version 3 has a script, so an existing database (1 or 2) runs
        // upgrade_v2_v3.sql; a new one (0) gets its tables at version 3 from the initialization
        // worker and runs none.
        var nextUpgradeVersion = currentVersion + 1;
        if (!EquipmentDatabase.Instance.DoesTableExist("DBInfo"))
        {
          EquipmentDatabase.Instance.CreateTable(typeof(DBInfo));
        }

        // Runs on every upgrade, before any script, so DBInfo exists and is refreshed even when
        // the script later fails.
        DBInfo.InsertOrUpdateDatabaseInfo();

        if (nextUpgradeVersion >= 2)
        {
          try
          {
            EquipmentDatabase.Instance.ExecuteDBScript("upgrade_v2_v3.sql");
          }
          catch (Exception)
          {
            // The version stays as it was, so the next start runs the upgrade again.
            return;
          }
        }

        // Reached after the script succeeds or is skipped; from 0 or 1 or 2 the stored value jumps
        // straight to 3.
        SetDatabaseToVersion(DATABASE_VERSION);
      }
    }

    /// <summary>
    /// Each non-blank line not starting with "--" runs as one statement, so a statement must not
    /// span lines. A failure is logged and thrown, and the statements after it do not run.
    /// </summary>
    public void ExecuteDBScript(string fileName)
    {
      StreamReader reader = null;

      try
      {
        // The async package read is waited on here because the method itself is synchronous.
        using (var stream = FileSystem.OpenAppPackageFileAsync(fileName).GetAwaiter().GetResult())
        {
          reader = new StreamReader(stream);

          string strLine;
          while ((strLine = reader.ReadLine()) != null)
          {
            if (strLine.Length <= 0 || strLine.StartsWith("--"))
            {
              continue;
            }

            EquipmentDatabase.Instance.ExecuteScript(strLine);
          }
        }
      }
      catch (Exception e)
      {
        FileLoggerImp.Instance.LogAndFlush(e.StackTrace);
        // Rethrowing keeps the original exception, which the upgrade catches to leave the version
        // unchanged.
        throw;
      }
      finally
      {
        // Null when opening the package file failed, so there is nothing to close.
        if (reader != null)
        {
          try
          {
            reader.Close();
          }
          catch (Exception closeException)
          {
            FileLoggerImp.Instance.LogAndFlush(closeException.StackTrace);
          }
        }
      }
    }

    public int CreateTable(Type type)
    {
      if (GetConnection().CreateTable(type, CreateFlags.None) == CreateTableResult.Created)
      {
        return 1;
      }

      return 0;
    }

    public List<T> Query<T>(string query, params object[] args) where T : class, new()
    {
      var conn = GetConnection();
      var sw = new Stopwatch();
      sw.Start();
      var list = conn.Query<T>(query, args);
      sw.Stop();
      return list;
    }

    public int Execute(string query, params object[] args)
    {
      return GetConnection().Execute(query, args);
    }

    /// <summary>
    /// LockObj keeps two writers from interleaving begin and commit on the shared connection. If a
    /// transaction is already open it is joined, and the commit below ends it together with this
    /// insert.
    /// </summary>
    public int Insert(IDataModel obj)
    {
      lock (LockObj)
      {
        var conn = GetConnection();
        BeginTransaction(conn);
        var rc = conn.Insert(obj);
        conn.Commit();
        return rc;
      }
    }

    public int Update(IDataModel obj)
    {
      lock (LockObj)
      {
        var conn = GetConnection();
        BeginTransaction(conn);
        var rc = conn.Update(obj);
        conn.Commit();
        return rc;
      }
    }

    public int Delete(IDataModel obj)
    {
      lock (LockObj)
      {
        var conn = GetConnection();
        BeginTransaction(conn);
        var rc = conn.Delete(obj);
        conn.Commit();
        return rc;
      }
    }

    /// <summary>
    /// Starts a transaction only when none is open, so a write can run inside one a caller began.
    /// </summary>
    public void BeginTransaction(SQLiteConnection connection)
    {
      if (!connection.IsInTransaction)
        connection.BeginTransaction();
    }

    public int Delete<T>(object pk)
    {
      return GetConnection().Delete<T>(pk);
    }

    public void OpenConnection()
    {
      _connection = GetConnection();
    }

    /// <summary>
    /// The field is cleared before closing, so a later CreateConnection opens a fresh connection
    /// instead of reusing a closed one.
    /// </summary>
    public void CloseConnection()
    {
      if (_connection != null)
      {
        var conn = _connection;
        _connection = null;
        conn.Close();
        conn.Dispose();
      }
    }

    /// <summary>
    /// Loads every row of the table into memory.
    /// </summary>
    public List<T> Table<T>() where T : class, new()
    {
      return GetConnection()
          .Table<T>()
          .ToList()
          ;
    }

    /// <summary>
    /// sqlite_master holds one row per schema object; any matching row of type table means it
    /// exists.
    /// </summary>
    public bool DoesTableExist(string tableName)
    {
      var result = GetConnection()
          .Query<TableInfo>("select * from sqlite_master where type = 'table' and name = ?", tableName);
      if (result != null && result.Count > 0)
      {
        return true;
      }

      return false;
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// With disposing false nothing happens. Because the connection is static, disposing any one
    /// instance closes it for all, committing rather than discarding pending work.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposing || _connection == null)
      {
        return;
      }

      if (_connection.IsInTransaction)
      {
        _connection.Commit();
      }

      CloseConnection();
    }

    /// <summary>
    /// Runs with no lock and no transaction of its own.
    /// </summary>
    void IDatabase.ExecuteScript(string query)
    {
      GetConnection().Execute(query);
    }
  }
}
