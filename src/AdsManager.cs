/*
 * Gates Unity Ads video playback behind a cooldown. Update adds unscaled frame time to
 * timeCounter, and PlayAds shows the ad only when three conditions hold: that counter has passed
 * three minutes, the ad service reports ready, and PlayAds has been called before. Otherwise the
 * callback gets ShowResult.Failed at once.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using BicUtil.SingletonBase;
using System;

/// <summary>
/// 広告マネージャクラス
/// </summary>
public class AdsManager : MonoBehaviourSoftBase<AdsManager>
{
    #region const
    private const string ADS_ID_PLAY = "video";

    /// <summary>広告表示のインターバル時間</summary>
    private const float ADS_INTERVAL = 60f * 3;
    #endregion const

    #region private
    private float timeCounter = 0;

    private int callCount = 0;
    #endregion private

    #region method
    private void Update()
    {
        checkTime();
    }

    /// <summary>時間のチェック</summary>
    private void checkTime()
    {
        // Adds the real, unscaled frame time, so the interval is counted in seconds at any frame rate.
        timeCounter += Time.unscaledDeltaTime;
    }

    /// <summary>広告の再生</summary>
    /// <param name="_callback">戻ってきた時の処理</param>
    public void PlayAds(Action<ShowResult> _callback)
    {
        if (ADS_ID_PLAY == string.Empty)
        {
            throw new System.SystemException("ads id is null");
        }

        // The first call always fails because callCount is still 0, and the counter resets only
        // when an ad is actually shown.
        if (timeCounter > ADS_INTERVAL && Advertisement.IsReady() && callCount >= 1)
        {
            var options = new ShowOptions();
            options.resultCallback += _callback;
            timeCounter = 0;
            Advertisement.Show(ADS_ID_PLAY, options);
        }
        else
        {
            _callback(ShowResult.Failed);
        }

        callCount++;
    }
    #endregion method
}
