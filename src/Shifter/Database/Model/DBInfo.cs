/*
 * Tracks whether the equipment database finished loading, using the row with Id 1 as a single
 * status record. InsertOrUpdateDatabaseInfo resets that record to not loaded,
 * SetDatabaseLoadStatus records the outcome, and GetDatabaseLoadStatus reads it back. Each write
 * also stamps LastModifiedDate with the current UTC time.
 */
using Shifter.Database.Utils;

namespace Shifter.Database.Model;

public class DBInfo : DatabaseBaseModel
{
    public bool IsDataLoadCompletely { get; set; }
    public DateTime LastModifiedDate { get; set; }

    /// <summary>
    /// Returns the first row with the given Id, or null when the query gives nothing.
    /// </summary>
    public override IDataModel Get(int Id)
    {
        List<DBInfo>? DBInfoData = EquipmentDatabase.Instance.Query<DBInfo>("SELECT * FROM DBInfo WHERE Id = ? ", Id);
        return DBInfoData != null && DBInfoData.Any() ? DBInfoData[0] : null;
    }

    /// <summary>
    /// Marks a load as started: the flag goes back to false whether the row already exists or is
    /// newly created.
    /// </summary>
    public static void InsertOrUpdateDatabaseInfo()
    {
        List<DBInfo>? DBInfoData = EquipmentDatabase.Instance.Query<DBInfo>("SELECT * FROM DBInfo WHERE Id = 1 ");
        if (DBInfoData != null)
        {
            DBInfo? dBInfo = DBInfoData != null && DBInfoData.Any() ? DBInfoData[0] : null;
            if (dBInfo != null)
            {
                dBInfo.IsDataLoadCompletely = false;
                dBInfo.LastModifiedDate = DateTime.UtcNow;
                dBInfo.Update();
            }
            else
            {
                // Only Id 1 is ever read by the other methods, so this new row serves as the
                // status record only if it receives that Id.
                new DBInfo { IsDataLoadCompletely = false, LastModifiedDate = DateTime.UtcNow }.Insert();
            }
        }
        else
            new DBInfo { IsDataLoadCompletely = false, LastModifiedDate = DateTime.UtcNow }.Insert();
    }

    public static bool GetDatabaseLoadStatus()
    {
        List<DBInfo>? DBInfoData = EquipmentDatabase.Instance.Query<DBInfo>("SELECT * FROM DBInfo WHERE Id = 1 ");
        var DbInfo = DBInfoData != null && DBInfoData.Any() ? DBInfoData[0] : null;
        // A missing status row reads as not loaded, so callers get false rather than null.
        return DbInfo == null ? false : DbInfo.IsDataLoadCompletely;
    }

    /// <summary>
    /// Does nothing when the row is missing; InsertOrUpdateDatabaseInfo must run first.
    /// </summary>
    public static void SetDatabaseLoadStatus(bool status)
    {
        List<DBInfo>? DBInfoData = EquipmentDatabase.Instance.Query<DBInfo>("SELECT * FROM DBInfo WHERE Id = 1 ");
        var DbInfo = DBInfoData != null && DBInfoData.Any() ? DBInfoData[0] : null;
        if (DbInfo != null)
        {
            DbInfo.IsDataLoadCompletely = status;
            DbInfo.LastModifiedDate = DateTime.UtcNow;
            DbInfo.Update();
        }
    }
}
