// Stand-in for GPGSUtil, the sign-in and leaderboard helper over Google Play Games Services. There
// is no games server here: sign-in always answers as signed in offline, reported scores are kept
// for the run and printed, and a leaderboard shows what was reported to it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GPGSUtil
{
    public enum LeaderBoardTimeSpan { Daily, Weekly, AllTime }

    public class GPGSManager
    {
        static GPGSManager instance;
        internal readonly Dictionary<string, List<long>> reported = new Dictionary<string, List<long>>();

        public static GPGSManager GetInstance() => instance ?? (instance = new GPGSManager());

        public void Initialize(bool enableSavedGames, bool requestEmail, bool debugLog) { }

        public void Login(Action<bool> callback)
        {
            Debug.Log("GPGS Login (offline stand-in)");
            callback?.Invoke(true);
        }

        public void ReportScore(long score, string leaderboardId, Action<bool> callback)
        {
            if (!reported.TryGetValue(leaderboardId, out var scores)) reported[leaderboardId] = scores = new List<long>();
            scores.Add(score);
            Debug.Log("GPGS ReportScore " + leaderboardId + " " + score);
            callback?.Invoke(true);
        }

        public void ShowLeaderBoardUI() => Debug.Log("GPGS ShowLeaderBoardUI");
    }

    public class LeaderBoardController : MonoBehaviour
    {
        public void Load(string leaderboardId, bool social, int rowCount, bool top, LeaderBoardTimeSpan timeSpan, bool showPlayer)
        {
            GPGSManager.GetInstance().reported.TryGetValue(leaderboardId, out var scores);
            var best = (scores ?? new List<long>()).OrderByDescending(s => s).Take(rowCount);
            Debug.Log("LeaderBoard " + leaderboardId + " " + timeSpan + ": " + (scores == null ? "no scores" : string.Join(", ", best)));
        }
    }
}
