/*
 * Records one stage: its number, level, ball, aim and target models, and start and finish times.
 * Building a stage creates a model for each controller and binds them, and Apply later binds the
 * stored models back to those controllers.
 */
using BicDB;
using BicDB.Container;
using BicDB.Variable;
using NorraRo.InGame.Aim;
using NorraRo.InGame.Ball;
using System;

namespace NorraRo.Models
{
	public class StageModel : RecordContainer
	{
		public IntVariable No = new IntVariable(0);
		public StringVariable Id = new StringVariable();
		public ListContainer<TargetModel> TargetList = new ListContainer<TargetModel>();
		public FloatVariable StartTime = new FloatVariable();
		public FloatVariable FinishTime = new FloatVariable();
		public VirtualFloatVariable PlayTime;
		public IntVariable Level = new IntVariable(0);
		public BoolVariable IsRetry = new BoolVariable(false);
		public BallModel Ball;
		public AimModel Aim;

		public StageModel(NorraRo.InGame.Ball.BallController _ball, NorraRo.InGame.TargetController[] _targets, NorraRo.InGame.Aim.AimController _aim)
		{
			init(_ball, _targets, _aim);
		}

		public StageModel()
		{
			// Always throws, so a stage can only be built from controllers.
			throw new Exception("need BallController");
		}

		void init(NorraRo.InGame.Ball.BallController _ball, NorraRo.InGame.TargetController[] _targets, NorraRo.InGame.Aim.AimController _aim)
		{
			// Each stage gets a fresh random identifier. Id, Aim, IsRetry and PlayTime are not
			// registered as columns.
			Id.AsString = Guid.NewGuid().ToString();
			Ball = BallModel.Create(_ball);
			Aim = AimModel.Create(_aim);
			for(int i = 0; i < _targets.Length; i++)
			{
				TargetList.Add(TargetModel.Create(_targets[i]));
			}
			AddManagedColumn("No", No);
			AddManagedColumn("Level", Level);
			AddManagedColumn("BallInfo", Ball);
			AddManagedColumn("TargetInfoList", TargetList);
			AddManagedColumn("StartTime", StartTime);
			AddManagedColumn("FinishTime", FinishTime);
			PlayTime = new VirtualFloatVariable(getPlayTime);
		}

		float getPlayTime()
		{
			// For example, start 10.0 and finish 12.5 give 2.5.
			return FinishTime.AsFloat - StartTime.AsFloat;
		}

		public void Apply()
		{
			Ball.Binder.Controller.BindModel(Ball);
			Aim.Binder.Controller.BindModel(Aim);
			for(int i = 0; i < TargetList.Count; i++)
			{
				TargetList[i].Binder.Controller.BindModel(TargetList[i]);
			}
		}
	}

}
