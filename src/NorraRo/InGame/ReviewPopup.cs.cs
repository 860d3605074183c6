/*
 * Shows a popup asking the player for a review. Opening it starts the "ReviewDance" animation and
 * swipes the popup in. The close button goes back through UIFlow, and the review button first
 * closes the popup and then opens the app's store page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BicUtil.UIFlow;
using BicUtil.SingletonBase;
using NorraRo.Data;
using NorraRo.UI;

namespace NorraRo.InGame
{
    public class ReviewPopup : MonoBehaviour, IUIFlowObject
    {
        [SerializeField] private CanvasGroup layer = null;
        [SerializeField] private Animator coupleDance = null;

        /// <summary>
        /// Filled in Awake with "close" and "review"; any other name throws KeyNotFoundException.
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
            OnClickedButtonActions.Add("review", openReview);
        }

        private void close()
        {
            MonoBehaviourHardBase<UIFlow>.Instance.Back();
        }

        private void openReview()
        {
            // The popup is already closing when the store page opens, so it does not stay on the
            // stack when the player returns.
            close();
            // Built from Application.identifier, so the store page is the one for the running app.
            Application.OpenURL("market://details?id=" + Application.identifier + "&referrer=utm_source%3Dbigjam%26utm_campaign%3Dreview");
        }

        #region IUIFlowObject implementation

        public void OnOpenedUI(IUIFlowObject _fromUI, object _paramter)
        {
            coupleDance.Play("ReviewDance");
            UIFlowAnimations.OpenSwipeHorizontal(gameObject, -600f, 0.3f);
        }

        public OnCloseUIResult OnClosedUI(IUIFlowObject _fromUI, System.Action _finishCallback, object parameter)
        {
            // Swipes out to -600 over 0.3 seconds and hands UIFlow the result, with the finish
            // callback passed along.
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
