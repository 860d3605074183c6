/*
 * Holds the current game session: a table of stage records, the index of the current stage, and
 * shared state machines for game and aim states. Init must run before GameTable is used, and
 * CurrentStageNo is an index into GameTable.
 */
using BicDB;
using BicDB.Container;
using BicDB.Variable;
using BicUtil.StateMachine;
using NorraRo.InGame;
using NorraRo.InGame.Aim;
using NorraRo.InGame.Ball;
using NorraRo.Models;

namespace NorraRo.Data
{
	public static class GameService
	{
		public static ITableContainer<StageModel> GameTable;
		public static EncryptedIntVariable CurrentStageNo = new EncryptedIntVariable(0);
		public static StateMachine<GameState> State = new StateMachine<GameState>();
		public static StateMachine<AimState> AimState = new StateMachine<AimState>();
		public static IntVariable EnabledTargetCount = new IntVariable(0);
		static bool isInit = false;

		public static void Init()
		{
			if(isInit)
				return;
			isInit = true;
			GameTable = Manager.GetOrCreateTable<StageModel>("game");
		}

		public static StageModel GetCurrentStage()
		{
			// Returns null once the index reaches the table size. For example, after ResetGame
			// Count is 0, so any index from 0 up gives null.
			if(GameTable.Count <= CurrentStageNo.AsInt)
				return null;
			return GameTable[CurrentStageNo.AsInt];
		}

		/// <summary>
		/// Numbers the new stage with the current index for both No and Level, appends it, and
		/// leaves CurrentStageNo unchanged.
		/// </summary>
		public static StageModel CreateStage(BallController _ball, TargetController[] _targets, AimController _aim)
		{
			StageModel _info = new StageModel(_ball, _targets, _aim);
			_info.No.AsInt = CurrentStageNo.AsInt;
			_info.Level.AsInt = CurrentStageNo.AsInt;
			GameTable.Add(_info);
			return _info;
		}

		public static void ChangeCurrentStage(int _stageNo)
		{
			CurrentStageNo.AsInt = _stageNo;
		}

		public static void ChangeCurrentStageToLast()
		{
			ChangeCurrentStage(GameTable.Count - 1);
		}

		public static void ResetGame()
		{
			GameTable.Clear();
		}

		public static StageModel GetLastStage()
		{
			return GameTable[GameTable.Count - 1];
		}
	}

}
