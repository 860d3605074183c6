/// <summary>
/// Holds string identifiers for three leaderboards and one event as constants. RankingService
/// repeats the same four names and values, so a changed identifier has to be updated in both
/// classes.
/// </summary>
public static class GPGSIds
{
    public const string leaderboard_bestscore = "YOUR_LEADERBOARD_BESTSCORE_ID";
    public const string leaderboard_gold_earned_at_once = "YOUR_LEADERBOARD_GOLD_EARNED_AT_ONCE_ID";
    public const string event_topline = "YOUR_EVENT_TOPLINE_ID";
    public const string leaderboard_gold_kings = "YOUR_LEADERBOARD_GOLD_KINGS_ID";
}

public static class RankingService
{
	public const string leaderboard_bestscore = "YOUR_LEADERBOARD_BESTSCORE_ID";
	public const string leaderboard_gold_earned_at_once = "YOUR_LEADERBOARD_GOLD_EARNED_AT_ONCE_ID";
	public const string event_topline = "YOUR_EVENT_TOPLINE_ID";
	public const string leaderboard_gold_kings = "YOUR_LEADERBOARD_GOLD_KINGS_ID";
}
