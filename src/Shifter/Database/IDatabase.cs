using System;
using System.Collections.Generic;

namespace Shifter.Database
{
    /// <summary>
    /// The equipment database the models read and write through EquipmentDatabase.Instance.
    /// </summary>
    public interface IDatabase
    {
        List<T> Query<T>(string query, params object[] args) where T : class, new();
        int Insert(IDataModel obj);
        int Update(IDataModel obj);
        int Delete(IDataModel obj);
        bool DoesTableExist(string tableName);
        int CreateTable(Type type);
        int CreateEnumTable(string TableName);
        /// <summary>
        /// Runs each statement line of an app package file.
        /// </summary>
        void ExecuteDBScript(string fileName);
        void ExecuteScript(string query);
    }
}
