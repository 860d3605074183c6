using System;
using UnityEngine;

namespace BicUtil
{
    /// <summary>
    /// A dark layer with spot masks and one button over everything. Its own animations run on
    /// unscaled time, since it is opened with the game paused (Time.timeScale = 0).
    /// </summary>
    public class SpotlightView : MonoBehaviour
    {
        #region inspector
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private GameObject[] masks = new GameObject[0];
        #endregion inspector

        #region privateField
        private const float spotTime = 0.3f;

        private bool isButtonEnabled;
        private int openCount;
        #endregion privateField

        #region Event
        /// <summary>Run by OnClickedButton while the button is enabled.</summary>
        public Action OnClickedButtonActions;
        #endregion Event

        #region publicMethod
        /// <summary>
        /// Activates the view and fades it in to alpha, then calls _onOpened; until the caller
        /// enables it again, the button does nothing.
        /// </summary>
        public void Open(Action _onOpened, float alpha = 0.7f, float time = 0.5f)
        {
            openCount++;
            isButtonEnabled = false;
            OnClickedButtonActions = null;
            gameObject.SetActive(true);
            canvasGroup.alpha = 0;
            LeanTween.alphaCanvas(canvasGroup, alpha, time).setIgnoreTimeScale(true).setOnComplete(() => _onOpened?.Invoke());
        }

        /// <summary>
        /// Fades out, then hides the view and its masks (unless it was opened again meanwhile) and
        /// calls back.
        /// </summary>
        public void Close(float _time, Action _callback = null)
        {
            int count = openCount;
            LeanTween.alphaCanvas(canvasGroup, 0, _time).setIgnoreTimeScale(true).setOnComplete(() =>
            {
                if (count == openCount)
                {
                    DisableAllMask();
                    gameObject.SetActive(false);
                }
                _callback?.Invoke();
            });
        }

        /// <summary>Shows mask _index at _position with _scale; indexes past the masks are ignored.</summary>
        public void SetMask(int _index, Vector2 _position, Vector2 _scale)
        {
            if (_index < 0 || _index >= masks.Length)
            {
                return;
            }
            masks[_index].SetActive(true);
            masks[_index].transform.localPosition = _position;
            masks[_index].transform.localScale = _scale;
        }

        public void DisableAllMask()
        {
            foreach (var mask in masks)
            {
                mask.SetActive(false);
            }
        }

        /// <summary>Grows each shown mask from nothing to the scale SetMask gave it.</summary>
        public void ShowSpotAnimation()
        {
            foreach (var mask in masks)
            {
                if (!mask.activeSelf)
                {
                    continue;
                }
                var scale = mask.transform.localScale;
                mask.transform.localScale = Vector3.zero;
                LeanTween.scale(mask, scale, spotTime).setIgnoreTimeScale(true);
            }
        }

        /// <summary>Shrinks each shown mask to nothing, then calls back.</summary>
        public void HideSpotAnimation(Action _callback)
        {
            foreach (var mask in masks)
            {
                if (mask.activeSelf)
                {
                    LeanTween.scale(mask, Vector3.zero, spotTime).setIgnoreTimeScale(true);
                }
            }
            LeanTween.delayedCall(gameObject, spotTime, () => _callback?.Invoke()).setIgnoreTimeScale(true);
        }

        public void SetButtonEnabled(bool _isEnabled)
        {
            isButtonEnabled = _isEnabled;
        }

        /// <summary>
        /// Joined to the view's button; a click that runs the action disables the button until
        /// its caller enables it again.
        /// </summary>
        public void OnClickedButton()
        {
            if (isButtonEnabled)
            {
                isButtonEnabled = false;
                OnClickedButtonActions?.Invoke();
            }
        }
        #endregion publicMethod
    }
}
