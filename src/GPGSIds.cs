/// <summary>
/// Exposes one leaderboard identifier as a compile-time string constant.
/// </summary>
public static class GPGSIds
{
	public const string leaderboard_leaderboard_best_score = "YOUR_LEADERBOARD_ID";
}
