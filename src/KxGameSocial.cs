/// <summary>
/// Bridge to the platform's game service (Game Center and the like: achievements and the stars
/// leaderboard). That service is outside code and is not rebuilt here, and the PC build has none:
/// HasGameCenter is false and the reports do nothing.
/// </summary>
public class KxGameSocial
{
    private static KxGameSocial instance = null;

    public static KxGameSocial Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new KxGameSocial();
            }
            return instance;
        }
    }

    public bool HasGameCenter()
    {
        return false;
    }

    /// <summary>
    /// Reports a goal as an achievement, progress in percent. No game service: nothing to send.
    /// </summary>
    public void ReportAchievement(Goal goal, double progress)
    {
    }

    /// <summary>
    /// Reports the stars count to the leaderboard. No game service: nothing to send.
    /// </summary>
    public void ReportScore()
    {
    }
}
