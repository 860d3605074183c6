/*
 * Runs the game as a chain of states held in GameService.State. Initialize registers one handler
 * per GameState. Each handler calls WaitAndLoad to say which named signal leads to which next
 * state, optionally with a flow name, then starts work whose callback calls Finish with that
 * signal. The flow name carries context between states, such as whether ReadyStage follows a
 * cleared stage or whether Rewind returns to a retry or to the opening. Start loads Opening, which
 * relies on the handlers already being registered, while FixedUpdate and two value-change handlers
 * raise the clear and fail signals during MoveBall.
 */
using NorraRo.Data;
using NorraRo.InGame.Aim;
using NorraRo.InGame.Ball;
using UnityEngine;
using System;
using BicUtil.ClassInitializer;
using NorraRo.Models;
using BicDB.Variable;
using NorraRo.InGame.Wall;

namespace NorraRo.InGame
{
    /// <summary>
    /// ゲームのメイン管理
    /// </summary>
    public class GameManager : ClassInitializerObject
    {
        [SerializeField] BallController ball;
        [SerializeField] AimController aim;
        [SerializeField] WallManager wallManager;
        [SerializeField] GoldManager goldManager;
        [SerializeField] TargetManager targetManager;
        [SerializeField] RectTransform rectTransformCache;
        [SerializeField] PlayRecorder playRecorder;

        #region MonoBehaviourMethods
        private void FixedUpdate()
        {
            checkBallOut();
        }

        private void Start()
        {
            GameService.State.Load(GameState.Opening);
        }


        #region initialize
        public override void Initialize()
        {

            #region prepareState
            #region defineGameState
            Application.targetFrameRate = 60;

            // Each shared value is notified after CommonService.Init, so listeners subscribed to
            // them run with the values Init set up.
            CommonService.Init();
            CommonService.Gold.NotifyChanged("");
            CommonService.HighScore.NotifyChanged("");
            CommonService.SelectedHandNo.NotifyChanged("");
            CommonService.SelectedTableNo.NotifyChanged("");

            GameService.State.SetOnChangedStateTo(GameState.Opening, setStateOpening);
            GameService.State.SetOnChangedStateTo(GameState.ReadyGame, setStateReadyGame);
            GameService.State.SetOnChangedStateTo(GameState.ReadyStage, setStateReadyStage);
            GameService.State.SetOnChangedStateTo(GameState.Animating, setStateAnimating);
            GameService.State.SetOnChangedStateTo(GameState.MoveBall, setStateMoveBall);
            GameService.State.SetOnChangedStateTo(GameState.ClearStage, setStateClearStage);
            GameService.State.SetOnChangedStateTo(GameState.FailStage, setStateFailStage);
            GameService.State.SetOnChangedStateTo(GameState.TakeGold, setStateTakeGold);
            GameService.State.SetOnChangedStateTo(GameState.Rewind, setStateRewind);
            GameService.State.SetOnChangedStateTo(GameState.GameOver, setStateGameOver);
            #endregion defineGameState

            #region anotherSetEventHandler
            // A clear is detected when the enabled target count changes to 0, and the high score
            // is checked each time the stage number changes, so the score is the stage number
            // reached.
            GameService.EnabledTargetCount.OnChangedValueActions += checkToClearStage;
            GameService.CurrentStageNo.OnChangedValueActions += checkHighScore;
            #endregion anotherSetEventHandler
            #endregion prepareState

            GameService.Init();
        }
        #endregion initialize
        #endregion MonoBehaviourMethods


        #region stateChangeMethods

        #region opening
        private void setStateOpening()
        {
            // Either the start button or the end of the opening animation leads to ReadyGame with
            // the newGame flow.
            GameService.State.WaitAndLoad("startButton", GameState.ReadyGame, "newGame");

            GameService.State.WaitAndLoad("closeOpeningAnimation", GameState.ReadyGame, "newGame");
        }
        #endregion opening

        #region readyGame
        private void setStateReadyGame()
        {
            // The none signal is finished by the delayed call below, so ReadyGame moves to
            // ReadyStage on its own, with no flow name.
            GameService.State.WaitAndLoad("none", GameState.ReadyStage);



            #region setStateToNewGame
            // retryGame rebuilds the last stage, while resetGame and newGame start from scratch;
            // any other flow name leaves the game tables as they are.
            switch (GameService.State.FlowName)
            {
                #region retryGame
                case "retryGame":
                    setNewGameWithLastStage();
                    break;
                #endregion retryGame

                #region retryNewGame
                case "resetGame":
                    setNewGame();
                    break;
                #endregion retryNewGame

                #region newGame
                case "newGame":
                    setNewGame();
                    break;
                    #endregion newGame
            }
            #endregion setStateToNewGame
            // The stage number is set to 0 for every flow, and ReadyStage without the nextStage
            // flow does not raise it, so the first stage of a game is stage 0.
            GameService.CurrentStageNo.AsInt = 0;
            CommonService.TodayGameTimes.AsInt = CommonService.TodayGameTimes.AsInt + 1;

            // Finish is deferred by 0.1 s through LeanTween, so ReadyStage is entered after this
            // handler has returned.
            LeanTween.delayedCall(0.1f, () => GameService.State.Finish("none"));

        }
        #endregion readyGame

        #region readyStage
        private void setStateReadyStage()
        {
            // ReadyStage has three exits: shoot, give up before shooting, or reset to a fresh
            // game.
            GameService.State.WaitAndLoad("shootButton", GameState.Animating, "ShootAnimation");
            
            GameService.State.WaitAndLoad("giveUpButton", GameState.FailStage);

            GameService.State.WaitAndLoad("firstResetButton", GameState.ReadyGame, "resetGame");

            #region prepareNextStage
            // Only a stage reached from ClearStage adds one to the stage number and builds a new
            // stage; after ReadyGame, the stage built there is used.
            if (GameService.State.FlowName == "nextStage")
            {
                GameService.CurrentStageNo.AsInt=GameService.CurrentStageNo.AsInt+1;
               
                GameService.CreateStage(ball, targetManager.Targets, aim);
            }
            #endregion prepareNextStage
            // Passes false for a stage copied by setNewGameWithLastStage, which sets IsRetry.
            aim.PlayShowAnimation(!GameService.GetCurrentStage().IsRetry.AsBool);

            playRecorder.Claer();
            wallManager.Merge();
        }
        #endregion readyStage

        #region animating
        private void setStateAnimating()
        {

            #region PlayShootAnimation
            // Only the ShootAnimation flow plays the shot and registers a transition here; any
            // other flow reaching Animating registers none.
            if (GameService.State.FlowName == "ShootAnimation")
            {
                GameService.State.WaitAndLoad("shootAnimation", GameState.MoveBall);
                aim.PlayShootAnimation(() => GameService.State.Finish("shootAnimation"));
            }
            #endregion PlayShootAnimation
        }
        #endregion animating

        #region moveBall
        private void setStateMoveBall()
        {
            // MoveBall ends through clearCheck from checkToClearStage, through failCheck from
            // checkBallOut, or through the give-up button.
            GameService.State.WaitAndLoad("clearCheck", GameState.ClearStage);
            GameService.State.WaitAndLoad("failCheck", GameState.FailStage, "failFlow");
            GameService.State.WaitAndLoad("giveUpButton", GameState.FailStage, "giveUpFlow");

            saveStageStartTime();
        }
        #endregion moveBall

        #region clearStage
        private void setStateClearStage()
        {
            // After the walls' restore animation, the game returns to ReadyStage with nextStage,
            // which builds the next stage.
            GameService.State.WaitAndLoad("restoreAnimation", GameState.ReadyStage, "nextStage");

            saveStageFinishTime();

            wallManager.PlayRestoreAnimation(() => GameService.State.Finish("restoreAnimation"));
        }
        #endregion clearStage

        #region failStage
        private void setStateFailStage()
        {
            GameService.State.WaitAndLoad("throwGoldAnimation", GameState.GameOver);

            saveStageFinishTime();

            // The animations are chained: targets disappear, then gold is thrown, and only then
            // does the state move to GameOver.
            targetManager.DisableAllTargetWithAnimation(()=>
            {
                goldManager.ThrowAllGold(() => { GameService.State.Finish("throwGoldAnimation"); });
            });

            #region checkGiveUp
            // The only ReadyStage-to-FailStage transition registered here is the give-up button,
            // so this detects giving up before shooting.
            if(GameService.State.Last == GameState.ReadyStage)
            {
                GameService.AimState.Finish("giveUp");
            }
            #endregion checkGiveUp
        }
        #endregion failStage

        #region gameOver
        private void setStateGameOver()
        {
            // With gold on the board, the game passes through TakeGold to bank it first; otherwise
            // it goes straight to Rewind. In both cases it keeps retryFlow or homeFlow.
            if (goldManager.MedalCount > 0)
            {
                GameService.State.WaitAndLoad("retryButton", GameState.TakeGold, "retryFlow");
                GameService.State.WaitAndLoad("homeButton", GameState.TakeGold, "homeFlow");
            }
            else
            {
                GameService.State.WaitAndLoad("retryButton", GameState.Rewind, "retryFlow");
                GameService.State.WaitAndLoad("homeButton", GameState.Rewind, "homeFlow");
            }
        }
        #endregion gameOver

        #region takeGold
        private void setStateTakeGold()
        {
            // The current flow name is passed on so Rewind can still tell retryFlow from homeFlow.
            GameService.State.WaitAndLoad("takeGoldAnimation", GameState.Rewind, GameService.State.FlowName);

            if (goldManager.MedalCount > 0)
            {
                goldManager.TakeAllGold(() => { GameService.State.Finish("takeGoldAnimation"); });
            }
            else
            {
                GameService.State.Finish("takeGoldAnimation");
            }
        }
        #endregion takeGold

        #region rewind
        private void setStateRewind()
        {
            #region rewindFlowChange
            if (GameService.State.FlowName == "retryFlow")
            {
                GameService.State.WaitAndLoad("rewindAnimation", GameState.ReadyGame, "retryGame");
            }
            else if (GameService.State.FlowName == "homeFlow")
            {
                GameService.State.WaitAndLoad("rewindAnimation", GameState.Opening, "homeFlow");
            }
            #endregion rewindFlowChange

            startRewind(()=>
            {
                wallManager.Merge();
                GameService.State.Finish("rewindAnimation");
            });
        }
        private void startRewind(Action _callback)
        {
            // The speed is capped at 1. With RewindTime 2 and a PlayTime of 8 it is 0.25; with a
            // PlayTime of 1 it is 1; a PlayTime of 0 gives infinity, which Min also turns into 1.
            float rewindSpeed = Mathf.Min(1, ConfigManager.Instance.RewindTime / GameService.GetCurrentStage().PlayTime.AsFloat);

            playRecorder.Rewind(rewindSpeed, _callback);
        }
        #endregion rewind
        #endregion stateChangeMethods


        #region updateMethods
        /// <summary>ボールのリミットオーバーを監視する</summary>
        private void checkBallOut()
        {
            if (GameService.State.Current == GameState.MoveBall)
            {
                BallModel ballInfo = GameService.GetCurrentStage().Ball;

                #region checkOverBoundaries
                // Fails the stage once the ball's stored position lies outside this object's rect;
                // the position is read from the stage model, not from the ball's transform.
                if (!rectTransformCache.rect.Contains(ballInfo.Position.AsObject))
                {
                    GameService.State.Finish("failCheck");
                }
                #endregion checkOverBoundaries
            }
        }
        #endregion updateMethods

        #region eventHandermethod

        #region checkToClearStage
        /// <summary>ゲームのクリアをチェックする</summary>
        void checkToClearStage(IVariable _variable, string _msg = "")
        {
            #region checkClear
            // Requiring MoveBall keeps target count changes in other states, such as while a stage
            // is built, from clearing the stage.
            if (GameService.State.Current == GameState.MoveBall && _variable.AsInt == 0)
            {
                GameService.State.Finish("clearCheck");
            }
            #endregion checkClear
        }
        #endregion checkToClearStage

        #region checkHighScore
        /// <summary>ゲームオーバー時にハイスコアをチェックする</summary>
        private void checkHighScore(IVariable _currentScore, string _msg)
        {
            // When the stored day differs from today's date string, today's best is treated as 0
            // before comparing; TodayDate itself is not written here.
            if(CommonService.TodayDate.AsString != DateTime.Today.ToString())
            {
                //初回登録なのでハイスコアを0に初期化する
                CommonService.TodayHighScore.AsInt = 0;
            }
            if(_currentScore.AsInt > CommonService.TodayHighScore.AsInt)
            {
                CommonService.TodayHighScore.AsInt = _currentScore.AsInt;
            }
            // Ties also write the value, unlike the strict comparison used for today's best.
            if (_currentScore.AsInt >= CommonService.HighScore.AsInt)
            {
                CommonService.HighScore.AsInt = _currentScore.AsInt;
            }
        }
        #endregion checkHighScore
        #endregion eventHandermethod

        #region privateFunction

        #region retry
        private void setNewGameWithLastStage()
        {
            // The last stage is read before ResetGame, then applied, added back to GameTable and
            // marked IsRetry, which setStateReadyStage uses when choosing the aim animation.
            var nextStage = GameService.GetLastStage();
            GameService.ResetGame();
            nextStage.Apply();
            GameService.GameTable.Add(nextStage);
            nextStage.IsRetry.AsBool = true;
        }
        #endregion retry

        #region setNewGame
        private void setNewGame()
        {
            GameService.ResetGame();
            // Unlike a retry, a new game also puts every wall back to level 1, so no wall stays
            // gold.
            WallService.ResetAllLevel();
            GameService.CurrentStageNo.AsInt = 0;
            GameService.CreateStage(ball, targetManager.Targets, aim);
        }
        #endregion setNewGame

        #region saveTime
        /// <summary>現在のステージのスタート時間を記録する</summary>
        private void saveStageStartTime()
        {
            // Time.time is scaled game time, unlike the unscaled count in AdsManager.
            GameService.GetCurrentStage().StartTime.AsFloat = Time.time;
        }

        /// <summary>現在のステージの終了時間をを記録する</summary>
        private void saveStageFinishTime()
        {
            GameService.GetCurrentStage().FinishTime.AsFloat = Time.time;
        }
        #endregion saveTime
        #endregion privateFunction
    }
}
