/*
 * Drives the game's screen transitions with LeanTween: the opening menu, the in-game and ending
 * layers, the score line under them, and the walls with their four corner covers. Each public
 * method matches one phase. Ready methods snap objects to start positions, and Play methods tween
 * from the state the previous call left. Most steps are chained with delayedCall, so they run
 * later on LeanTween's clock rather than during the call. Completion callbacks fire either on a
 * fixed timer or when a tween completes.
 */
using System;
using UnityEngine;

using UnityEngine.UI;
using NorraRo.Models;
using NorraRo.Data;
using NorraRo.InGame;

namespace NorraRo.UI
{
    public class UIAnimator : MonoBehaviour
    {
        /// <summary>
        /// Opening menu pieces: the logo and the four lower buttons slide vertically, the start
        /// button scales and spins, and the arrow scales while its shadow fades.
        /// </summary>
        [Header("Opening")]
        [SerializeField]
        private Transform openingLogoImage;
        [SerializeField]
        private Transform openingStartButton;
        [SerializeField]
        private Transform openingArrow;
        [SerializeField]
        private Image openingArrowShadow;
        [SerializeField]
        private Transform openingSkinsButton;
        [SerializeField]
        private Transform openingLikeButton;
        [SerializeField]
        private Transform openingReviewButton;
        [SerializeField]
        private Transform openingMoreGameButton;

        /// <summary>
        /// In-game buttons are switched on and off per phase with SetActive, while the whole
        /// playing layer is faded through its CanvasGroup alpha.
        /// </summary>
        [Header("InGame")]
        [SerializeField]
        private Image IngameGiveUpButton;
        [SerializeField]
        private Image IngameShootButton;
        [SerializeField]
        private Image IngamePauseButton;
        [SerializeField]
        private Image IngameSkipButton;
        [SerializeField]
        private Image IngameResetButton;
        [SerializeField]
        private CanvasGroup IngamePlayingLayer;

        /// <summary>
        /// Ending buttons slide in and out vertically; the finish layer is only toggled active and
        /// is never faded here.
        /// </summary>
        [Header("Ending")]
        [SerializeField]
        private Image EndingRetryButton;
        [SerializeField]
        private Image EndingRankingButton;
        [SerializeField]
        private Image EndingSkinsButton;
        [SerializeField]
        private Image EndingHomeButton;
        [SerializeField]
        private CanvasGroup EndingFinishLayer;

        /// <summary>
        /// Either the gold text or the score and high score texts are shown, never both; the layer
        /// as a whole fades through its CanvasGroup.
        /// </summary>
        [Header("Under")]
        [SerializeField]
        private Text UnderScoreText;
        [SerializeField]
        private Text UnderHighScoreText;
        [SerializeField]
        private Text UnderGoldText;
        [SerializeField]
        private CanvasGroup UnderLayer;

        /// <summary>
        /// The four corner covers are shifted by fixed 100-unit diagonal offsets relative to
        /// wherever they are, and the table bottom sprite is tinted between white and black.
        /// </summary>
        [Header("Wall")]
        [SerializeField]
        private SpriteRenderer WallCoverLeftTop;
        [SerializeField]
        private SpriteRenderer WallCoverLeftBottom;
        [SerializeField]
        private SpriteRenderer WallCoverRightTop;
        [SerializeField]
        private SpriteRenderer WallCoverRightBottom;
        [SerializeField]
        private SpriteRenderer TableBottomSprite;

        //--------------------------------------------------------------------------------
        // Init
        // ---------------------------------------------------------------------------
        private void Awake()
        {
            // init is empty, so Awake does no setup; start positions come from the Ready methods.
            init();
        }

        private void init()
        {
        }


        //--------------------------------------------------------------------------------
        // Animation
        // ---------------------------------------------------------------------------

        public void ReadyToStartOpeningAnimation()
        {
            // Puts the opening in its before-state without tweening. The other layers are hidden
            // and the under layer is transparent but still active. The logo sits above at y 800
            // and the lower buttons below at y -600. The start button is at scale 0, the arrow at
            // 0.9, and the shadow fully transparent. Every x position is kept.
            IngamePlayingLayer.gameObject.SetActive(false);
            EndingFinishLayer.gameObject.SetActive(false);

            UnderLayer.alpha = 0;

            // The helper returns a Vector2, so each assigned localPosition gets z 0.
            openingLogoImage.localPosition = getPositionByChangingYOnly(openingLogoImage, 800f);
            openingSkinsButton.localPosition = getPositionByChangingYOnly(openingSkinsButton, -600f);
            openingLikeButton.localPosition = getPositionByChangingYOnly(openingLikeButton, -600f);
            openingReviewButton.localPosition = getPositionByChangingYOnly(openingReviewButton, -600f);
            openingMoreGameButton.localPosition = getPositionByChangingYOnly(openingMoreGameButton, -600f);
            openingStartButton.localScale = new Vector2(0, 0);
            openingArrow.localScale = new Vector2(0.9f, 0.9f);
            openingArrowShadow.color = new Color(1, 1, 1, 0);
        }

        /// <summary>
        /// Resets first, so it can be replayed from any state. At 0.3s the logo slides to y 240
        /// over 1s. The lower buttons start at 0.4, 0.6, 0.8 and 1.0s, because inner delays add to
        /// the outer 0.3, and reach y -290. At 1.6s the start button grows to 1 while turning -720
        /// degrees, two full turns, over 0.85s. Only when that rotation completes, around 2.45s, do
        /// the arrow and its shadow appear over 0.2s.
        /// </summary>
        public void PlayToStartOpeningAnimation()
        {
            ReadyToStartOpeningAnimation();

            LeanTween.delayedCall(0.3f, () =>
            {
                LeanTween.moveLocalY(openingLogoImage.gameObject, 240f, 1f).setEaseOutQuart();
                LeanTween.delayedCall(0.1f, () =>
                {
                    LeanTween.moveLocalY(openingSkinsButton.gameObject, -290f, 1f).setEaseOutQuart();
                });
                LeanTween.delayedCall(0.3f, () =>
                {
                    LeanTween.moveLocalY(openingLikeButton.gameObject, -290f, 1f).setEaseOutQuart();
                });
                LeanTween.delayedCall(0.5f, () =>
                {
                    LeanTween.moveLocalY(openingReviewButton.gameObject, -290f, 1f).setEaseOutQuart();
                });
                LeanTween.delayedCall(0.7f, () =>
                {
                    LeanTween.moveLocalY(openingMoreGameButton.gameObject, -290f, 1f).setEaseOutQuart();
                });
                LeanTween.delayedCall(1.3f, () =>
                {
                    LeanTween.scale(openingStartButton.gameObject, new Vector2(1, 1), 0.85f).setEaseOutBack();
                    LeanTween.rotate(openingStartButton.gameObject, new Vector3(0, 0, -720), 0.85f).setOnComplete(() =>
                    {
                        LeanTween.scale(openingArrow.gameObject, new Vector2(1, 1), 0.2f).setEaseOutBack();
                        LeanTween.alpha(openingArrowShadow.rectTransform, 1, 0.2f);
                    });
                });
            });

        }

        /// <summary>
        /// Reverse of the opening, with no reset first. The logo leaves to y 800 at once, and the
        /// lower buttons follow between 0.05 and 0.35s toward y -600. The arrow shrinks while its
        /// shadow fades. The start button's shrink and spin wait for that fade, so they run from
        /// 0.2s to 1.05s.
        /// </summary>
        public void PlayToEndOpeningAnimation(System.Action _finishCallback = null)
        {
            LeanTween.moveLocalY(openingLogoImage.gameObject, 800f, 0.5f).setEaseInQuart();

            LeanTween.delayedCall(0.05f, () =>
            {
                LeanTween.moveLocalY(openingSkinsButton.gameObject, -600f, 0.5f).setEaseInQuart();
            });
            LeanTween.delayedCall(0.15f, () =>
            {
                LeanTween.moveLocalY(openingLikeButton.gameObject, -600f, 0.5f).setEaseInQuart();
            });
            LeanTween.delayedCall(0.25f, () =>
            {
                LeanTween.moveLocalY(openingReviewButton.gameObject, -600f, 0.5f).setEaseInQuart();
            });
            LeanTween.delayedCall(0.35f, () =>
            {
                LeanTween.moveLocalY(openingMoreGameButton.gameObject, -600f, 0.5f).setEaseInQuart();
            });

            LeanTween.scale(openingArrow.gameObject, new Vector2(0.9f, 0.9f), 0.2f).setEaseOutBack();
            LeanTween.alpha(openingArrowShadow.rectTransform, 0, 0.2f).setOnComplete(() =>
            {
                LeanTween.scale(openingStartButton.gameObject, new Vector2(0, 0), 0.85f).setEaseInBack();
                LeanTween.rotate(openingStartButton.gameObject, new Vector3(0, 0, -720), 0.85f);
            });

            // The callback runs on a plain timer, not on any tween: 0.85 + 0.2 + 0.15 = 1.2s,
            // which is the end of the start button tween (0.2 + 0.85) plus 0.15s. Changing a
            // duration above means updating this sum.
            if (_finishCallback != null)
            {
                LeanTween.delayedCall(0.85f + 0.2f + 0.15f, _finishCallback);
            }

        }

        /// <summary>
        /// Enters a game. The in-game layer shows only the reset and pause buttons, and the ending
        /// layer is hidden. The under layer shows score and high score. Both layers are set to
        /// alpha 0, then faded to 1 over 0.3s.
        /// </summary>
        public void PlayToReadyGameAnimation()
        {
            IngamePlayingLayer.gameObject.SetActive(true);
            EndingFinishLayer.gameObject.SetActive(false);

            this.UnderLayer.gameObject.SetActive(true);
            this.IngameResetButton.gameObject.SetActive(true);
            this.IngameShootButton.gameObject.SetActive(false);
            this.IngameGiveUpButton.gameObject.SetActive(false);
            this.IngamePauseButton.gameObject.SetActive(true);
            this.IngameSkipButton.gameObject.SetActive(false);

            UnderGoldText.gameObject.SetActive(false);
            UnderHighScoreText.gameObject.SetActive(true);
            UnderScoreText.gameObject.SetActive(true);

            IngamePlayingLayer.alpha = 0;
            UnderLayer.alpha = 0;

            LeanTween.alphaCanvas(IngamePlayingLayer, 1, 0.3f);
            LeanTween.alphaCanvas(UnderLayer, 1, 0.3f);
        }

        /// <summary>
        /// Same as the game start except that the reset button is hidden; the in-game layer always
        /// restarts its fade from 0.
        /// </summary>
        public void PlayToReadyStageAnimation()
        {
            IngamePlayingLayer.gameObject.SetActive(true);
            EndingFinishLayer.gameObject.SetActive(false);

            this.IngameResetButton.gameObject.SetActive(false);
            this.IngameShootButton.gameObject.SetActive(false);
            this.IngameGiveUpButton.gameObject.SetActive(false);
            this.IngamePauseButton.gameObject.SetActive(true);
            this.IngameSkipButton.gameObject.SetActive(false);

            UnderGoldText.gameObject.SetActive(false);
            UnderHighScoreText.gameObject.SetActive(true);
            UnderScoreText.gameObject.SetActive(true);

            IngamePlayingLayer.alpha = 0;

            LeanTween.alphaCanvas(IngamePlayingLayer, 1, 0.3f);
            // An under layer that is already active keeps its current alpha and is not faded
            // again; only an inactive one is switched on and faded in from 0.
            if (UnderLayer.gameObject.activeSelf == false){
            	UnderLayer.gameObject.SetActive(true);
            	UnderLayer.alpha = 0;
            	LeanTween.alphaCanvas(UnderLayer, 1, 0.3f);	
            }
        }

        public void PlayToAimingAnimation()
        {
            // Only alpha changes; both layers and their buttons stay active.
            LeanTween.alphaCanvas(IngamePlayingLayer, 0, 0.3f);
            LeanTween.alphaCanvas(UnderLayer, 0, 0.3f);
        }

        public void PlayToWaitStageAnimation()
        {
            // The shoot button is switched on before the layers fade back in, so it appears along
            // with them.
            this.IngameShootButton.gameObject.SetActive(true);

            LeanTween.alphaCanvas(IngamePlayingLayer, 1, 0.3f);
            LeanTween.alphaCanvas(UnderLayer, 1, 0.3f);
        }

        public void PlayToShootAnimation()
        {
            // The shoot and reset buttons are switched off only after the 0.3s fade completes, so
            // they disappear while already invisible.
            LeanTween.alphaCanvas(IngamePlayingLayer, 0, 0.3f).setOnComplete(() =>
            {
                this.IngameShootButton.gameObject.SetActive(false);
                this.IngameResetButton.gameObject.SetActive(false);
            });
        }

        public void PlayToMoveBallAnimation()
        {
            // The give-up button is enabled at once while the layer is still faded out from the
            // shoot step; the layer then fades back in after 0.5s, taking 0.3s.
            this.IngameGiveUpButton.gameObject.SetActive(true);

            LeanTween.delayedCall(0.5f, () =>
            {
                LeanTween.alphaCanvas(IngamePlayingLayer, 1, 0.3f);
            });
        }

        public void PlayToEndStageAnimation()
        {
            // Fade only; the buttons and the under layer are left as they are.
            LeanTween.alphaCanvas(IngamePlayingLayer, 0, 0.3f);
        }

        public void PlayToRewindAnimation()
        {
            // Counts the score text down, then puts back score and high score in place of the gold
            // text shown by PlayToTakeGoldAnimaton.
            scoreToZero();
            UnderGoldText.gameObject.SetActive(false);
            UnderHighScoreText.gameObject.SetActive(true);
            UnderScoreText.gameObject.SetActive(true);
        }

        private void scoreToZero()
        {
            // Tweens a float from the current stage number to 0 over ConfigManager's RewindTime
            // and writes its truncated value on each update. Starting at 5, the text reads 5 only
            // at the first step, then 4 once the value drops below 5, and so on down to 0. The
            // start value is read from GameService.CurrentStageNo when this call is made.
            LeanTween.value(
                this.gameObject,
                (float _value) =>
                {
                    this.UnderScoreText.text = ((int)_value).ToString();
                },
                GameService.CurrentStageNo.AsInt,
                0,
                ConfigManager.Instance.RewindTime);
        }

        public void PlayToTakeGoldAnimaton()
        {
            // Swaps the under line to the gold text; the score texts stay hidden until a rewind,
            // game start or stage start shows them again.
            UnderGoldText.gameObject.SetActive(true);
            UnderHighScoreText.gameObject.SetActive(false);
            UnderScoreText.gameObject.SetActive(false);
        }

        public void PlayToStartEndingAnimation()
        {
            // Hides the in-game layer and shows the ending layer. The buttons are then placed off
            // screen: retry below at y -600, and home, ranking and skins above at y 600.
            IngamePlayingLayer.gameObject.SetActive(false);
            EndingFinishLayer.gameObject.SetActive(true);

            this.EndingRetryButton.transform.localPosition = getPositionByChangingYOnly(EndingRetryButton.transform, -600);
            this.EndingHomeButton.transform.localPosition = getPositionByChangingYOnly(EndingHomeButton.transform, 600);
            this.EndingRankingButton.transform.localPosition = getPositionByChangingYOnly(EndingRankingButton.transform, 600);
            this.EndingSkinsButton.transform.localPosition = getPositionByChangingYOnly(EndingSkinsButton.transform, 600);

            // Slide-in order: home at 0.1s, ranking at 0.2s, then retry and skins both at 0.3s.
            // Each move takes 0.3s, to y -260 or 280, so every button is in place by 0.6s.
            LeanTween.delayedCall(0.3f, () =>
               {
                   LeanTween.moveLocalY(this.EndingRetryButton.gameObject, -260, 0.3f).setEaseOutQuart();
               }
            );

            LeanTween.delayedCall(0.1f, () =>
               {
                   LeanTween.moveLocalY(this.EndingHomeButton.gameObject, 280, 0.3f).setEaseOutQuart();
               }
            );

            LeanTween.delayedCall(0.2f, () =>
               {
                   LeanTween.moveLocalY(this.EndingRankingButton.gameObject, 280, 0.3f).setEaseOutQuart();
               }
            );
            LeanTween.delayedCall(0.3f, () =>
            {
                LeanTween.moveLocalY(this.EndingSkinsButton.gameObject, 280, 0.3f).setEaseOutQuart();
            }
            );

        }

        public void PlayToEndEndingAnimation(System.Action _finishedCallback)
        {
            // Snaps the buttons to their resting y first, so the exit starts from a known place
            // even if the entrance tweens had not finished.
            this.EndingRetryButton.transform.localPosition = getPositionByChangingYOnly(EndingRetryButton.transform, -260);
            this.EndingHomeButton.transform.localPosition = getPositionByChangingYOnly(EndingHomeButton.transform, 280);
            this.EndingRankingButton.transform.localPosition = getPositionByChangingYOnly(EndingRankingButton.transform, 280);
            this.EndingSkinsButton.transform.localPosition = getPositionByChangingYOnly(EndingSkinsButton.transform, 280);

            // Leaves with the same stagger as the entrance: retry goes down to -600 and the others
            // go up to 600.
            LeanTween.delayedCall(0.3f, () =>
               {
                   LeanTween.moveLocalY(this.EndingRetryButton.gameObject, -600, 0.3f).setEaseOutQuart();
               }
            );

            LeanTween.delayedCall(0.1f, () =>
               {
                   LeanTween.moveLocalY(this.EndingHomeButton.gameObject, 600, 0.3f).setEaseOutQuart();
               }
            );

            LeanTween.delayedCall(0.2f, () =>
               {
                   LeanTween.moveLocalY(this.EndingRankingButton.gameObject, 600, 0.3f).setEaseOutQuart();
               }
            );
            LeanTween.delayedCall(0.3f, () =>
               {
                   LeanTween.moveLocalY(this.EndingSkinsButton.gameObject, 600, 0.3f).setEaseOutQuart();
               }
            );

            // Fixed timer: the latest start is 0.3s plus a 0.3s move, so the callback fires as the
            // last button arrives, independent of the tweens themselves.
            LeanTween.delayedCall(0.6f, _finishedCallback);
        }



        public void PlayWallInAnimation(System.Action _callback = null)
        {
            // Each wall in WallService.CoverTable returns from wherever it is to its
            // InitialPosition after its own AnimationDelayTime, over 0.5s.
            foreach (var _wall in WallService.CoverTable) 
            {
                LeanTween.delayedCall(_wall.AnimationDelayTime.AsFloat, () => {
                    LeanTween.moveLocal(_wall.Binder.Controller.gameObject, _wall.InitialPosition.AsVector, 0.5f).setEaseOutQuart();
                });
            }

            // The corner covers move back toward the middle by subtracting the offsets that
            // ReadyWallInAnimation added; the left bottom cover, for example, moves by (+100,
            // +100). The current position is read when the delayed call fires at 0.5s, not when
            // this method runs.
            LeanTween.delayedCall(0.5f, () => {
                LeanTween.moveLocal(this.WallCoverLeftBottom.gameObject, this.WallCoverLeftBottom.transform.localPosition - new Vector3(-100,-100), 0.5f).setEaseOutQuart();
            });
            LeanTween.delayedCall(0.5f, () => {
                LeanTween.moveLocal(this.WallCoverRightBottom.gameObject, this.WallCoverRightBottom.transform.localPosition - new Vector3(100,-100), 0.5f).setEaseOutQuart();
            });
            LeanTween.delayedCall(0.5f, () => {
                LeanTween.moveLocal(this.WallCoverLeftTop.gameObject, this.WallCoverLeftTop.transform.localPosition - new Vector3(-100,100), 0.5f).setEaseOutQuart();
            });
            LeanTween.delayedCall(0.5f, () => {
                LeanTween.moveLocal(this.WallCoverRightTop.gameObject, this.WallCoverRightTop.transform.localPosition - new Vector3(100,100), 0.5f).setEaseOutQuart();
            });

            // 최대 0.5 딜레이 후 발생 / 0.5동안 이동 + 끝난후 0.1 이후 콜백

            if( _callback != null )
            {
                // Unlike in PlayWallOutAnimation, this delay is fixed and not derived from the
                // walls' AnimationDelayTime values.
                LeanTween.delayedCall( 1.1f, _callback );
            }
        }


        public void PlayWallOutAnimation(System.Action _callback = null)
        {
            // Tracks the latest finishing time of any tween started here, so the callback can wait
            // for all of them.
            var _maxTime = 0f;

            foreach (var _wall in WallService.CoverTable) 
            {
                LeanTween.delayedCall(_wall.AnimationDelayTime.AsFloat, () => {
                    LeanTween.moveLocal(_wall.Binder.Controller.gameObject, _wall.BumpedPosition.AsVector, 0.5f).setEaseInQuart();
                });

                // Each wall finishes at its delay plus the 0.5s move.
                _maxTime = Mathf.Max( _maxTime, _wall.AnimationDelayTime.AsFloat + 0.5f );
            }

            // Covers start at 1s and push outward by adding the offsets, the reverse of the
            // wall-in move.
            LeanTween.delayedCall(1f, () => {
                LeanTween.moveLocal(this.WallCoverLeftBottom.gameObject, this.WallCoverLeftBottom.transform.localPosition + new Vector3(-100,-100), 0.5f).setEaseOutQuart();
            });
            LeanTween.delayedCall(1f, () => {
                LeanTween.moveLocal(this.WallCoverRightBottom.gameObject, this.WallCoverRightBottom.transform.localPosition + new Vector3(100,-100), 0.5f).setEaseOutQuart();
            });
            LeanTween.delayedCall(1f, () => {
                LeanTween.moveLocal(this.WallCoverLeftTop.gameObject, this.WallCoverLeftTop.transform.localPosition + new Vector3(-100,100), 0.5f).setEaseOutQuart();
            });
            LeanTween.delayedCall(1f, () => {
                LeanTween.moveLocal(this.WallCoverRightTop.gameObject, this.WallCoverRightTop.transform.localPosition + new Vector3(100,100), 0.5f).setEaseOutQuart();
            });

            // The covers end at 1s + 0.5s. Wall delays of 0.2 and 0.9 give 1.4, so 1.5 wins and
            // the callback fires at 1.6s. A delay of 1.3 gives 1.8 and a callback at 1.9s. An
            // empty table leaves 1.5, so the callback fires at 1.6s.
            _maxTime = Mathf.Max( _maxTime, 1.5f );

            if( _callback != null )
            {
                LeanTween.delayedCall( _maxTime + 0.1f, _callback );
            }
        }


        public void ReadyWallInAnimation()
        {
            // Offsets are relative, so each push here or in PlayWallOutAnimation must be matched
            // by one PlayWallInAnimation; an unmatched call leaves the covers 100 units further
            // out on each axis.
            this.WallCoverLeftBottom.transform.localPosition += new Vector3(-100, -100);
            this.WallCoverRightBottom.transform.localPosition += new Vector3(100, -100);
            this.WallCoverLeftTop.transform.localPosition += new Vector3(-100, 100);
            this.WallCoverRightTop.transform.localPosition += new Vector3(100, 100);

            // Walls are set to BumpedPosition through their Position value rather than by moving a
            // transform.
            foreach (var _wall in WallService.CoverTable) 
            {
                _wall.Position.AsObject = _wall.BumpedPosition.AsVector;
            }
        }

        public void FadeOutTableBottom( System.Action _callback = null )
        {
            // Tints the sprite to black over 0.3s; the callback, if given, runs when the tint
            // tween completes.
            var _loft = LeanTween.color( TableBottomSprite.gameObject, Color.black, 0.3f );

            if( _callback != null )
            {
                _loft.setOnComplete( _callback );
            }
        }


        public void FadeInTableBottom( System.Action _callback = null )
        {
            // Tints back to white, which shows the sprite in its own colors, over 0.3s.
            var _loft = LeanTween.color( TableBottomSprite.gameObject, Color.white, 0.3f );

            if( _callback != null )
            {
                _loft.setOnComplete( _callback );
            }
        }

        //--------------------------------------------------------------------------------
        // Util
        // ---------------------------------------------------------------------------
        private Vector2 getPositionByChangingXOnly(Transform _object, float _x)
        {
            // Keeps the current local y and takes the given x; the result is a Vector2, so z is
            // dropped.
            return new Vector2(_x, _object.localPosition.y);
        }
        /// <summary>
        /// Keeps the current local x and takes the given y; once this is assigned to a
        /// localPosition, z becomes 0.
        /// </summary>
        private Vector2 getPositionByChangingYOnly(Transform _object, float _y)
        {
            return new Vector2(_object.localPosition.x, _y);
        }
    }
}
