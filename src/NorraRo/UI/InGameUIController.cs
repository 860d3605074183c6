/*
 * Drives the in-game screen's labels, skip and retry buttons and animations from changes in the
 * ball, aim and game states, and routes named button clicks to actions. Start calls init, which
 * subscribes label updates to the stage number, gold and both high scores, registers one callback
 * per watched state, and fills the button-name map; OnDestroy removes the four value
 * subscriptions. Most button actions end in GameService.State.Finish with a tag naming the source,
 * sometimes after an ad or the ending animation. As a UI flow object it reacts to other screens
 * returning to it or closing it, and shows or hides the under-UI layer together with itself.
 */
using BicDB.Variable;
using BicUtil.SingletonBase;
using BicUtil.UIFlow;
using NorraRo.Data;
using NorraRo.InGame;
using NorraRo.InGame.Aim;
using NorraRo.InGame.Ball;
using GPGSUtil;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace NorraRo.UI {
    public class InGameUIController : MonoBehaviour, IUIFlowObject {
        [SerializeField] Text scoreText;
        [SerializeField] Text goldText;
        [SerializeField] Text hightScoreText;

        [SerializeField] GameObject underUiLayer;
        [SerializeField] GameObject playingLayer;
        [SerializeField] Button skipButton;
        [SerializeField] Button resetButton;
        [SerializeField] BallController ball;
        [SerializeField] UIAnimator animator;
        [SerializeField] GoldManager goldManager;
        [SerializeField] Button retryButton;
        [SerializeField] Button rankingButton;

        [SerializeField] Sprite retrySprite;
        [SerializeField] Sprite takeSprite;

        /// <summary>
        /// Keys are filled only in init, so clicks routed before Start find an empty map.
        /// </summary>
        public Dictionary<string, Action> OnClickedButtonActions = new Dictionary<string, Action>();

        private void Start() {
            init();
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for any name init did not register.
        /// </summary>
        public void OnClickedButton(string _buttonName) {
            OnClickedButtonActions[_buttonName]();
        }

        void setBallStateFast() {
            skipButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// 100 is the cap boostBall applies, so once the ball has been boosted to the maximum the
        /// skip button stays hidden.
        /// </summary>
        void setBallStateSlow() {
            if (Time.timeScale < 100) {
                skipButton.gameObject.SetActive(true);
            }
        }

        void setBallStateWait() {
            skipButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only a change coming from Aming plays the wait animation; entering Wait from any other
        /// aim state does nothing here.
        /// </summary>
        void setAimStateWait() {
            if (GameService.AimState.Last == AimState.Aming) {
                animator.PlayToWaitStageAnimation();
            }
        }

        void setAimStateAming() {
            animator.PlayToAimingAnimation();
        }

        /// <summary>
        /// Last is the previous game state: coming from ReadyGame plays the opening ready
        /// animation, and every other path into ReadyStage plays the between-stages one.
        /// </summary>
        void setGameStateReadyStage() {
            if (GameService.State.Last == GameState.ReadyGame) {
                animator.PlayToReadyGameAnimation();
            } else {
                animator.PlayToReadyStageAnimation();
            }
        }

        void setGameStateReadyGame() {
            // backkey
            UIFlow.Instance.SetBackKeyAction(openPausePopup);
        }



        void setGameStateMoveBall() {
            animator.PlayToMoveBallAnimation();
        }


        void setGameStateClearStage() {
            animator.PlayToEndStageAnimation();
        }

        void setGameStateFailStage() {
            animator.PlayToEndStageAnimation();
        }

        /// <summary>
        /// On game over, the back key leads home, the ending animation starts and the label shows
        /// the all-time high score instead of a TODAY value.
        /// </summary>
        void setGameStateGameOver() {
            // backkey
            UIFlow.Instance.SetBackKeyAction(backToHome);

            animator.PlayToStartEndingAnimation();

            setHighScore(CommonService.HighScore, string.Empty);

            // The three reports are chained so each starts inside the previous callback, and their
            // results are ignored; the last reports gold earned this run plus the gold currently
            // held.
            GPGSManager.GetInstance().ReportScore(GameService.CurrentStageNo.AsInt, "LEADERBOARD_ID_STAGE", _result1 => {
                GPGSManager.GetInstance().ReportScore(goldManager.TotalGoldEarned, "LEADERBOARD_ID_GOLD_EARNED", _result2 => {
                    GPGSManager.GetInstance().ReportScore(goldManager.TotalGoldEarned + CommonService.Gold.AsInt, "LEADERBOARD_ID_GOLD_TOTAL", null);
                });
            });
            
            // The retry button switches to the take sprite while any medal is held, and back to
            // the retry sprite otherwise.
            if (goldManager.MedalCount > 0) {
                // sprite change
                retryButton.image.sprite = takeSprite;
            } else {
                // sprite change
                retryButton.image.sprite = retrySprite;
            }

            // Selects the ranking button when the stage reached is at least today's best and above
            // 10: stage 12 with today's best 12 selects it, and stage 9 never does.
            if (CommonService.TodayHighScore.AsInt <= GameService.CurrentStageNo.AsInt && GameService.CurrentStageNo.AsInt > 10) {
                rankingButton.Select();
            }
        }

        void setGameStateTakeGold() {
            animator.PlayToTakeGoldAnimaton();
        }

        void setGameStateRewind() {
            animator.PlayToRewindAnimation();
        }

        void setGameStateAnimating() {
            // Animating callbacks for any other flow name are ignored.
            if (GameService.State.FlowName == "ShootAnimation") {
                animator.PlayToShootAnimation();
            }
        }

        void init() {
            // Runs before the reads below, which take their values from CommonService.
            CommonService.Init();

            GameService.CurrentStageNo.OnChangedValueActions += setScore;
            CommonService.Gold.OnChangedValueActions += setGold;
            CommonService.HighScore.OnChangedValueActions += setHighScore;
            CommonService.TodayHighScore.OnChangedValueActions += setTodayHighScore;

            // Primes the labels with current values; setScore runs last, so its TODAY-or-HIGH
            // choice is what the high score label finally shows.
            setHighScore(CommonService.HighScore, string.Empty);
            setGold(CommonService.Gold, string.Empty);
            setScore(GameService.CurrentStageNo, string.Empty);


            ball.State.SetOnChangedStateTo(BallState.Fast, setBallStateFast);
            ball.State.SetOnChangedStateTo(BallState.Slow, setBallStateSlow);
            ball.State.SetOnChangedStateTo(BallState.Wait, setBallStateWait);

            GameService.AimState.SetOnChangedStateTo(AimState.Wait, setAimStateWait);
            GameService.AimState.SetOnChangedStateTo(AimState.Aming, setAimStateAming);

            GameService.State.SetOnChangedStateTo(GameState.ReadyStage, setGameStateReadyStage);
            GameService.State.SetOnChangedStateTo(GameState.ReadyGame, setGameStateReadyGame);
            GameService.State.SetOnChangedStateTo(GameState.MoveBall, setGameStateMoveBall);
            GameService.State.SetOnChangedStateTo(GameState.ClearStage, setGameStateClearStage);
            GameService.State.SetOnChangedStateTo(GameState.FailStage, setGameStateFailStage);
            GameService.State.SetOnChangedStateTo(GameState.GameOver, setGameStateGameOver);
            GameService.State.SetOnChangedStateTo(GameState.TakeGold, setGameStateTakeGold);
            GameService.State.SetOnChangedStateTo(GameState.Rewind, setGameStateRewind);
            GameService.State.SetOnChangedStateTo(GameState.Animating, setGameStateAnimating);


            // Dictionary.Add throws on a repeated key, so init must run only once per instance.
            OnClickedButtonActions.Add("retry", retryGame);
            OnClickedButtonActions.Add("handshop", openHandShop);
            OnClickedButtonActions.Add("home", backToHome);
            OnClickedButtonActions.Add("shoot", shootAnimation);
            OnClickedButtonActions.Add("boost", boostBall);
            OnClickedButtonActions.Add("giveUp", giveUp);
            OnClickedButtonActions.Add("reset", resetFirstStage);
            OnClickedButtonActions.Add("pause", openPausePopup);
            OnClickedButtonActions.Add("ranking", openRanking);
            
            
        }

        private void OnDestroy() {
            GameService.CurrentStageNo.OnChangedValueActions -= setScore;
            CommonService.Gold.OnChangedValueActions -= setGold;
            CommonService.HighScore.OnChangedValueActions -= setHighScore;
            CommonService.TodayHighScore.OnChangedValueActions -= setTodayHighScore;
        }

        /// <summary>
        /// While the stage number is below today's best, the label shows that target, otherwise the
        /// all-time high: stage 5 with today's best 8 shows "TODAY 8", and stage 8 shows "HIGH"
        /// plus the all-time value.
        /// </summary>
        void setScore(IVariable _score, string _msg = "") {
            scoreText.text = _score.AsString;
            if(_score.AsInt < CommonService.TodayHighScore.AsInt) {
                hightScoreText.text = "TODAY " + CommonService.TodayHighScore.AsInt;
            } else {
                setHighScore(CommonService.HighScore, string.Empty);
            }
        }

        void setGold(IVariable _gold, string _msg = "") {
            goldText.text = _gold.AsString;
        }

        void setHighScore(IVariable _socre, string _msg = "") {
            hightScoreText.text = "HIGH " + _socre.AsString;
        }

        /// <summary>
        /// Ignores its argument and shows the all-time high, replacing any TODAY text until the
        /// stage number changes again.
        /// </summary>
        void setTodayHighScore(IVariable _score, string _msg = "") {
            setHighScore(CommonService.HighScore, string.Empty);
        }

        /// <summary>
        /// Waits for the ad callback, whatever its result, then the ending animation, and only then
        /// finishes the state with the retry tag.
        /// </summary>
        void retryGame() {
            AdsManager.Instance.PlayAds(_result=> {
                animator.PlayToEndEndingAnimation(()=> {
                    GameService.State.Finish("retryButton");
                });
            });
        }

        /// <summary>
        /// Collects all gold first, then swaps to the shop, passing "closeAnimation" so OnClosedUI
        /// plays the ending animation before the change completes.
        /// </summary>
        void openHandShop() {
            goldManager.TakeAllGold(()=> { });
            UIFlow.Instance.Enter(UIService.HandShopPopup, OpenMode.Change, "closeAnimation");
        }

        void backToHome() {
            animator.PlayToEndEndingAnimation(()=> {
                GameService.State.Finish("homeButton");
            });
        }

        void shootAnimation() {
            GameService.State.Finish("shootButton");
        }

        void boostBall() {
            // Each press multiplies game speed by 4 up to 100: 1, 4, 16, 64, then 100.
            Time.timeScale = Mathf.Min(100, Time.timeScale * 4);
        }

        void giveUp() {
            GameService.State.Finish("giveUpButton");
        }

        void resetFirstStage() {
            GameService.State.Finish("firstResetButton");
        }
        
        void openPausePopup() {
            UIFlow.Instance.Enter(UIService.PausePopup, OpenMode.Overlap, null);
        }

        /// <summary>
        /// Follows the same gold-then-swap order as openHandShop.
        /// </summary>
        void openRanking() {
            goldManager.TakeAllGold(() => { });
            UIFlow.Instance.Enter(UIService.RankingPopup, OpenMode.Change, "closeAnimation");
        }

        /// <summary>
        /// Called when this screen is shown again after another UI; coming back from the opening
        /// screen advances the game state.
        /// </summary>
        public void OnOpenedUI(IUIFlowObject _fromUI, object _paramter) {
            if (_fromUI == UIService.OpeningUI) {
                GameService.State.Finish("closeOpeningAnimation");
            }

            // Returning from a shop or ranking popup makes the back key go home, and returning
            // from the pause popup restores pause on the back key.
            if(_fromUI == UIService.HandShopPopup || _fromUI == UIService.TableShopPopup || _fromUI == UIService.RankingPopup) {
                UIFlow.Instance.SetBackKeyAction(backToHome);
            } else if(_fromUI == UIService.PausePopup) {
                UIFlow.Instance.SetBackKeyAction(openPausePopup);
            }

            // Coming back during game over replays the ending animation.
            if (GameService.State.Current == GameState.GameOver) {
                animator.PlayToStartEndingAnimation();
            }
        }

        /// <summary>
        /// A null parameter closes at once; "closeAnimation" plays the ending animation and hands
        /// it the finish callback, so closing waits for it; any other value, including a
        /// non-string, throws.
        /// </summary>
        public OnCloseUIResult OnClosedUI(IUIFlowObject _fromUI, Action _finishCallback, object parameter) {
            if (parameter == null) {
                return OnCloseUIResult.DoNotWait;
            } else {
                string name = parameter as string;
                if (name == "closeAnimation") {
                    animator.PlayToEndEndingAnimation(_finishCallback);
                    return OnCloseUIResult.WaitForFinishCallback;
                } else {
                    throw new SystemException(name + " parameter is not support");
                }
            }
        }

        /// <summary>
        /// Inside this method the single-argument call resolves to Unity's Object.Destroy, not back
        /// to this method.
        /// </summary>
        public void Destroy() {
            Destroy(gameObject);
        }

        /// <summary>
        /// The under-UI layer is hidden and shown together with this object, in both Disable and
        /// Enable.
        /// </summary>
        public void Disable() {
            gameObject.SetActive(false);
            underUiLayer.SetActive(false);
        }

        public void Enable() {
            gameObject.SetActive(true);
            underUiLayer.SetActive(true);
        }
    }
}
