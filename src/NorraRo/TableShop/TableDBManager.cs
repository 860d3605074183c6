/*
 * Loads two BicDB tables, each keyed on No. Tables comes from scriptable storage and holds the
 * table definitions. retainingTable comes from file storage and holds the player's retained
 * tables. When the file load finishes, an empty retained list is seeded with one row that owns
 * table 1, and the list is saved.
 */
using BicDB;
using BicDB.Container;
using BicDB.Storage;
using System;
using BicUtil.SingletonBase;

namespace NorraRo.TableShop
{
    public class TableDBManager
    {
        public static ITableContainer<TableModel> Table = null;
        public static ITableContainer<RetainingTableModel> RetainingTable;

        static bool isInit;

        public static void Init()
        {
            if (isInit)
            {
                return;
            }
            else
            {
                // The flag is set before any loading, so a second Init call never reloads the
                // tables or seeds them again.
                isInit = true;
            }
            Table = BicDB.Manager.GetOrCreateTable<TableModel>("Tables");
            Table.PrimaryKey = "No";
            Table.SetStorage(ScriptableStorage.Instance);
            Table.Load(null, new ScriptableStorageParameter("Tables/_Table"));

            RetainingTable = BicDB.Manager.GetOrCreateTable<RetainingTableModel>("retainingTable");
            RetainingTable.PrimaryKey = "No";
            RetainingTable.SetStorage(FileStorage.GetInstance());
            RetainingTable.Load(_result =>
            {
                initRetainingHandTable();
            });

        }

        static void initRetainingHandTable()
        {
            // Seeds only when the loaded table is empty; existing rows are left untouched.
            if (RetainingTable.Count <= 0)
            {
                RetainingTableModel model;
                model = new RetainingTableModel();
                model.No.AsInt = 1;
                model.TableNo.AsInt = 1;
                RetainingTable.Add(model);

                RetainingTable.Save();
            }
        }

    }
}
