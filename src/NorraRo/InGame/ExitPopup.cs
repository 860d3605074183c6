/*
 * Exit confirmation popup: Awake maps the "exit" and "back" button names to quitting the
 * application or stepping back in the UI flow. Opening plays the exit dance and swipes the popup
 * in at -600 over 0.3 seconds; closing swipes it out and returns the result with the flow's finish
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BicUtil.SingletonBase;
using BicUtil.UIFlow;
using UnityEngine.UI;

namespace NorraRo.InGame
{
public class ExitPopup : MonoBehaviour ,IUIFlowObject
{
	[SerializeField]
	private Animator coupleDance;

	public Dictionary<string,Action> OnClickedButtonActions = new Dictionary<string,Action>();

	// Use this for initialization
	void Awake () 
	{
		init();
	}
	
	public void OnClickedButton(string _buttonName)
	{
		// Throws KeyNotFoundException for any name not added in init.
		OnClickedButtonActions[_buttonName]();
	}
	
	void init()
	{
		OnClickedButtonActions.Add("exit",exit);
		OnClickedButtonActions.Add("back",back);
	}
	
	void exit()
	{
		// Unity ignores Application.Quit when running in the editor.
		Application.Quit();
	}
	
	void back()
	{
		MonoBehaviourHardBase<UIFlow>.Instance.Back(CloseMode.Disable);
	}
	
	
	public void OnOpenedUI(IUIFlowObject _fromUI, object _paramter)
	{
		coupleDance.Play("ExitDance");
		UIFlowAnimations.OpenSwipeHorizontal(gameObject,-600f,0.3f);
	}
    
	public OnCloseUIResult OnClosedUI(IUIFlowObject _fromUI, Action _finishCallback, object parameter)
	{
		return UIFlowAnimations.CloseSwipeHorizontal(gameObject,_finishCallback,-600f,0.3f);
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
}
}
