/*
 * Base for database models: provides an auto-increment primary key Id, plus Insert, Update and
 * Delete against EquipmentDatabase.Instance, matched by Id.
 */
using SQLite;

namespace Shifter.Database.Utils;

public abstract class DatabaseBaseModel : IDataModel
{
    [PrimaryKey, AutoIncrement, Indexed]
    public int Id { get; set; }

    public void Insert()
    {
        EquipmentDatabase.Instance.Insert(this);
    }

    public void Update()
    {
        EquipmentDatabase.Instance.Update(this);
    }

    public void Delete()
    {
        EquipmentDatabase.Instance.Delete(this);
    }

    public abstract IDataModel? Get(int Id);
}
