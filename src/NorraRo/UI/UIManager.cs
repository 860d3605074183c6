/*
 * Publishes the scene's UI panels through UIService and binds a callback for each game state and
 * aim state it handles. When the game enters Opening, the UIFlow's current screen is replaced by
 * the opening UI. Entering ClearStage or FailStage resets Time.timeScale to 1.
 */
using UnityEngine;
using BicUtil.SingletonBase;
using BicUtil.UIFlow;
using NorraRo.Data;
using NorraRo.InGame;
using NorraRo.InGame.Aim;
using UnityEngine.UI;

namespace NorraRo.UI
{
    public class UIManager : MonoBehaviour
    {
        [SerializeField] private Canvas cavasCache;
        [SerializeField] private GameObject uiParent;
        [SerializeField] private InGame.PausePopup pausePopup;

        [SerializeField] private HandShop.TableShopController tableShopPopup;
        [SerializeField] private HandShop.HandShopController handShopPopup;
        [SerializeField] private OpeningUIController openingUI;
        [SerializeField] private InGameUIController inGameUI;
        [SerializeField] private HandShop.QuestPopupController questPopup;

        [SerializeField] private InGame.ReviewPopup reviewPopup;
        [SerializeField] private FacebookPopup facebookPopup;
        [SerializeField] private InGame.ExitPopup exitPopup;
        [SerializeField] private InGame.RankingPopup rankingPopup;

        /// <summary>
        /// Running the setup in Awake makes the UIService references and the state callbacks
        /// available before any Start method in the scene runs.
        /// </summary>
        private void Awake()
        {
            init();
        }

        private void init()
        {
            // These static assignments are how other code reaches the panels, so each serialized
            // field must be set in the inspector, or UIService will hand out null.
            UIService.TableShopPopup = tableShopPopup;
            UIService.HandShopPopup = handShopPopup;
            UIService.OpeningUI = openingUI;
            UIService.InGameUI = inGameUI;
            UIService.QuestPopup = questPopup;
            UIService.PausePopup = pausePopup;
            UIService.FacebookPopup = facebookPopup;
            UIService.ReviewPopup = reviewPopup;
            UIService.ExitPopup = exitPopup;
            UIService.RankingPopup = rankingPopup;

            // Each SetOnChangedStateTo call ties one handler to a transition into one specific
            // state, so a state with no registration here triggers nothing in this class.
            GameService.State.SetOnChangedStateTo(GameState.Opening, setStateOpening);
            GameService.State.SetOnChangedStateTo(GameState.ReadyGame, setStateReadyGame);
            GameService.State.SetOnChangedStateTo(GameState.ReadyStage, setStateReadyStage);
            GameService.State.SetOnChangedStateTo(GameState.Animating, setStateAnimating);
            GameService.State.SetOnChangedStateTo(GameState.MoveBall, setStateMoveBall);
            GameService.State.SetOnChangedStateTo(GameState.ClearStage, setStateClearStage);
            GameService.State.SetOnChangedStateTo(GameState.FailStage, setStateFailStage);
            GameService.State.SetOnChangedStateTo(GameState.TakeGold, setStateStartTakeGold);
            GameService.State.SetOnChangedStateTo(GameState.Rewind, setStateRewind);
            GameService.State.SetOnChangedStateTo(GameState.GameOver, setStateGameOver);

            GameService.AimState.SetOnChangedStateTo(AimState.Wait, setAimStateWait);
            GameService.AimState.SetOnChangedStateTo(AimState.Aming, setAimStateAming);
        }

        private void setAimStateWait()
        {
            if (GameService.AimState.Last == AimState.Aming)
            {
            }
        }

        private void setAimStateAming()
        {
        }

        private void setStateOpening()
        {
            // Replace shows the opening UI in place of the current screen. The OpenMode and
            // CloseMode arguments choose how it is opened and what happens to the screen it
            // replaces.
            UIFlow.Instance.Replace(UIService.OpeningUI, OpenMode.Overlap, CloseMode.Disable);
        }

        private void setStateReadyGame()
        {
        }

        private void setStateReadyStage()
        {
        }

        private void setStateAnimating()
        {
            if (GameService.State.FlowName == "ShootAnimation")
            {
            }
        }

        private void setStateMoveBall()
        {
        }

        private void setStateClearStage()
        {
            // The time scale is reset to normal speed, so any scaling set during play does not
            // carry over into the stage-clear flow.
            Time.timeScale = 1f;
        }

        private void setStateFailStage()
        {
            // The same reset applies when a stage fails, so the failure screens also run at normal
            // speed.
            Time.timeScale = 1f;
        }

        private void setStateStartTakeGold()
        {

        }

        private void setStateRewind()
        {
        }

        private void setStateGameOver()
        {
        }
    }
}
