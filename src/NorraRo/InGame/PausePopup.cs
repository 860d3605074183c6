/*
 * Runs the in-game pause dialog: opening it stops game time, and closing it puts back whatever
 * time scale was in effect before. Clicks arrive as button names and are sent to handlers through
 * a name-to-action dictionary filled in init. The sound label and knob follow the shared sound
 * flag. They subscribe to its changes in init and unsubscribe in OnDestroy, so the shared variable
 * never calls into a destroyed popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using BicUtil;
using BicUtil.UIFlow;
using Random = UnityEngine.Random;
using NorraRo.Data;
using NorraRo.InGame;
using System.Collections.Generic;
using BicDB.Variable;

namespace NorraRo.InGame
{
  public class PausePopup : MonoBehaviour, IUIFlowObject
  {
    [SerializeField]
    private Text soundStateText;
    [SerializeField]
    private Image soundStateImage;

    public Dictionary<string, Action> OnClickedButtonActions = new Dictionary<string, Action>();

    /// <summary>
    /// Saved in OnOpenedUI so that closing restores the earlier speed rather than forcing 1.
    /// </summary>
    float lastTimeScale;

    void Awake()
    {
      init();
    }

    private void init()
    {
      CommonService.Init();

      CommonService.IsOnSound.OnChangedValueActions += setSoundImage;
      // Called once directly so the display matches the current value before any change happens.
      setSoundImage( CommonService.IsOnSound );

      OnClickedButtonActions.Add( "setSound", setSound );
      OnClickedButtonActions.Add( "giveUp", giveUp );
      OnClickedButtonActions.Add( "play", play );
    }

    void OnDestroy()
    {
      CommonService.IsOnSound.OnChangedValueActions -= setSoundImage;
    }

    private void setSoundImage( IVariable _isOnSound , string _msg = "")
    {
      // Only 1 counts as on; the knob sits at x=46 for ON and x=-46 for OFF.
      if ( _isOnSound.AsInt == 1 )
      {
        soundStateText.text = "ON";
        soundStateImage.transform.localPosition = new Vector2(46,0);
      }
      else
      {
        soundStateText.text = "OFF";
        soundStateImage.transform.localPosition = new Vector2(-46,0);
      }
    }

    private void close()
    {
      UIFlow.Instance.Back(CloseMode.Disable, null);
    }

    private void play()
    {
      close();
    }

    private void giveUp()
    {
      // The game state is finished before the popup leaves the UIFlow stack.
      GameService.State.Finish("giveUpButton");

      close();
    }

    private void setSound()
    {
      // Flips between 1 and 0, and any value other than 1 becomes 1; setSoundImage is not called
      // here, so the display relies on the subscription from init.
      CommonService.IsOnSound.AsInt = CommonService.IsOnSound.AsInt == 1 ? 0 : 1;
    }

    public void OnClickedButton( string _buttonName )
    {
      // A name that is not registered makes the Dictionary indexer throw KeyNotFoundException.
      OnClickedButtonActions[_buttonName]();
    }

    public void OnOpenedUI( IUIFlowObject _fromUI, object _paramter )
    {
      lastTimeScale = Time.timeScale;
      Time.timeScale = 0;
    }

    public OnCloseUIResult OnClosedUI( IUIFlowObject _fromUI, Action _finishCallback, object parameter )
    {
      Time.timeScale = lastTimeScale;
      return OnCloseUIResult.DoNotWait;
    }

    public void Destroy()
    {
      Destroy( gameObject );
    }

    public void Disable()
    {
      gameObject.SetActive( false );
    }
    public void Enable()
    {
      gameObject.SetActive( true );
    }
  }
}
