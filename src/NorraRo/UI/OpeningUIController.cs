/*
 * Drives the title screen. It registers the handlers for its buttons and starts Google Play Games
 * sign-in when it wakes. On each open it points the back key at the exit popup and clears the game
 * state's finished triggers. It then picks one of three entry animations based on which UI it came
 * from. On close it either swipes away for the same set of popups or plays the ending animation
 * and waits for its callback. Disable resets the layer offset so a later swipe starts from a
 * centred layer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using BicUtil;
using BicDB.Variable;
using BicUtil.UIFlow;
using Random = UnityEngine.Random;
using NorraRo.Data;
using NorraRo.InGame;
using System.Collections.Generic;
using GPGSUtil;

namespace NorraRo.UI
{
  public class OpeningUIController : MonoBehaviour, IUIFlowObject
  {
    [SerializeField]
    private UIAnimator animator;
    [SerializeField]
    private GameObject layer;
    [SerializeField]
    private WallManager wallManager;
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private SpriteRenderer baordBackgroundSprite;

    public Dictionary<string, Action> OnClickedButtonActions = new Dictionary<string, Action>();

    public void OnClickedButton( string _buttonName )
    {
      OnClickedButtonActions[_buttonName]();
    }

    void Awake()
    {
      init();
    }

    private void init()
    {
      OnClickedButtonActions.Add( "start", startGame );
      OnClickedButtonActions.Add( "handshop", openHandShop );
      OnClickedButtonActions.Add( "facebook", openFacebookPopup );
      OnClickedButtonActions.Add( "review", openReviewPopup );
      OnClickedButtonActions.Add( "moreGame", openMoreGame );

      GPGSManager.GetInstance().Initialize(false, false, false);
      // The null callback means nothing here waits for or reacts to the login result.
      GPGSManager.GetInstance().Login(null);
    }

    void openFacebookPopup()
    {
      UIFlow.Instance.Enter( UIService.FacebookPopup, OpenMode.Change );
    }

    void openReviewPopup()
    {
      UIFlow.Instance.Enter( UIService.ReviewPopup, OpenMode.Change );
    }

    void openMoreGame()
    {
      // The URI is passed straight to the platform, and nothing checks whether a store app handled
      // it.
      Application.OpenURL( "market://search?q=pub:Sample Studio" );
    }

    private void openHandShop()
    {
      UIFlow.Instance.Enter( UIService.HandShopPopup, OpenMode.Change );
    }

    private void startGame()
    {
      GameService.State.Finish( "startButton" );
      // The state is finished with "startButton" first, and then this screen is replaced by the
      // in-game UI and disabled rather than destroyed.
      UIFlow.Instance.Replace( UIService.InGameUI, OpenMode.Change, CloseMode.Disable );
    }

    private void openTableShop()
    {
      UIFlow.Instance.Enter( UIService.TableShopPopup, OpenMode.Change );
    }

    public void OnOpenedUI( IUIFlowObject _fromUI, object _paramter )
    {
      // The back key is reassigned on every open so that, while this screen shows, it opens the
      // exit popup.
      UIFlow.Instance.SetBackKeyAction( () =>
      {
        UIFlow.Instance.Enter( UIService.ExitPopup, OpenMode.Change );
      } );

      GameService.State.RemoveAllFinishedTrigger();

      Func<IUIFlowObject, bool> isNull = _from => _from == null;
      
      // A null source means there was no previous UI. The wall-in animation then starts after 0.1
      // s, and the opening animation starts after 1.5 s.
      if (isNull(_fromUI))
      {
        this.animator.ReadyToStartOpeningAnimation();
        this.animator.ReadyWallInAnimation();

        LeanTween.delayedCall(1.5f, this.animator.PlayToStartOpeningAnimation);
        LeanTween.delayedCall(0.1f, () => this.animator.PlayWallInAnimation(null));
      }
      else if (this.needSwipeAnimation(_fromUI))
      {
        // Coming back from one of the popups slides the layer 600 units in over 0.3 s instead of
        // replaying the opening.
        UIFlowAnimations.OpenSwipeHorizontal(this.layer, 600, 0.3f);
      }
      else
      {
        // Any other source, such as the in-game UI, replays the opening at once without the wall
        // animation.
        this.animator.PlayToStartOpeningAnimation();
      }
    }

    public OnCloseUIResult OnClosedUI( IUIFlowObject _fromUI, Action _finishCallback, object _parameter )
    {
      if (this.needSwipeAnimation(_fromUI))
      {
        return UIFlowAnimations.CloseSwipeHorizontal(this.layer, _finishCallback, 600, 0.3f);
      }
      else
      {
        // WaitForFinishCallback makes UIFlow hold until the animator calls _finishCallback.
        this.animator.PlayToEndOpeningAnimation(_finishCallback);

        return OnCloseUIResult.WaitForFinishCallback;
      }
    }

    public void Destroy()
    {
      Destroy( gameObject );
    }

    public void Disable()
    {
      gameObject.SetActive( false );

      // Clears any offset a swipe left on the layer.
      layer.transform.localPosition = Vector2.zero;
    }
    public void Enable()
    {
      gameObject.SetActive( true );
    }

    private bool needSwipeAnimation( IUIFlowObject _fromUI )
    {
      // The casts to object force reference comparison, which skips any overloaded == such as
      // Unity's on its Object type.
      return (object)_fromUI == (object)UIService.ExitPopup ||
        (object)_fromUI == (object)UIService.HandShopPopup ||
        (object)_fromUI == (object)UIService.TableShopPopup ||
        (object)_fromUI == (object)UIService.FacebookPopup ||
        (object)_fromUI == (object)UIService.ReviewPopup;
    }

  }
}
