/*
 * Keeps player-wide settings and progress as rows of a key/value table named "common", and exposes
 * each row's Value variable through a static field. Init must run first: it sets up storage,
 * initialises the hand, table and tutorial services, loads the table, and attaches change
 * handlers. Each stored variable saves the whole table whenever it changes. Changing the selected
 * hand or table number also reloads the matching skin, found through SelectedHand or
 * SelectedTable.
 */
using BicDB;
using BicDB.Container;
using BicDB.Storage;
using BicDB.Variable;
using BicUtil.SkinSystem;
using NorraRo.HandShop;
using NorraRo.TableShop;
using NorraRo.Tutorial;
using System.Linq;

namespace NorraRo.Data
{
	public static class CommonService
	{
		public static IVariable Gold;
		public static IVariable HighScore;
		public static IVariable TodayHighScore;
		public static IVariable TodayDate;
		public static IVariable TodayGameTimes;
		public static IVariable IsOnSound;
		public static IVariable SelectedHandNo;
		public static IVariable SelectedTableNo;
		/// <summary>
		/// True only when the common table held no rows right after loading.
		/// </summary>
		public static bool IsFirstTime;
		public static HandModel SelectedHand
		{
			get
			{
				return HandDBManager.HandTable.FirstOrDefault(_hand => _hand.IsSelected.AsBool);
			}
		}

		public static TableModel SelectedTable
		{
			get
			{
				return TableDBManager.Table.FirstOrDefault(_hand => _hand.IsSelected.AsBool);
			}
		}

		public static ITableContainer<CommonInfo> CommonTable = null;

		static bool isInit;

		public static void Init()
		{
			// Repeat calls do nothing. isInit is set only at the end, so a call that throws part
			// way will run again next time.
			if(isInit)
				return;
			FileStorage _storage = FileStorage.GetInstance();
			// The key is set before the other services initialise and before the common table
			// loads.
			_storage.SetEncryptKey("ENCRYPT_KEY_PLACEHOLDER");

			HandDBManager.Init();
			TableDBManager.Init();
			TutorialService.Init();

			CommonTable = Manager.GetOrCreateTable<CommonInfo>("common");
			CommonTable.PrimaryKey = "Key";
			CommonTable.SetStorage(_storage);
			CommonTable.Load();

			// Checked before the getOrCreate calls below, because they add default rows and would
			// make the count nonzero.
			if(CommonTable.Count == 0)
			{
				IsFirstTime = true;
			}
			// These three are plain in-memory variables, not rows of the common table, so they are
			// never saved.
			TodayGameTimes = new IntVariable(0);
			TodayHighScore = new IntVariable(0);
			TodayDate = new StringVariable();
			HighScore = getOrCreateCommonInfoInt("HighScore", 0);
			Gold = getOrCreateCommonInfoInt("Gold", 0);
			SelectedHandNo = getOrCreateCommonInfoInt("SelectedHandNo", 1);
			SelectedTableNo = getOrCreateCommonInfoInt("SelectedTableNo", 1);
			IsOnSound = getOrCreateCommonInfoInt("IsOnSound", 1);

			// Every change to a stored value writes the whole common table.
			HighScore.OnChangedValueActions += saveCommonInfo;
			Gold.OnChangedValueActions += saveCommonInfo;
			SelectedHandNo.OnChangedValueActions += saveCommonInfo;
			SelectedTableNo.OnChangedValueActions += saveCommonInfo;
			IsOnSound.OnChangedValueActions += saveCommonInfo;
			SelectedTableNo.OnChangedValueActions += setTable;
			SelectedHandNo.OnChangedValueActions += setHand;
			// TodayDate is restamped with today's date each time TodayHighScore changes.
			TodayHighScore.OnChangedValueActions += setTodayDate;
			
			isInit = true;
		}

		static void setTodayDate(IVariable _todayHighScore, string _msg = "")
		{
			TodayDate.AsString = System.DateTime.Today.ToString();
		}

		/// <summary>
		/// Returns the row's own Value variable, so writes to the static field land in the row. A
		/// missing key gets a new row with the default; for example, SelectedHandNo starts at 1.
		/// </summary>
		static IVariable getOrCreateCommonInfoInt(string _key, int _default)
		{
			CommonInfo _commonInfo = CommonTable.FirstOrDefault(_row => _row.Key.AsString == _key);
			if(_commonInfo == null)
			{
				_commonInfo = new CommonInfo();
				_commonInfo.Key.AsString = _key;
				_commonInfo.Value.AsInt= _default;
				CommonTable.Add(_commonInfo);
			}
			return _commonInfo.Value;
		}

		static void saveCommonInfo(IVariable _variable, string _msg = "")
		{
			CommonTable.Save();
		}

		static void setTable(IVariable _tableNo, string _msg = "")
		{
			// SelectedTable looks up the table whose No now equals SelectedTableNo, and its
			// ResourceName picks the skin to load.
			SkinManager.Get("Table").Load(SelectedTable.ResourceName.AsString);
		}

		static void setHand(IVariable _handNo, string _msg = "")
		{
			SkinManager.Get("Hand").Load(SelectedHand.ResourceName.AsString);
		}
	}

	public class CommonInfo : RecordContainer
	{
		public StringVariable Key = new StringVariable(string.Empty);
		/// <summary>
		/// Stored as an encrypted int. The static fields in CommonService are this variable.
		/// </summary>
		public IVariable Value = new EncryptedIntVariable(0);

		public CommonInfo()
		{
			AddManagedColumn("Key", Key);
			AddManagedColumn("Value", Value);
		}
	}
}
