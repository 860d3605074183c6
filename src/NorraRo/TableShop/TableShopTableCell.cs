/*
 * Fills one shop row from a record read as a TableModel: name, price, preview sprite and number,
 * then turns on exactly one of three state views.
 */
using BicDB;
using BicDB.Container;
using NorraRo.TableShop;
using UnityEngine;
using UnityEngine.UI;

namespace NorraRo.TableShop
{
    public class TableShopTableCell : MonoBehaviour
    {
        [SerializeField]
        Text TitleText;
        [SerializeField]
        Text PriceText;
        [SerializeField]
        Image TableImage;
        [SerializeField]
        Text NumberText;
        [SerializeField]
        GameObject SelectView;
        [SerializeField]
        GameObject SelectedView;
        [SerializeField]
        GameObject BuyView;

        public void SetData(IRecordContainer _data, string _message)
        {
            // The record must be a TableModel, or _model is null and the reads below fail.
            TableModel _model = _data as TableModel;

            TitleText.text = _model.Name.AsString;
            PriceText.text = _model.Price.AsString;
            TableImage.sprite = _model.PreviewSprite.AsObject as Sprite;
            NumberText.text = "No." + _model.No.AsString;

            // Selection wins over ownership: selected shows SelectedView, owned but unselected
            // shows SelectView, neither shows BuyView.
            SelectedView.SetActive(_model.IsSelected.AsBool);
            SelectView.SetActive(!_model.IsSelected.AsBool && _model.IsRetained.AsBool);
            BuyView.SetActive(!_model.IsSelected.AsBool && !_model.IsRetained.AsBool);
        }
    }
}
