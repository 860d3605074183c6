/*
 * Drives the stage's targets through the game-state flow and counts them down as they are hit. On
 * Opening it hides them, with animation only in the homeFlow flow. On ReadyGame and ReadyStage it
 * resizes and scatters them for new games, reset games and next stages. Awake wires each
 * TargetController and the state changes to handlers. A bump counts only while the state is
 * MoveBall: the target animates off, the enabled-target counter drops by one and OnBumped fires to
 * listeners such as SoundManager. Sizes and positions are written into the current stage's target
 * models.
 */
using BicDB.Container;

using UnityEngine;

using NorraRo.Data;

namespace NorraRo.InGame
{
	public class TargetManager : MonoBehaviour
	{
        /// <summary>
        /// Starts as an empty delegate so OnBumped() can be invoked with no subscribers and no null
        /// check.
        /// </summary>
        public event System.Action OnBumped = () => { };

        [SerializeField] private RectTransform targetArea;
        [SerializeField] public TargetController[] Targets;
        [SerializeField] private PlayRecorder playRecorder;
		void Awake()
		{
			init();
		}

		private void setStateOpening()
		{
			if (GameService.State.FlowName == "homeFlow")
			{

				// The deactivation runs as a callback after TargetAnimationTime, so the disable
				// animations play before the objects are switched off.
				DisableAllTargetWithAnimation(() =>
				{
					SetEnabledAllTarget(false);
				});
			}
			else
			{

				SetEnabledAllTarget(false);
			}
        }
        private void setStateReadyGame()
        {
            // Targets are activated on every ReadyGame, but layout is redone only for the newGame
            // and resetGame flows; other flows keep the stored sizes and positions.
            SetEnabledAllTarget(true);
            if (GameService.State.FlowName == "newGame" || GameService.State.FlowName == "resetGame")
            {
                setTargetSizeLeveling();
                setTargetPositionToRandom();
            }
        }

        private void setStateReadyStage()
        {
            if (GameService.State.FlowName == "nextStage")
            {
                setTargetSizeLeveling();
                setTargetPositionToRandom();
            }
            // Resets the remaining-target counter to the stage's target count; each accepted bump
            // then subtracts one in decreaseEnableTarget.
            GameService.EnabledTargetCount.AsInt = GameService.GetCurrentStage().TargetList.Count;
        }

        private void init()
		{
			for (int i = 0; i < Targets.Length; i++)
			{
				Targets[i].OnBumped += OnBumpedTarget;
                Targets[i].RecordEvent += playRecorder.AddEvent;
            }

			GameService.State.SetOnChangedStateTo(GameState.Opening, setStateOpening);
            GameService.State.SetOnChangedStateTo(GameState.ReadyGame, setStateReadyGame, 0);
            GameService.State.SetOnChangedStateTo(GameState.ReadyStage, setStateReadyStage);
            
        }

		private void OnBumpedTarget(TargetController _target)
		{
            // Bumps in any other state are ignored: no animation, no count change and no event.
            if (GameService.State.Current == GameState.MoveBall)
            {
                _target.SetDisableWithAnimation(1);
                decreaseEnableTarget();
                OnBumped();
            }
		}
		private void decreaseEnableTarget()
		{
			GameService.EnabledTargetCount.AsInt -= 1;
		}
        private void setTargetSizeLeveling()
        {
            // Integer division: level 7 with an interval of 3 gives rank 2, so the size is 120 −
            // 10 = 110. The interval must be nonzero.
            int rank = GameService.GetCurrentStage().Level.AsInt / ConfigManager.Instance.IntervalOfTargetSizeLeveling;
            float size = 120;
            // Ranks 0 to 4 lose 5 per rank (rank 4 gives 100); from rank 5 on, 2 per rank past
            // rank 5 (rank 5 gives 100, rank 8 gives 94), floored at the configured minimum.
            if (rank < 5)
            {
                size = (120 - (rank * 5));
            }
            else
            {
                size = (100 - ((rank - 5) * 2));

            }
            // The configured minimum wins when it is larger; for example, rank 20 gives 100 − 30 =
            // 70, which is raised to MinimumTargetSize if that is above 70.
            size = Mathf.Max(ConfigManager.Instance.MinimumTargetSize, size);

            Vector2 sizeV2 = new Vector2(size, size);

            ListContainer<NorraRo.Models.TargetModel> targetList = GameService.GetCurrentStage().TargetList;
            for (int i = 0; i < targetList.Count; i++)
            {
                targetList[i].Size.AsVector = sizeV2;
            }
            

        }

        private void setTargetPositionToRandom()
        {
            ListContainer<NorraRo.Models.TargetModel> targetList = GameService.GetCurrentStage().TargetList;
            for (int i = 0; i < targetList.Count; i++)
            {
                NorraRo.Models.TargetModel targetModel;
                targetModel = targetList[i];
                // Targets are placed in list order, so the distance check sees new positions for
                // targets already placed in this pass and old positions for the rest.
                Vector2 randomPosV2 = getPositionNotOverlapped(targetModel.Size.AsVector);
                targetModel.Position.AsVector = randomPosV2;
                targetModel.Binder.Controller.SetEnabledWithAnimation(1);
            }

        }
        private Vector2 getPositionNotOverlapped(Vector2 _objectSize)
        {
            // Half the area size, because candidates are centred on zero: x ranges over plus or
            // minus half the width, inset by half the object size so the whole target stays inside
            // the area.
            Vector2 areaSize = targetArea.sizeDelta / 2;
            Vector2 posCandidate = Vector2.zero;
            bool isOverlapped = true;
            var ballM = GameService.GetCurrentStage().Ball;
            var targetList = GameService.GetCurrentStage().TargetList;
            // Keeps drawing random candidates until one is at least MinimumDistanceBetweenTargets
            // from every stored target position and from the ball.
            while (isOverlapped)
            {
                posCandidate = new Vector2(
                        Random.Range(areaSize.x * -1 + _objectSize.x / 2, areaSize.x - _objectSize.x / 2),
                        Random.Range(areaSize.y * -1 + _objectSize.y / 2, areaSize.y - _objectSize.y / 2));
                isOverlapped = false;
                for (int i = 0; i < targetList.Count; i++)
                {
                    if (Vector3.Distance((Vector2)targetList[i].Position.AsVector, posCandidate) < ConfigManager.Instance.MinimumDistanceBetweenTargets)
                    {
                        isOverlapped = true;
                        break;
                    }
                }
                if (Vector3.Distance((Vector2)ballM.Position.AsObject, posCandidate) < ConfigManager.Instance.MinimumDistanceBetweenTargets)
                {
                    isOverlapped = true;
                }
            }

            return posCandidate;
        }

        public void DisableAllTargetWithAnimation(System.Action _callback = null)
        {
            ListContainer<NorraRo.Models.TargetModel> targetList = GameService.GetCurrentStage().TargetList;
            for (int i = 0; i < targetList.Count; i++)
            {
                targetList[i].Binder.Controller.SetDisableWithAnimation(1);
            }
            if(_callback != null)
            {
                // The callback, if one is given, runs TargetAnimationTime later through LeanTween,
                // after the disable animations have had time to play.
                LeanTween.delayedCall(ConfigManager.Instance.TargetAnimationTime, _callback);
            }
        }

        public void SetEnabledAllTarget(bool _isEnabled)
        {
            // Works on the serialized Targets array, not the stage model list, so it toggles every
            // controller whatever the stage's target count.
            for (int i = 0; i < Targets.Length; i++)
            {
                Targets[i].gameObject.SetActive(_isEnabled);
            }
        }


    }
}
