/*
 * Shows one-time tutorial overlays through a spotlight view that dims the screen and highlights
 * spots with masks and localized text. Initialize registers a handler only for each tutorial not
 * yet marked shown, on aim-state, game-state or wall-split events. Each handler checks its own
 * conditions, then marks its entry shown, saves the tutorial table and unregisters before opening
 * the overlay. The control tutorial chains three steps (targets, simulated drag, shot button)
 * through the overlay's button callback. The wall and gold tutorials freeze Time.timeScale until
 * the player dismisses them.
 */
using System.Collections.Generic;
using BicUtil.ClassInitializer;
using BicUtil.TouchNotifier;
using NorraRo.Data;
using NorraRo.InGame;
using NorraRo.InGame.Aim;
using NorraRo.InGame.Wall;
using UnityEngine;
using UnityEngine.UI;

namespace NorraRo.Tutorial
{
    public class TutorialManager : ClassInitializerObject
    {
        [SerializeField] BicUtil.SpotlightView spolightView;
        [SerializeField] Button ShotButton;
        [SerializeField] GameObject controlHand;
        [SerializeField] TouchNotifier touchNotifier;
        [SerializeField] private WallManager wallManager;
        [SerializeField] private Text discriptionText;
        [SerializeField] private GameObject missionLayer, tutorialLayer, discriptionLayer;

        public override void Initialize()
        {
            TutorialService.Init();
            // The manager object starts hidden, and the demo hand is shown only during
            // dragTutorial.
            gameObject.SetActive(false);
            controlHand.SetActive(false);

            // A tutorial already marked shown gets no handler, so it never appears again once its
            // flag has been saved.
            if (!TutorialService.GetTutorialInfo("rotateBall").IsShowed.AsBool)
            {
                GameService.AimState.SetOnChangedStateTo(AimState.Wait, rotateBallTutorial);
            }
            if (!TutorialService.GetTutorialInfo("control").IsShowed.AsBool)
            {
                GameService.AimState.SetOnChangedStateTo(AimState.Wait, controlTutorial);
                // Also pins the first two target positions on the next ReadyGame, and
                // controlTutorial places its masks on them.
                GameService.State.SetOnChangedStateTo(GameState.ReadyGame, setTargetsForTutorial);
            }
            if (!TutorialService.GetTutorialInfo("takeGold").IsShowed.AsBool)
            {
                // takeGold is tied to FailStage and goldWall to ClearStage; takeGoldTutorial also
                // waits until goldWall has been shown.
                GameService.State.SetOnChangedStateTo(GameState.FailStage, takeGoldTutorial);
            }
            if (!TutorialService.GetTutorialInfo("goldWall").IsShowed.AsBool)
            {
                GameService.State.SetOnChangedStateTo(GameState.ClearStage, goldWallTutorial);
            }
            if (!TutorialService.GetTutorialInfo("gameOver").IsShowed.AsBool)
            {
                wallManager.OnSplitWall += gameOverTutorial;
            }
        }

        private bool isWallLevelup()
        {
            // Returns true as soon as any cover wall is flagged as bumped; an empty table gives
            // false.
            foreach (var wall in Models.WallService.CoverTable) {
                if (wall.IsBumped.AsBool)
                {
                    return true;
                }
            }
            return false;
        }

        private WallPositionType checkLastGoldWall()
        {
            Dictionary<WallPositionType, int> countWall = new Dictionary<WallPositionType, int>();
            Dictionary<WallPositionType, int> countAchivedWall = new Dictionary<WallPositionType, int>();
            foreach (var wall in Models.WallService.CoverTable)
            {

                if (!countWall.ContainsKey(wall.PositionType.AsEnum))
                {
                    countWall[wall.PositionType.AsEnum] = 0;
                }
                if (!countAchivedWall.ContainsKey(wall.PositionType.AsEnum))
                {
                    countAchivedWall[wall.PositionType.AsEnum] = 0;
                }

                countWall[wall.PositionType.AsEnum]++;

                if(wall.Level.AsInt > 1)
                {
                    countAchivedWall[wall.PositionType.AsEnum]++;
                }
                }

            foreach (var keyValue in countWall)
            {
                if ((countWall[keyValue.Key] - 1) == countAchivedWall[keyValue.Key])
                {
                    return keyValue.Key;
                }

            }
            return WallPositionType.None;
        }
        private void setTargetsForTutorial()
        {
            // Unregisters first so only the first ReadyGame is affected; the stage must hold at
            // least two targets.
            GameService.State.RemoveOnChangedStateTo(GameState.ReadyGame, setTargetsForTutorial);
            GameService.GetCurrentStage().TargetList[0].Position.AsVector = new Vector2(0, 300);
            GameService.GetCurrentStage().TargetList[1].Position.AsVector = new Vector2(150, 150);
        }
        private void controlTutorial()
        {
            // Skips the nextStage flow without unregistering, so the handler stays armed for a
            // later Wait state in another flow.
            if (GameService.State.FlowName == "nextStage")
            {
                return;
            }
            enableTutorialLayerOnly();
            // The flag is set and saved before the overlay opens, so an interrupted tutorial is
            // not offered again.
            TutorialService.GetTutorialInfo("control").IsShowed.AsBool = true;
            TutorialService.TutorialTable.Save();
            GameService.AimState.RemoveOnChangedStateTo(AimState.Wait, controlTutorial);
            discriptionText.gameObject.SetActive(false);
            spolightView.Open(() =>
            {
                discriptionText.text = I2.Loc.ScriptLocalization.Tutorial_control1;

                // Masks 0 and 1 mark the two targets placed by setTargetsForTutorial, at scale 2.
                spolightView.SetMask(0, GameService.GetCurrentStage().TargetList[0].Position.AsVector, new Vector2(2, 2));
                spolightView.SetMask(1, GameService.GetCurrentStage().TargetList[1].Position.AsVector, new Vector2(2, 2));
                spolightView.SetButtonEnabled(false);
                spolightView.ShowSpotAnimation();
                discriptionText.gameObject.SetActive(true);
                // Assigning the click handler replaces the previous one, and this is how the steps
                // chain: a click here hides the spot and moves on to dragTutorial.
                spolightView.OnClickedButtonActions = () =>
                {

                    spolightView.HideSpotAnimation(() =>
                    {
                        dragTutorial();
                    });
                };
                // The button is enabled half a second later, so the step cannot be dismissed right
                // away.
                LeanTween.delayedCall(0.5f, () => {
                    spolightView.SetButtonEnabled(true);
                    });
            }, alpha: 0.7f, time: 0.5f);
        }

        private void dragTutorial()
        {
            // Clears the two target masks before the spotlight moves to the ball.
            spolightView.DisableAllMask();
            controlHand.SetActive(true);
            discriptionText.text = I2.Loc.ScriptLocalization.Tutorial_control2;
            spolightView.SetMask(0, GameService.GetCurrentStage().Ball.Position.AsObject, new Vector2(1.5f, 1.5f));
            spolightView.SetButtonEnabled(false);

            spolightView.ShowSpotAnimation();

            spolightView.OnClickedButtonActions = () =>
            {
                spolightView.HideSpotAnimation(() =>
                {
                    shotTutorial();
                });
            };

            // Fakes a drag through the touch notifier: down at (100, 100), then moves to (−100,
            // 100) over 1 second and back to (100, 100) over 1 second, then up, with the hand
            // following each point.
            touchNotifier.OnTouchDown.Invoke(new Vector2(100, 100));
            LeanTween.value((Vector2 r) =>
            { controlHand.transform.position = r; touchNotifier.OnTouchMove.Invoke(r); }, new Vector2(100, 100), new Vector2(-100, 100), 1).setOnComplete(() =>
             {

                 LeanTween.value((Vector2 r) =>
                { controlHand.transform.position = r; touchNotifier.OnTouchMove.Invoke(r); }, new Vector2(-100, 100), new Vector2(100, 100), 1).setOnComplete(() =>
               {
                   touchNotifier.OnTouchUp.Invoke(new Vector2(100, 100));
                   // The button becomes clickable only after the whole 2-second demo has finished.
                   spolightView.SetButtonEnabled(true);
                   controlHand.SetActive(false);
               });
             });
        }
        private void shotTutorial()
        {
            spolightView.DisableAllMask();
            spolightView.SetButtonEnabled(false);
            spolightView.SetMask(0, ShotButton.transform.position, new Vector2(1.5f, 1.5f));
            discriptionText.text = I2.Loc.ScriptLocalization.Tutorial_control3;
            spolightView.ShowSpotAnimation();

            spolightView.OnClickedButtonActions = () =>
            {
                // Last control step: the overlay closes here and no further handler follows.
                spolightView.HideSpotAnimation(() =>
                {
                    discriptionText.gameObject.SetActive(false);
                    spolightView.Close(0.5f);
                });
            };
            LeanTween.delayedCall(0.5f, () => {
                spolightView.SetButtonEnabled(true);
            });
        }

        private void rotateBallTutorial()
        {

            // Runs only in the nextStage flow and only when the ball spins fast enough: an initial
            // angular velocity of −60 passes (|−60| ≥ 50), but 30 does not. Failing either check
            // leaves the handler registered.
            if (GameService.State.FlowName != "nextStage")
            {
                return;
            }
            if (Mathf.Abs(GameService.GetCurrentStage().Ball.InitialAngularVelocity.AsFloat) < 50) 
            {
                return;
            }
            enableTutorialLayerOnly();
            GameService.AimState.RemoveOnChangedStateTo(AimState.Wait, rotateBallTutorial);
            TutorialService.GetTutorialInfo("rotateBall").IsShowed.AsBool = true;
            TutorialService.TutorialTable.Save();
            discriptionText.gameObject.SetActive(false);
            spolightView.Open(() =>
            {
                discriptionText.text = I2.Loc.ScriptLocalization.Tutorial_rotateBall;
                spolightView.SetMask(0, GameService.GetCurrentStage().Ball.Position.AsObject, new Vector2(1.5f, 1.5f));
                spolightView.ShowSpotAnimation();
                spolightView.SetButtonEnabled(false);
                discriptionText.gameObject.SetActive(true);
                spolightView.OnClickedButtonActions = () =>
                {

                    spolightView.HideSpotAnimation(() =>
                    {
                        discriptionText.gameObject.SetActive(false);
                        spolightView.Close(0.5f);
                    });
                };
                LeanTween.delayedCall(0.5f, () => {
                    spolightView.SetButtonEnabled(true);
                });
            }, alpha: 0.7f, time: 0.5f);
        }

        private void gameOverTutorial(WallCoverModel _wall)
        {
            enableTutorialLayerOnly();
            discriptionText.gameObject.SetActive(false);
            // Unsubscribes at once so later wall splits do not replay the tutorial.
            wallManager.OnSplitWall -= gameOverTutorial;
            TutorialService.GetTutorialInfo("gameOver").IsShowed.AsBool = true;
            TutorialService.TutorialTable.Save();
            // After 0.1 s, game time is frozen with timeScale 0 while the overlay is open; the
            // click handler sets it back to 1.
            LeanTween.delayedCall(0.1f, () =>
            {
                Time.timeScale = 0;
                spolightView.Open(() =>
                {
                    discriptionText.text = I2.Loc.ScriptLocalization.Tutorial_bumpedWall;
                    // Spotlights the wall passed in by the split event, at its initial position.
                    spolightView.SetMask(0, _wall.InitialPosition.AsVector, new Vector2(1.5f, 1.5f));
                    spolightView.ShowSpotAnimation();
                    // Unlike the control steps, the button is enabled immediately here.
                    spolightView.SetButtonEnabled(true);
                    discriptionText.gameObject.SetActive(true);
                    spolightView.OnClickedButtonActions = () =>
                    {

                        spolightView.HideSpotAnimation(() =>
                        {
                            discriptionText.gameObject.SetActive(false);
                            spolightView.Close(0.5f);
                            Time.timeScale = 1;

                        });
                    };
                }, alpha: 0.7f, time: 0.5f);
            });
        }
        private void goldWallTutorial()
        {
            // Waits for a ClearStage in which some wall is bumped; until then the handler stays
            // registered.
            if (!isWallLevelup())
            {
                return;
            }
            enableTutorialLayerOnly();
            discriptionText.gameObject.SetActive(false);
            GameService.State.RemoveOnChangedStateTo(GameState.ClearStage, goldWallTutorial);
            TutorialService.GetTutorialInfo("goldWall").IsShowed.AsBool = true;
            TutorialService.TutorialTable.Save();
            // The delay covers the wall restore animation plus 0.1 s before time is frozen.
            LeanTween.delayedCall(ConfigManager.Instance.WallRestoreAnimationTime + 0.1f, () =>
            {
                Time.timeScale = 0;
                spolightView.Open(() =>
                {
                    // Masks are filled from index 0 in table order, one for each wall above level
                    // 1.
                    int index = 0;
                    foreach (var wall in Models.WallService.CoverTable)
                    {
                        if (wall.Level.AsInt > 1)
                        {
                            spolightView.SetMask(index, wall.InitialPosition.AsVector, new Vector2(1.5f, 1.5f));
                            index++;
                        }

                    }
                    spolightView.ShowSpotAnimation();
                    discriptionText.gameObject.SetActive(true);
                    discriptionText.text = I2.Loc.ScriptLocalization.Tutorial_restoreWall;
                    spolightView.SetButtonEnabled(true);
                    spolightView.OnClickedButtonActions = () =>
                    {

                        spolightView.HideSpotAnimation(() =>
                        {
                            spolightView.Close(0.5f);
                            Time.timeScale = 1;

                        });
                    };
                }, alpha: 0.7f, time: 0.5f);
            });
        }

        private void takeGoldTutorial()
        {
            // Needs a gold wall to exist and the goldWall tutorial to have been shown already; if
            // either check fails, the handler stays armed for a later FailStage.
            if (!Models.WallService.HasWallBeGold())
            {
                return;
            }
            if (!TutorialService.GetTutorialInfo("goldWall").IsShowed.AsBool)
            {
                return;
            }
            enableTutorialLayerOnly();
            discriptionText.gameObject.SetActive(false);
            GameService.State.RemoveOnChangedStateTo(GameState.FailStage, takeGoldTutorial);
            TutorialService.GetTutorialInfo("takeGold").IsShowed.AsBool = true;
            TutorialService.TutorialTable.Save();

            LeanTween.delayedCall(ConfigManager.Instance.TargetAnimationTime, () =>
            {
                Time.timeScale = 0;
                spolightView.Open(() =>
                {
                    int index = 0;
                    foreach (var wall in Models.WallService.CoverTable)
                    {
                        // Highlights only the walls above level 1 that are not bumped.
                        if (wall.Level.AsInt > 1 && !wall.IsBumped.AsBool)
                        {
                            spolightView.SetMask(index, wall.InitialPosition.AsVector, new Vector2(1.5f, 1.5f));
                            index++;
                        }
                    }
                    spolightView.ShowSpotAnimation();
                    discriptionText.text = I2.Loc.ScriptLocalization.Tutorial_makeGold;
                    spolightView.SetButtonEnabled(true);
                    discriptionText.gameObject.SetActive(true);
                    spolightView.OnClickedButtonActions = () =>
                    {

                        spolightView.HideSpotAnimation(() =>
                        {
                            spolightView.Close(0.5f);
                            Time.timeScale = 1;

                        });
                    };
                }, alpha: 0.7f, time: 0.5f);
            });
            
        }

        private void enableTutorialLayerOnly()
        {
            // Hides the mission and description layers so only the tutorial layer shows;
            // discriptionText is toggled separately by each tutorial.
            missionLayer.SetActive(false);
            tutorialLayer.SetActive(true);
            discriptionLayer.SetActive(false);
        }
    }
}
