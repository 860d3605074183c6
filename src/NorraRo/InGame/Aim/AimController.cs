/*
 * Drives the aiming cue around the ball through a state cycle held in GameService.AimState: Show,
 * Wait, Aming, ShootAnimation, Shoot and Hide. Each setState handler, registered in init, uses
 * WaitAndLoad to pair a string key with the next state, and the matching Finish calls come from
 * touch callbacks, the public animation methods and tween completions. While aiming, touch moves
 * set Model.ShootAngle from the ball toward the touch, and the model bindings rotate the
 * controller and reposition the hand or bridge. A capsule cast draws the guide line and ghost
 * ball, and getTablePoint places the cue at the table edge behind the ball.
 */
using UnityEngine;
using NorraRo.InGame.Ball;
using NorraRo.Data;
using BicDB.Variable;
using BicUtil.MVCSystem;
using BicUtil.TouchNotifier;
using System.Collections;
using System;

namespace NorraRo.InGame.Aim
{
    /// <summary>
    /// 조준 컨트롤러 입니다.
    /// </summary>
    public class AimController: MonoBehaviour, IControllerObject<AimModel>
    {
        [SerializeField] private SpriteRenderer Hand;
        [SerializeField] private SpriteRenderer Cue;
        [SerializeField] private SpriteRenderer CueShadow;
        [SerializeField] private SpriteRenderer CueBridge;
        [SerializeField] private SpriteRenderer CueBridgeShadow;
        [SerializeField] private RectTransform TargetArea;
        [SerializeField] private TouchNotifier touchNotifier;
        [SerializeField] private LineRenderer touchGuide;
        [SerializeField] private SpriteRenderer ballGuide;
        /// <summary>
        /// The cue's resting local position, captured in init; the wait bob and the shoot tweens
        /// are offsets from it.
        /// </summary>
        private Vector2 cuePositionBackup;
        /// <summary>
        /// Wait bob state: waitIndex moves by 1.1 per frame between about 0 and 35, and
        /// waitDirection flips sign at each end.
        /// </summary>
        private int waitDirection = 1;
        private float waitIndex = 0;

        /// <summary>
        /// Table corners, computed once in init, that getTablePoint uses to decide which edge a ray
        /// from the ball reaches.
        /// </summary>
        private Vector2 rightTopPosition;
        private Vector2 leftTopPosition;
        private Vector2 rightBottomPosition;
        private Vector2 leftBottomPosition;

        #region API
        private void Awake()
        {
            init();
        }

        /// <summary>
        /// In Show, finishing "PlayShowAnimation" (done when the slide-in tween completes) moves to
        /// Wait.
        /// </summary>
        private void setStateShow()
        {
            GameService.AimState.WaitAndLoad(
                "PlayShowAnimation", AimState.Wait);
        }

        /// <summary>
        /// In Aming, lifting the finger finishes "OnTouchUp" through aimToWaitState and returns to
        /// Wait.
        /// </summary>
        private void setStateAming()
        {
            GameService.AimState.WaitAndLoad(
                "OnTouchUp", AimState.Wait);
        }

        /// <summary>
        /// Wait has three exits: touch down goes to Aming, a shot goes to ShootAnimation and
        /// "giveUp" goes to Hide. The bob coroutine is stopped and restarted by name so only one
        /// copy runs, and it ends by itself once the state leaves Wait.
        /// </summary>
        private void setStateWait()
        {
            GameService.AimState.WaitAndLoad(
                "OnTouchDown", AimState.Aming);
            GameService.AimState.WaitAndLoad(
                "PlayShootAnimation", AimState.ShootAnimation);
            GameService.AimState.WaitAndLoad(
                "giveUp", AimState.Hide);
            StopCoroutine("waitAnimation");
            StartCoroutine("waitAnimation");
            enableGuide();
        }

        /// <summary>
        /// The guides are hidden during the shot; the shoot tween's completion finishes the key and
        /// moves to Shoot.
        /// </summary>
        private void setStateShootAnimation()
        {
            GameService.AimState.WaitAndLoad(
                "FinishedShootAnimation", AimState.Shoot);

            ballGuide.gameObject.SetActive(false);
            touchGuide.gameObject.SetActive(false);
        }

        private void setStateShoot()
        {
            // Shoot passes straight on to Hide without waiting for a key.
            GameService.AimState.Load(AimState.Hide);
        }

        private void setStateHide()
        {
            GameService.AimState.WaitAndLoad(
                "hideAnimation", AimState.Show);
            ballGuide.gameObject.SetActive(false);
            touchGuide.gameObject.SetActive(false);
            // After a 0.5 s pause the controller slides for 0.3 s to 200 units past the table edge
            // behind its current position, and only then is "hideAnimation" finished, which
            // returns to Show.
            LeanTween.delayedCall(0.5f, () =>
            {
                var goingPoint = getTablePoint(Model.ShootAngle.AsFloat, transform.localPosition, 200);
                LeanTween.moveLocal(gameObject, goingPoint, 0.3f).setOnComplete(() =>
                {
                    GameService.AimState.Finish("hideAnimation");
                });
            });
        }
        #endregion
        #region MVC
        public AimModel Model { get; private set; }
        /// <summary>
        /// Clears the previous model's bindings, then binds ShootAngle twice: once to rotate the
        /// controller and once to move the hand or bridge.
        /// </summary>
        public void BindModel(AimModel _model)
        {
            if (Model != null)
            {
                Model.Binder.ClearBinding();
            }
            Model = _model;

            Model.Binder.BindModelToController(Model.ShootAngle, (_variable, _msg) =>
            {
                // Subtracting 90 makes local +Y point along the shot angle, so an angle of 90°
                // leaves the controller unrotated.
                transform.rotation = Quaternion.Euler(
                    0, 0, _variable.AsFloat - 90);
            });
            Model.Binder.BindModelToController(Model.ShootAngle, moveHand);
        }

        private void moveHand(IVariable _angle, string _msg = "")
        {
            changeCueBridge(_angle.AsFloat, transform.localPosition);
        }
        #endregion
        #region inner
        private void init()
        {
            touchNotifier.OnTouchUp.AddListener(aimToWaitState);
            touchNotifier.OnTouchDown.AddListener(aimToAmingState);
            touchNotifier.OnTouchMove.AddListener(controlAim);

            // Corners come from the centre and half the size; for example, size (800, 1200) at (0,
            // 0) gives rightTop (400, 600) and leftBottom (-400, -600).
            Vector2 tableSize = TargetArea.sizeDelta;
            Vector2 tablePosition = TargetArea.localPosition;
            rightTopPosition = tablePosition + tableSize / 2;
            leftTopPosition = tablePosition +
                new Vector2((tableSize.x / 2) * -1, (tableSize.y / 2) * 1);
            rightBottomPosition = tablePosition +
                new Vector2((tableSize.x / 2) * 1, (tableSize.y / 2) * -1);
            leftBottomPosition = tablePosition - tableSize / 2;

            // Every handler is registered before the first Load, so entering Show already runs
            // setStateShow.
            GameService.AimState.SetOnChangedStateTo(AimState.Show,
                setStateShow, 0);
            GameService.AimState.SetOnChangedStateTo(AimState.Aming,
                setStateAming);
            GameService.AimState.SetOnChangedStateTo(AimState.Wait,
                setStateWait);
            GameService.AimState.SetOnChangedStateTo(AimState.ShootAnimation,
                setStateShootAnimation);
            GameService.AimState.SetOnChangedStateTo(AimState.Shoot,
                setStateShoot);
            GameService.AimState.SetOnChangedStateTo(AimState.Hide,
                setStateHide);

            GameService.AimState.Load(AimState.Show);

            cuePositionBackup = Cue.transform.localPosition;
            touchGuide.sortingLayerName = "Default";
            touchGuide.sortingOrder = 10;
            // The guide line has two points: index 0 sits at the ball (set in PlayShowAnimation)
            // and index 1 at the cast result.
            touchGuide.positionCount = 2;
        }

        private void enableGuide()
        {
            // The guide is recomputed only when Wait is entered directly from Show, casting from a
            // point 10 units from the ball along the shot angle; otherwise it keeps its last
            // positions from aiming.
            if (GameService.AimState.Last == AimState.Show)
            {
                BallModel purpleBall = GameService.GetCurrentStage().Ball;
                Vector2 startTouch = new Vector2(
                  10 * Mathf.Cos(Model.ShootAngle.AsFloat * Mathf.Deg2Rad) + purpleBall.Position.AsObject.x,
                  10 * Mathf.Sin(Model.ShootAngle.AsFloat * Mathf.Deg2Rad) + purpleBall.Position.AsObject.y);
                guideTouch(startTouch);
            }

            touchGuide.gameObject.SetActive(true);
            ballGuide.gameObject.SetActive(true);
        }

        /// <summary>
        /// Returns the direction from _point1 to _point2 in degrees within [0, 360); for example,
        /// straight down gives Atan2 = -90, and (-90 + 360) % 360 = 270.
        /// </summary>
        private float getAngleBetweenPoints(Vector2 _point1, Vector2 _point2)
        {
            var dir = _point2 - _point1;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            return (angle + 360) % 360;
        }

        private void guideTouch(Vector2 _position)
        {
            Vector2 normalizedForceVector = Model.ForceVector.AsObject.normalized;
            float ballRedius = GameService.GetCurrentStage().Ball.Redius.AsFloat;

            // Sweeps a capsule as wide as the ball along the normalized ForceVector for up to 3000
            // units, against layer mask 1, the Default layer.
            var hitInfo = Physics2D.CapsuleCast(_position,
                new Vector2(ballRedius * 2, ballRedius * 2),
                CapsuleDirection2D.Horizontal, 0, normalizedForceVector, 3000, 1);

            if (hitInfo.collider != null)
            {
                // The ball's centre at contact is the hit point pushed out one radius along the
                // normal; the line runs from point 0 toward it and is shortened by one radius so
                // it ends at the ghost ball's edge.
                Vector2 redirectionPosition = hitInfo.point + ballRedius * hitInfo.normal;
                Vector3 startPos = touchGuide.GetPosition(0);
                Vector2 redirectionVec = (redirectionPosition - (Vector2)startPos);
                float redirectionAngle = Mathf.Atan2(redirectionVec.y, redirectionVec.x);
                float distance = redirectionVec.magnitude - ballRedius;
                touchGuide.SetPosition(1, new Vector2(
                    distance * Mathf.Cos(redirectionAngle) + startPos.x,
                    distance * Mathf.Sin(redirectionAngle) + startPos.y));
                ballGuide.transform.localPosition = redirectionPosition;
            }
            else
            {
                // With no hit, the line runs 1000 units from the controller along the direction,
                // and the ghost ball is moved out to (1000, 1000).
                Vector2 temporaryOut = normalizedForceVector * 1000;
                touchGuide.SetPosition(1, temporaryOut + (Vector2)transform.localPosition);
                ballGuide.transform.localPosition = new Vector2(1000, 1000);
            }

        }

        private void controlAim(Vector2 _position)
        {
            // Acts only while the stage is ready and aiming; the touch is shifted up by
            // ControlYOffset before the angle from the ball to it becomes ShootAngle, and the
            // guide is then recast from the ball.
            if (GameService.State.Current == GameState.ReadyStage &&
                GameService.AimState.Current == AimState.Aming)
            {
                BallModel purpleBall = GameService.GetCurrentStage().Ball;
                Vector2 controlTouch = _position + new Vector2(0, ConfigManager.Instance.ControlYOffset);
                Model.ShootAngle.AsFloat = getAngleBetweenPoints(
                    purpleBall.Position.AsObject, controlTouch);
                guideTouch(purpleBall.Position.AsObject);
            }
        }

        private void aimToAmingState(Vector2 _position)
        {
            if (GameService.State.Current == GameState.ReadyStage &&
                GameService.AimState.Current == AimState.Wait)
            {
                // This is the key setStateWait paired with Aming.
                GameService.AimState.Finish("OnTouchDown");
            }
        }

        private void aimToWaitState(Vector2 _position)
        {
            if (GameService.State.Current == GameState.ReadyStage &&
                GameService.AimState.Current == AimState.Aming)
            {
                // This is the key setStateAming paired with Wait.
                GameService.AimState.Finish("OnTouchUp");
            }
        }

        private IEnumerator waitAnimation()
        {
            while (GameService.AimState.Current == AimState.Wait)
            {
                // The cue moves along local Y by waitIndex; rising at 1.1 per frame, it passes 35
                // after 32 steps (35.2) and then falls back below 0.
                Cue.transform.localPosition = cuePositionBackup + new Vector2(0, waitIndex);
                if (waitDirection > 0)
                {
                    waitIndex += 1.1f;
                    if (waitIndex > 35)
                    {
                        waitDirection *= -1;
                    }
                }
                else
                {
                    waitIndex -= 1.1f;
                    if (waitIndex < 0)
                    {
                        waitDirection *= -1;
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }

        public void PlayShootAnimation(Action _callback)
        {
            // Finishing this key first moves the state on to ShootAnimation, which hides the
            // guides; the bob counters are then reset so the next Wait starts at rest.
            GameService.AimState.Finish("PlayShootAnimation");
            waitDirection = 1;
            waitIndex = 0;
            // The cue pulls back 50 units over 0.5 s, then thrusts to 40 past rest in 0.1 s; only
            // after that is "FinishedShootAnimation" finished and then _callback run, which is
            // invoked without a null check.
            LeanTween.moveLocal(Cue.gameObject,
                cuePositionBackup + new Vector2(0, -50), 0.5f).setOnComplete(() =>
                {
                    LeanTween.moveLocal(Cue.gameObject,
                    cuePositionBackup + new Vector2(0, 40), 0.1f).setOnComplete(() =>
                    {
                        GameService.AimState.Finish("FinishedShootAnimation");
                        _callback();
                    });
                });
        }

        public void PlayShowAnimation(bool _isAutoSetRotate)
        {
            // The request is ignored while in Wait, so an aim in progress is not reset.
            if (GameService.AimState.Current == AimState.Wait)
            {
                return;
            }

            BallModel purpleBall = GameService.GetCurrentStage().Ball;
            Vector2 ballPosition = purpleBall.Position.AsObject;

            Cue.transform.localPosition = cuePositionBackup;
            if (_isAutoSetRotate == true)
            {
                // Auto aim points back toward the origin: for a ball at (120, -80), direction (1,
                // -1) gives 315°, and adding 180 gives 135°, up and to the left. A zero coordinate
                // counts as negative.
                Vector2 direction = Vector2.zero;
                if (0 < ballPosition.x)
                {
                    direction.x = 1;
                }
                else
                {
                    direction.x = -1;
                }

                if (0 < ballPosition.y)
                {
                    direction.y = 1;
                }
                else
                {
                    direction.y = -1;
                }

                Model.ShootAngle.AsFloat = (getAngleBetweenPoints(Vector2.zero, direction) + 180) % 360;
            }

            touchGuide.SetPosition(0, ballPosition);

            // The controller starts 300 units past the table edge behind the ball, then slides
            // onto the ball in 0.5 s while the hand shrinks from scale 200 to 140.
            transform.localPosition = getTablePoint(Model.ShootAngle.AsFloat, ballPosition, 300);

            changeCueBridge(Model.ShootAngle.AsFloat, ballPosition);
            Hand.transform.localScale = new Vector2(200, 200);
            LeanTween.scale(Hand.gameObject, new Vector2(140, 140), 0.5f);
            LeanTween.moveLocal(gameObject, ballPosition, 0.5f).setOnComplete(() =>
            {
                GameService.AimState.Finish("PlayShowAnimation");
            });
        }

        private void changeCueBridge(float _aimAngle, Vector2 _position)
        {
            // Measures from the ball to the table edge 10° off the aim angle, with no offset, and
            // turns that distance into a Y position capped at -50; for example, distance 300 gives
            // -200 and distance 40 gives -50.
            Vector2 forwardCue = getTablePoint(_aimAngle - 10, _position);
            float handPositionY = Vector2.Distance(forwardCue, _position);
            float resultHandPositionY = Mathf.Min(-handPositionY + 100, -50);
            // Above -400 (distances under 500) the hand is shown. Farther out the bridge is shown
            // instead, 50 units higher, so distance 600 puts it at y = -450.
            if (resultHandPositionY > -400)
            {
                Hand.gameObject.SetActive(true);
                CueBridge.gameObject.SetActive(false);
                Hand.transform.localPosition = new Vector2(-157, resultHandPositionY);
            }
            else
            {
                Hand.gameObject.SetActive(false);
                CueBridge.gameObject.SetActive(true);
                CueBridge.transform.localPosition = new Vector2(0, resultHandPositionY + 50);
            }
        }

        /// <summary>
        /// Finds where a ray from the ball meets the table rectangle, with the edge moved outward
        /// by _distanceOffset; the ray points opposite _angle, behind the ball.
        /// </summary>
        private Vector2 getTablePoint(float _angle, Vector2 _ballPosition, float _distanceOffset = 0)
        {
            var angleRT = getAngleBetweenPoints(_ballPosition, rightTopPosition);
            var angleLT = getAngleBetweenPoints(_ballPosition, leftTopPosition);
            var angleRB = getAngleBetweenPoints(_ballPosition, rightBottomPosition);
            var angleLB = getAngleBetweenPoints(_ballPosition, leftBottomPosition);

            // tx is compared with the corner angles to choose the edge: between RT and LT is top,
            // LT to LB is left, LB to RB is bottom, and everything else, including the wrap
            // through 0°, is right.
            float tx = (_angle + 180) % 360;

            Vector2 result;
            if (tx < angleLT && tx > angleRT)
            {
                // For example, with corners at ±400, ±600, the ball at the origin and _angle 270,
                // tx = 90 lies between 56.3 and 123.7, so the top edge is used; tan 90° is huge,
                // so x ≈ 0, and an offset of 300 gives (≈0, 900).
                float tanThetaTop = Mathf.Tan(tx * Mathf.Deg2Rad);
                float CombinationTop = (leftTopPosition.y + _distanceOffset - _ballPosition.y) / tanThetaTop + _ballPosition.x;
                result = new Vector2(CombinationTop,
                    leftTopPosition.y + _distanceOffset);
            }
            else if (tx < angleLB && tx > angleLT)
            {
                float tanThetaLeft = Mathf.Tan(tx * Mathf.Deg2Rad);
                // The side edges fix x and solve y = tan(tx)·Δx; the top and bottom edges fix y
                // and solve x = Δy / tan(tx).
                float CombinationLeft = tanThetaLeft * (leftTopPosition.x - _distanceOffset - _ballPosition.x) + _ballPosition.y;
                result = new Vector2(
                    leftTopPosition.x - _distanceOffset, CombinationLeft);
            }
            else if (tx < angleRB && tx > angleLB)
            {
                float tanThetaBottom = Mathf.Tan(tx * Mathf.Deg2Rad);
                float CombinationBottom = (leftBottomPosition.y - _distanceOffset - _ballPosition.y) / tanThetaBottom + _ballPosition.x;
                result = new Vector2(CombinationBottom,
                    leftBottomPosition.y - _distanceOffset);
            }
            else
            {
                float tanThetaRight = Mathf.Tan(tx * Mathf.Deg2Rad);
                float CombinationRight = tanThetaRight * (rightTopPosition.x + _distanceOffset - _ballPosition.x) + _ballPosition.y;
                result = new Vector2(
                    rightTopPosition.x + _distanceOffset, CombinationRight);
            }
            return result;
        }

        #endregion
    }
}
