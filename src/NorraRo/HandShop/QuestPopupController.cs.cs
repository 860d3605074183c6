/*
 * Drives the quest popup for hands: when the game state moves to ReadyStage during the "nextStage"
 * flow, it checks the unretained hands against the wall's remaining normal blocks. A hand whose
 * gold-line walls are all cleared is granted, made the selected hand, and shown in a success
 * popup. Failing that, a hand with at most two blocks left is shown once as a quest hint. Both
 * checks are reset on ReadyGame. When UIFlow opens this popup, the parameter type picks one of
 * three layouts, each filled inside the spotlight view's open callback, and every close goes back
 * through UIFlow.
 */
using UnityEngine;
using UnityEngine.UI;
using BicUtil.UIFlow;
using BicUtil.SingletonBase;
using NorraRo.Data;
using NorraRo.UI;


namespace NorraRo.HandShop
{
    public class QuestPopupController : MonoBehaviour, IUIFlowObject
    {
        [SerializeField] private BicUtil.SpotlightView spolightView = null;
        [SerializeField] private GameObject tutorialLayer = null;
        [SerializeField] private GameObject missionLayer = null;
        [SerializeField] private Image handImage = null;
        [SerializeField] private Image pingerImage = null;
        [SerializeField] private Text missionText = null;
        [SerializeField] private GameObject discriptionLayer = null;
        [SerializeField] private Image QuestTopLine = null;
        [SerializeField] private Image QuestBottomLine = null;
        [SerializeField] private Image QuestRightLine = null;
        [SerializeField] private Image QuestLeftLine = null;

        /// <summary>
        /// Cleared once a hand is granted, which stops every later check, hints included, until
        /// setStateReadyGame sets it back to true.
        /// </summary>
        private bool isCheckTakeHand = true;
        /// <summary>
        /// Lets the quest hint appear at most once between two ReadyGame states.
        /// </summary>
        private bool isCheckLastOneQuest = true;

        /// <summary>
        /// Registering the state callbacks here means they exist before any state change this
        /// object should react to.
        /// </summary>
        private void Awake()
        {
            init();
        }

        private void setStateReadyStage()
        {
            // Other flows that also reach ReadyStage skip the quest check.
            if (GameService.State.FlowName == "nextStage")
                checkQuest();
        }

        private void setStateReadyGame()
        {
            isCheckTakeHand = true;
            isCheckLastOneQuest = true;
        }

        private void init()
        {
            GameService.State.SetOnChangedStateTo(GameState.ReadyGame, setStateReadyGame);
            GameService.State.SetOnChangedStateTo(GameState.ReadyStage, setStateReadyStage);
        }

        private void checkQuest()
        {
            if (!isCheckTakeHand)
                return;

            // The counts are indexed by wall position, so useCount below is the number of normal
            // blocks still on the walls that the hand's GoldLineQuest lists. Example: a quest on
            // Top and Left with 1 and 0 blocks gives 1, so the hand can become the hint; with 0
            // and 0 it gives 0 and the hand is granted. A hand with an empty GoldLineQuest also
            // sums to 0.
            var count = Models.WallService.GetNormalBlockCount();
            HandModel bigOneQuest = null;
            HandModel takedQuest = null;
            // Table order decides ties: the first finished hand ends the scan, and the hint keeps
            // the first hand at 2 or fewer blocks, not the one with the fewest.
            foreach (var b in HandDBManager.HandTable)
            {
                if (!b.IsRetained.AsBool)
                {
                    var useCount = 0;
                    for (int i = 0; i < b.GoldLineQuest.Count; i++)
                    {
                        useCount += count[b.GoldLineQuest[i].AsEnum];
                    }
                    if (useCount == 0)
                    {
                        takedQuest = b;
                        break;
                    }
                    if (useCount <= 2 && bigOneQuest == null)
                    {
                        bigOneQuest = b;
                    }
                }
            }
            // A finished hand wins over a hint, so both popups never open from one check.
            if (takedQuest != null)
            {
                HandDBManager.RetainHand(takedQuest);
                MonoBehaviourHardBase<UIFlow>.Instance.Enter(UIService.QuestPopup, OpenMode.Overlap, new QuestPopupParamerter(QuestPopupParamerter.OpenType.Success, takedQuest));
                CommonService.SelectedHandNo.AsInt = takedQuest.No.AsInt;
                isCheckTakeHand = false;
            }
            else if (bigOneQuest != null && isCheckLastOneQuest)
            {
                MonoBehaviourHardBase<UIFlow>.Instance.Enter(UIService.QuestPopup, OpenMode.Overlap, new QuestPopupParamerter(QuestPopupParamerter.OpenType.Quest, bigOneQuest));
                isCheckLastOneQuest = false;
            }
        }

        private void openDiscription(HandModel _hand)
        {
            tutorialLayer.SetActive(false);
            discriptionLayer.SetActive(false);
            missionLayer.SetActive(false);
            // Masks left from an earlier open are cleared before the spotlight opens.
            spolightView.DisableAllMask();
            spolightView.Open(() =>
            {
                discriptionLayer.SetActive(true);
                // All four lines are hidden first, so that only the walls of this hand's quest
                // stay visible after the loop.
                QuestTopLine.gameObject.SetActive(false);
                QuestBottomLine.gameObject.SetActive(false);
                QuestRightLine.gameObject.SetActive(false);
                QuestLeftLine.gameObject.SetActive(false);
                for (int i = 0; i < _hand.GoldLineQuest.Count; i++)
                {
                    enabledQuestLine(_hand.GoldLineQuest[i].AsEnum);
                }
                spolightView.SetButtonEnabled(true);
                // Assigned rather than added, so this handler replaces whatever an earlier layout
                // set.
                spolightView.OnClickedButtonActions = delegate
                {
                    discriptionLayer.SetActive(false);
                    close();
                };

            });

        }

        private void openQuest(HandModel _hand)
        {
            tutorialLayer.SetActive(false);
            discriptionLayer.SetActive(false);
            missionLayer.SetActive(false);
            spolightView.DisableAllMask();
            spolightView.Open(() =>
            {
                missionLayer.SetActive(true);
                handImage.sprite = _hand.HandSprite.AsObject;
                pingerImage.sprite = _hand.PingerSprite.AsObject;
                handImage.SetNativeSize();
                pingerImage.SetNativeSize();
                // Each returned position gets its own mask slot i at 1.5 scale, so the spotlight
                // marks the blocks still needed for this hand.
                var positions = Models.WallService.GetNormalBlockPosition(_hand.GoldLineQuest);
                for (int i = 0; i < positions.Count; i++)
                {
                    spolightView.SetMask(i, positions[i], new Vector2(1.5f, 1.5f));
                }
                spolightView.ShowSpotAnimation();
                missionText.text = I2.Loc.ScriptLocalization.WallQuest;
                spolightView.SetButtonEnabled(true);
                spolightView.OnClickedButtonActions = delegate
                {
                    missionLayer.SetActive(false);
                    close();
                };

            });
        }

        /// <summary>
        /// Same hand display as openQuest, but with the success text, no block masks, and no
        /// DisableAllMask call before the spotlight opens.
        /// </summary>
        private void openSuccessQuest(HandModel _hand)
        {
            tutorialLayer.SetActive(false);
            discriptionLayer.SetActive(false);
            missionLayer.SetActive(false);
            spolightView.Open(() =>
            {
                missionLayer.SetActive(true);
                handImage.sprite = _hand.HandSprite.AsObject;
                pingerImage.sprite = _hand.PingerSprite.AsObject;
                handImage.SetNativeSize();
                pingerImage.SetNativeSize();
                missionText.text = I2.Loc.ScriptLocalization.WallQuestSuccess;
                spolightView.SetButtonEnabled(true);
                spolightView.OnClickedButtonActions = delegate
                {
                    missionLayer.SetActive(false);
                    close();
                };

            });
        }

        /// <summary>
        /// Public entry for a button wired in the scene; it closes the popup just like the layout
        /// button handlers do.
        /// </summary>
        public void OnClickedButton()
        {
            close();
        }

        /// <summary>
        /// UIFlow's Back leads to OnClosedUI, which lets the spotlight finish before UIFlow
        /// continues.
        /// </summary>
        private void close()
        {
            MonoBehaviourHardBase<UIFlow>.Instance.Back();
        }

        private void enabledQuestLine(NorraRo.InGame.Wall.WallPositionType _positionType)
        {
            // A position other than these four turns on no line.
            switch (_positionType)
            {
                case InGame.Wall.WallPositionType.Bottom:
                    QuestBottomLine.gameObject.SetActive(true);
                    break;
                case InGame.Wall.WallPositionType.Top:
                    QuestTopLine.gameObject.SetActive(true);
                    break;
                case InGame.Wall.WallPositionType.Right:
                    QuestRightLine.gameObject.SetActive(true);
                    break;
                case InGame.Wall.WallPositionType.Left:
                    QuestLeftLine.gameObject.SetActive(true);
                    break;
            }
        }

        #region IUIFlowObject implementation

        public void OnOpenedUI(IUIFlowObject _fromUI, object _paramter)
        {
            // Expects a QuestPopupParamerter like the ones built in checkQuest; the Default type
            // leaves every layer as it is.
            var param = _paramter as QuestPopupParamerter;
            switch (param.Type)
            {
                case QuestPopupParamerter.OpenType.Discription:
                    openDiscription(param.Data);
                    break;
                case QuestPopupParamerter.OpenType.Quest:
                    openQuest(param.Data);
                    break;
                case QuestPopupParamerter.OpenType.Success:
                    openSuccessQuest(param.Data);
                    break;
                default:
                    break;
            }
        }

        public OnCloseUIResult OnClosedUI(IUIFlowObject _fromUI, System.Action _finishCallback, object parameter)
        {
            // The spotlight closes over 0.5 seconds and then calls the finish callback;
            // WaitForFinishCallback tells UIFlow to wait for it.
            spolightView.Close(0.5f, _finishCallback);
            return OnCloseUIResult.WaitForFinishCallback;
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
