/*
 * A popup driven by the UI flow: Awake maps the button names "close" and "like" to actions that
 * either step back in the flow or step back and then open an external web page. Opening plays a
 * dance animation and swipes the popup in horizontally at a -600 offset over 0.3 seconds; closing
 * swipes it out the same way and returns the result with the finish callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BicUtil.SingletonBase;
using BicUtil.UIFlow;
using UnityEngine.UI;

public class FacebookPopup : MonoBehaviour ,IUIFlowObject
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
		// The dictionary indexer throws KeyNotFoundException for any name not added in init, so
		// button names set in the editor must match these keys exactly.
		OnClickedButtonActions[_buttonName]();
	}
	
	void init()
	{
		// Add throws on a duplicate key, so init must run only once per instance, which Awake
		// ensures.
		OnClickedButtonActions.Add("close",close);
		OnClickedButtonActions.Add("like",openSns);
	}
	
	
	void close()
	{
		MonoBehaviourHardBase<UIFlow>.Instance.Back(CloseMode.Disable);
	}
	
	void openSns()
	{
		// Steps back in the flow before leaving the app for the browser.
		close();
		Application.OpenURL("http://www.studio.example");
	}
	
	public void OnOpenedUI(IUIFlowObject _fromUI, object _paramter)
	{
		coupleDance.Play("LikeDance");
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
