/*
 * Sends Unity Analytics custom events for a first-time player's early game states. Initialize
 * loads the common data first, and only when IsFirstTime holds does it hook Opening, ReadyGame and
 * GameOver.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

using NorraRo.Data;

using BicDB;

using BicUtil.ClassInitializer;
using NorraRo;

public class RetentionTracker : ClassInitializerObject
{
    public override void Initialize()
    {
        CommonService.Init();
        if (CommonService.IsFirstTime)
        {
            //  Opening
            GameService.State.SetOnChangedStateTo((GameState.Opening), trackOpening);

            //  ReadyGame
            GameService.State.SetOnChangedStateTo((GameState.ReadyGame), trackReadyGame);

            //  GameOver
            GameService.State.SetOnChangedStateTo((GameState.GameOver), trackGameOver);
        }
    }

    private void trackLogoScene()
    {
        Analytics.CustomEvent("LogoScene");
    }
    private void trackOpening()
    {
        // Opening and ReadyGame unhook themselves, so each is sent once after Initialize.
        GameService.State.RemoveOnChangedStateTo((GameState.Opening), trackOpening);
        Analytics.CustomEvent("Opening");
    }
    private void trackReadyGame()
    {
        GameService.State.RemoveOnChangedStateTo((GameState.ReadyGame), trackReadyGame);
        Analytics.CustomEvent("ReadyGame");
    }
    private void trackGameOver()
    {
        // GameOver stays hooked and fires on every game over, reporting today's play count and the
        // current stage number as Score.
        string eventName = "GameOver";
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("Times", CommonService.TodayGameTimes.AsInt);
        dict.Add("Score", GameService.CurrentStageNo.AsInt);
        Analytics.CustomEvent(eventName, dict);
    }
}
