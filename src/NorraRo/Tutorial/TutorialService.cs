/*
 * Loads the TutorialData table from file storage, keyed by Id, and hands out one record per
 * tutorial key. Init must run before GetTutorialInfo.
 */
using BicDB;
using BicDB.Container;
using BicDB.Storage;
using System.Linq;

namespace NorraRo.Tutorial
{
	public static class TutorialService
	{
		public static ITableContainer<TutorialModel> TutorialTable = null;

		static bool isInit;

		public static void Init()
		{
			if(isInit)
				return;
			TutorialTable = Manager.GetOrCreateTable<TutorialModel>("TutorialData");
			TutorialTable.PrimaryKey = "Id";
			TutorialTable.SetStorage(FileStorage.GetInstance());
			TutorialTable.Load();
			isInit = true;
		}

		public static TutorialModel GetTutorialInfo(string _key)
		{
			TutorialModel _tutorial = TutorialTable.FirstOrDefault(_row => _row.Id.AsString == _key);
			// An unknown key gets a new, unshown record added to the table; nothing is saved here.
			if(_tutorial == null)
			{
				_tutorial = new TutorialModel();
				_tutorial.Id.AsString = _key;
				_tutorial.IsShowed.AsBool = false;
				TutorialTable.Add(_tutorial);

			}
			return _tutorial;
		}
	}

}
