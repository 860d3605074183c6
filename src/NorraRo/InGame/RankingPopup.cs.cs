/*
 * Shows the leaderboard popup. Opening it loads the weekly leaderboard through the leaderboard
 * controller and swipes the popup in. The close button goes back through UIFlow, which swipes the
 * popup out. The showUI button opens the leaderboard UI of the Google Play Games manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BicUtil.UIFlow;
using BicUtil.SingletonBase;

namespace NorraRo.InGame
{
    public class RankingPopup : MonoBehaviour, IUIFlowObject
    {
        [SerializeField] private GPGSUtil.LeaderBoardController leaderBoard = null;
        /// <summary>
        /// Filled in Awake with "close" and "showUI"; any other name throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, System.Action> OnClickedButtonActions = new Dictionary<string, System.Action>();

        private void Awake()
        {
            init();
        }

        public void OnClickedButton(string _buttonName)
        {
            OnClickedButtonActions[_buttonName]();
        }

        private void init()
        {
            OnClickedButtonActions.Add("close", close);
            OnClickedButtonActions.Add("showUI", showUI);
        }

        private void close()
        {
            MonoBehaviourHardBase<UIFlow>.Instance.Back();
        }

        private void showUI()
        {
            GPGSUtil.GPGSManager.GetInstance().ShowLeaderBoardUI();
        }

        #region IUIFlowObject implementation

        public void OnOpenedUI(IUIFlowObject _fromUI, object _paramter)
        {
            leaderBoard.Load("LEADERBOARD_ID_PLACEHOLDER", true, 100, true, GPGSUtil.LeaderBoardTimeSpan.Weekly, true);
            // Comes in with the same -600 offset and 0.3 seconds that OnClosedUI uses to swipe it
            // out.
            UIFlowAnimations.OpenSwipeHorizontal(gameObject, -600f, 0.3f);
        }

        public OnCloseUIResult OnClosedUI(IUIFlowObject _fromUI, System.Action _finishCallback, object parameter)
        {
            return UIFlowAnimations.CloseSwipeHorizontal(gameObject, _finishCallback, -600f, 0.3f);
        }


        public void Destroy()
        {
            Destroy(gameObject);
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        public void Enable()
        {
            gameObject.SetActive(true);
        }

        #endregion
    }
}
