/*
 * Sets up two BicDB tables once: a catalogue of hands loaded from ScriptableStorage, and a
 * file-backed table of the hands the player owns. Init must run before RetainHand, which adds a
 * row to the owned table and saves it straight away. When the owned table loads with no rows, it
 * is seeded with hand 1 and saved, so it never stays empty after loading.
 */
using BicDB.Container;
using System;
using BicDB.Storage;
using BicUtil.SingletonBase;
using UnityEngine;
using BicDB;

namespace NorraRo.HandShop
{
    public static class HandDBManager
    {
        
        /// <summary>所持しているハンドのテーブル</summary>
        public static ITableContainer<RetainingHandModel> RetainingHandTable;

        /// <summary>ハンドの情報のテーブル</summary>
        public static ITableContainer<HandModel> HandTable = null;

        /// <summary>初期化済みかどうか</summary>
        static bool isInit = false;

        /// <summary>初期化メソッド</summary>
        public static void Init()
        {
            // The flag is set before either table loads, so repeat calls return at once and never
            // reload or reseed.
            if (isInit)
            {
                return;
            }
            isInit = true;


            //ハンドテーブル
            #region handTable
            HandTable = Manager.GetOrCreateTable<HandModel>("Hands");
            HandTable.PrimaryKey = "No";
            HandTable.SetStorage(ScriptableStorage.Instance);
            HandTable.Load(null, new ScriptableStorageParameter("Hands/_Table"));
            #endregion handTable

            //所持しているハンドのテーブル
            #region retainingHandTable
            RetainingHandTable = Manager.GetOrCreateTable<RetainingHandModel>("retainingHand");
            RetainingHandTable.PrimaryKey = "No";
            RetainingHandTable.SetStorage(FileStorage.GetInstance());
            // Seeding runs in the load callback so the emptiness check sees the stored rows.
            RetainingHandTable.Load(_result => { initRetainingHandTable(); });
            #endregion retainingHandTable
        }

        /// <summary>所持しているハンドのテーブルの初期化</summary>
        private static void initRetainingHandTable()
        {
            if (RetainingHandTable.Count <= 0)
            {
                RetainingHandModel newModel = new RetainingHandModel();
                newModel.No.AsInt = 1;
                newModel.HandNo.AsInt = 1;//最初に使用できるハンドこれで指定する

                RetainingHandTable.Add(newModel);
                RetainingHandTable.Save();
            }
        }

        /// <summary>指定したハンドを所持状態にする</summary>
        public static void RetainHand(HandModel _hand)
        {
            RetainingHandModel newModel = new RetainingHandModel();
            // No follows the row count, so with two owned rows the new row gets No 3.
            newModel.No.AsInt = RetainingHandTable.Count + 1;
            newModel.HandNo.AsInt = _hand.No.AsInt;

            RetainingHandTable.Add(newModel);
            RetainingHandTable.Save();
        }
    }
}
