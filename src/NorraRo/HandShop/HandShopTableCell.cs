/*
 * Fills one hand-shop list cell from a record that must be a HandModel, setting its texts, its two
 * sprites and its purchase-state views. Quest border lines are hidden first and then shown again
 * for each wall side in the hand's GoldLineQuest list.
 */
using UnityEngine;
using NorraRo;
using NorraRo.InGame;
using NorraRo.InGame.Wall;
using UnityEngine.UI;
using BicDB.Container;

namespace NorraRo.HandShop
{
    public class HandShopTableCell : MonoBehaviour
    {
        [SerializeField] private Text TitleText;
        [SerializeField] private Text PriceText;
        [SerializeField] private Text NumberText;
        [SerializeField] private Image HandImage;
        [SerializeField] private Image PingerImage;
        [SerializeField] private GameObject SelectView;
        [SerializeField] private GameObject SelectedView;
        [SerializeField] private GameObject BuyView;

        [SerializeField] private Image QuestTopLine;
        [SerializeField] private Image QuestBottomLine;
        [SerializeField] private Image QuestRightLine;
        [SerializeField] private Image QuestLeftLine;

        /// <summary>
        /// The cast with as gives null for a record that is not a HandModel, so the first member
        /// access would then throw.
        /// </summary>
        public void SetView(IRecordContainer _data, string _msg)
        {
            var hand = _data as HandModel;
            TitleText.text = hand.Name.AsString;
            PriceText.text = hand.Price.AsString;
            HandImage.sprite = hand.HandSprite.AsObject as Sprite;
            PingerImage.sprite = hand.PingerSprite.AsObject as Sprite;
            NumberText.text = "No." + hand.No.AsString;
            // Exactly one of the three state views ends up active: SelectedView when the hand is
            // selected, SelectView when it is owned but not selected, and BuyView when it is
            // neither.
            SelectedView.SetActive(hand.IsSelected.AsBool);
            SelectView.SetActive(!hand.IsSelected.AsBool && hand.IsRetained.AsBool);
            BuyView.SetActive(!hand.IsSelected.AsBool && !hand.IsRetained.AsBool);
            // Native size is applied after the sprites are assigned, so each image takes the pixel
            // size of its new sprite.
            HandImage.SetNativeSize();
            PingerImage.SetNativeSize();

            // All four lines are reset before the loop, so lines from an earlier SetView call do
            // not stay on when the new hand lacks them.
            QuestTopLine.gameObject.SetActive(false);
            QuestBottomLine.gameObject.SetActive(false);
            QuestRightLine.gameObject.SetActive(false);
            QuestLeftLine.gameObject.SetActive(false);

            for (int i = 0; i < hand.GoldLineQuest.Count; i++)
            {
                enabledQuestLine(hand.GoldLineQuest[i].AsEnum);
            }
        }

        private void enabledQuestLine(WallPositionType _positionType)
        {
            // WallPositionType values other than these four sides turn on no line.
            switch (_positionType)
            {
                case WallPositionType.Bottom: QuestBottomLine.gameObject.SetActive(true); break;
                case WallPositionType.Top: QuestTopLine.gameObject.SetActive(true); break;
                case WallPositionType.Right: QuestRightLine.gameObject.SetActive(true); break;
                case WallPositionType.Left: QuestLeftLine.gameObject.SetActive(true); break;
            }
        }
    }
}
