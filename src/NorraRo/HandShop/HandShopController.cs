/*
 * Hand shop screen: Initialize loads the hand table into a table view and wires row actions (buy,
 * select, quest) and screen buttons (close, table shop). It also subscribes to gold changes so the
 * gold label stays current, and OnDestroy removes that handler. Buying spends gold, retains the
 * hand, saves the common table and selects the hand; selecting works only for hands already
 * retained. Both then notify the previously and newly selected records. The open and close
 * animations depend on which screen the shop comes from or goes to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BicUtil.ClassInitializer;
using BicUtil.TableView;
using BicDB.Container;
using BicDB.Variable;
using BicUtil.SingletonBase;
using BicUtil.UIFlow;
using BicDB.Storage;
using NorraRo.UI;
using NorraRo.Data;

namespace NorraRo.HandShop
{
	public class HandShopController : ClassInitializerObject,IUIFlowObject
		{
		[SerializeField]
			private TableView tableView = null;
		
		[SerializeField]
			private Text goldText = null;
		
		[SerializeField]
		private GameObject layer = null;
		
		[SerializeField]
		private GameObject variableObjects = null;
		
		private Dictionary<string,Action>  OnClickedButtonActions = new Dictionary<string, Action>();
		
		
		public void OnClickedButton(string _buttonName)
			{
			OnClickedButtonActions[_buttonName]();
			}



		void OnDestroy()
			{
			brakeEvent();
			}

		public void OnOpenedUI(IUIFlowObject _fromUI, object _paramter)
			{
			// Only arrivals from the opening or in-game screen play the entry swipe and scroll;
			// any other source just puts the layer back at the origin.
			if(_fromUI == UIService.OpeningUI || _fromUI == UIService.InGameUI)
				{
				UIFlowAnimations.OpenSwipeHorizontal(layer,-600f,0.3f);
				
				tableView.ReloadData();
				// Jumps to the full scrollable distance, then tweens scrollDistance down to 0 over
				// 0.5 seconds, so the list visibly scrolls back.
				tableView.scrollDistance = tableView.scrollableDistance;
	LeanTween.value(tableView.gameObject,(float _value)=> 
						{
						tableView.scrollDistance = _value;
						},tableView.scrollableDistance, 0f, 0.5f);
				
				if(_fromUI == UIService.InGameUI)
					{
					// From the in-game screen the variable objects swipe out at +600 while the
					// shop layer swipes in at -600.
					UIFlowAnimations.CloseSwipeHorizontal(variableObjects,null,600f,0.3f);
					}
						
				}
			else
				{
				layer.transform.localPosition = Vector2.zero;
				}
			}



		public OnCloseUIResult OnClosedUI(IUIFlowObject _fromUI, Action _finishCallback, object parameter)
			{
			// Switching to the table shop neither animates nor waits. For any other destination
			// the variable objects swipe back in and the layer's close swipe result is returned
			// with the finish callback.
			if(_fromUI == UIService.TableShopPopup)
				{
				return OnCloseUIResult.DoNotWait;
				}
			else
				{
				UIFlowAnimations.OpenSwipeHorizontal(variableObjects,600f,0.3f);
				return UIFlowAnimations.CloseSwipeHorizontal(layer,_finishCallback,-600f,0.3f);
				}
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

		public override void Initialize()
			{
			HandDBManager.Init();
			tableView.SetDBSource(HandDBManager.HandTable);
			
			tableView.OnClickedActions.Add("buy",buyHand);
			tableView.OnClickedActions.Add("select",selectHand);
			tableView.OnClickedActions.Add("quest",openQuest);
			
			OnClickedButtonActions.Add("close",close);
			OnClickedButtonActions.Add("tableShop",openTableShop);
			
			// The handler is removed in OnDestroy through brakeEvent; calling it once here fills
			// the label before any change happens.
			CommonService.Gold.OnChangedValueActions += displayGold;
			displayGold(CommonService.Gold);
			}



		void close()
			{
			MonoBehaviourHardBase<UIFlow>.Instance.Back(CloseMode.Disable,"swipe");
			}



		void displayGold(IVariable _variable,string _msg = "")
			{
			goldText.text = _variable.AsString;
			}



		void brakeEvent()
			{
			CommonService.Gold.OnChangedValueActions -= displayGold;
			}


		void buyHand(IRecordContainer _record)
			{
			HandModel hand = _record as HandModel;
			
			// A purchase needs a hand not yet retained and gold at least its price. For example,
			// gold 500 and price 300 leave 200. Otherwise nothing happens.
			if( !hand.IsRetained.AsBool && CommonService.Gold.AsInt >= hand.Price.AsInt)
				{
				CommonService.Gold.AsInt -= hand.Price.AsInt;
				HandDBManager.RetainHand(hand);

				((IStorageSuppoter)CommonService.CommonTable).Save();
				
				// The old selection is read before SelectedHandNo changes, so that record can be
				// notified along with the new one.
				var handBefore = CommonService.SelectedHand;
				CommonService.SelectedHandNo.AsInt = hand.No.AsInt;
				handBefore.NotifyChanged();
				hand.NotifyChanged();
				}
			}



		void selectHand(IRecordContainer _record)
			{
			HandModel hand = _record as HandModel;
			
			// Selecting a hand that is not retained is ignored.
			if(hand.IsRetained.AsBool)
				{
				var handBefore = CommonService.SelectedHand;
				CommonService.SelectedHandNo.AsInt = hand.No.AsInt;
				handBefore.NotifyChanged();
				hand.NotifyChanged();
				}
			}
		
		
		void openQuest(IRecordContainer _record)
			{
			HandModel hand = _record as HandModel;
			
			// Overlaps the quest popup on the shop and passes the hand with the description open
			// type.
			MonoBehaviourHardBase<BicUtil.UIFlow.UIFlow>.Instance.Enter(UIService.QuestPopup,OpenMode.Overlap,new QuestPopupParamerter(QuestPopupParamerter.OpenType.Discription,hand));
			}
		
		
		void openTableShop()
			{
			// Replace lets the table shop take this screen's place; OnClosedUI skips its animation
			// for this target.
			MonoBehaviourHardBase<UIFlow>.Instance.Replace(UIService.TableShopPopup,OpenMode.Change,CloseMode.Disable,null);
			}
		}
}
