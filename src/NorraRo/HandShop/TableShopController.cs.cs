/*
 * Runs the table shop screen. Initialize loads the table database, binds it to the table view, and
 * registers the view's buy and select actions, the screen's close and hand shop buttons, and a
 * gold display that follows every change in gold. Buying spends gold, adds a retaining record,
 * saves it and selects the new table. Selecting an owned table changes the selection while the
 * bottom of the table is faded out during the wall animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BicUtil.UIFlow;
using BicUtil.SingletonBase;
using BicUtil.ClassInitializer;
using NorraRo.Data;
using NorraRo.UI;
using NorraRo.TableShop;


namespace NorraRo.HandShop
{
    public class TableShopController : ClassInitializerObject, IUIFlowObject
    {
        [SerializeField] private BicUtil.TableView.TableView _tableView = null;
        [SerializeField] private Text goldText = null;
        [SerializeField] private GameObject layer = null;
        [SerializeField] private UIAnimator animator = null;
        [SerializeField] private GameObject variableObjects = null;

        /// <summary>
        /// Filled in Initialize with "close" and "handShop"; any other name passed to
        /// OnClickedButton throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, System.Action> OnClickedButtonActions = new Dictionary<string, System.Action>();

        public void OnClickedButton(string _buttonName)
        {
            OnClickedButtonActions[_buttonName]();
        }

        #region IUIFlowObject implementation

        public void OnOpenedUI(IUIFlowObject _fromUI, object _paramter)
        {
            // Puts the layer back at the origin, because the close animation below leaves it
            // swiped 600 units to the left.
            layer.transform.localPosition = Vector2.zero;
        }

        public OnCloseUIResult OnClosedUI(IUIFlowObject _fromUI, System.Action _finishCallback, object parameter)
        {
            // When the other UI is the hand shop popup, the screen is left without animation and
            // UIFlow does not wait.
            if (_fromUI == UIService.HandShopPopup)
                return OnCloseUIResult.DoNotWait;
            // Swipes variableObjects in from the right while the layer swipes out to the left,
            // both over 0.3 seconds; UIFlow waits on the result of the layer's animation.
            UIFlowAnimations.OpenSwipeHorizontal(variableObjects, 600f, 0.3f);
            return UIFlowAnimations.CloseSwipeHorizontal(layer, _finishCallback, -600f, 0.3f);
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

        public override void Initialize()
        {
            // The database has to be initialized before its table is handed to the view.
            TableDBManager.Init();
            _tableView.SetDBSource(TableDBManager.Table);
            _tableView.OnClickedActions.Add("buy", buyTable);
            _tableView.OnClickedActions.Add("select", selectTable);
            OnClickedButtonActions.Add("close", close);
            OnClickedButtonActions.Add("handShop", openHandShop);
            var gold = CommonService.Gold;
            gold.OnChangedValueActions += displayGold;
            // Called once directly so the label shows the current gold before any change arrives.
            displayGold(gold, string.Empty);
        }

        private void OnDestroy()
        {
            // Removes the handler so later gold changes do not write to the text of a destroyed
            // screen.
            CommonService.Gold.OnChangedValueActions -= displayGold;
        }

        private void buyTable(BicDB.Container.IRecordContainer _record)
        {
            var table = _record as TableModel;
            // Owned tables cannot be bought again, and gold below the price stops the purchase;
            // gold equal to the price is enough.
            if (table.IsRetained.AsBool)
                return;
            if (CommonService.Gold.AsInt < table.Price.AsInt)
                return;
            var _retaine = new RetainingTableModel();
            // Numbers records from their count, e.g. three existing records make this one number
            // 4.
            _retaine.No.AsInt = TableDBManager.RetainingTable.Count + 1;
            _retaine.TableNo.AsInt = table.No.AsInt;
            TableDBManager.RetainingTable.Add(_retaine);
            CommonService.Gold.AsInt -= table.Price.AsInt;
            TableDBManager.RetainingTable.Save();
            // SelectedTable is read before SelectedTableNo changes, and both it and the bought
            // table get NotifyChanged so the view can redraw both.
            var selecetedTable = CommonService.SelectedTable;
            CommonService.SelectedTableNo.AsInt = table.No.AsInt;
            selecetedTable.NotifyChanged();
            table.NotifyChanged();
            return;
        }

        private void selectTable(BicDB.Container.IRecordContainer _record)
        {
            var table = _record as TableModel;
            // Only owned tables can be selected; an unowned one does nothing here.
            if (!table.IsRetained.AsBool)
                return;
            animator.PlayWallOutAnimation(() =>
            {
                animator.FadeOutTableBottom(() =>
                {
                    var selectedTable = CommonService.SelectedTable;
                    CommonService.SelectedTableNo.AsInt = table.No.AsInt;
                    selectedTable.NotifyChanged();
                    table.NotifyChanged();
                    animator.FadeInTableBottom(() =>
                    {
                        animator.PlayWallInAnimation();
                    });
                });
            });
        }

        private void close()
        {
            MonoBehaviourHardBase<UIFlow>.Instance.Back();
        }

        private void openHandShop()
        {
            // Swaps this screen for the hand shop, which makes OnClosedUI see the hand shop popup
            // and skip its swipe.
            MonoBehaviourHardBase<UIFlow>.Instance.Replace(UIService.HandShopPopup, OpenMode.Change, CloseMode.Disable);
        }

        private void displayGold(BicDB.Variable.IVariable _variable, string _msg)
        {
            goldText.text = _variable.AsString;
        }
    }
}
