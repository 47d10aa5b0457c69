using UnityEngine;

/// <summary>
/// Signs the local player in and posts scores to the named leaderboards. It sits on the Globals
/// object, which calls AuthenticateUser at start.
/// </summary>
public class GameCenter : MonoBehaviour
{
    public void AuthenticateUser()
    {
        Social.localUser.Authenticate(success =>
        {
            if (success)
            {
                Debug.Log("Authentication successful");
            }
            else
            {
                Debug.Log("Authentication failed");
            }
        });
    }

    /// <summary>
    /// The board is named by its id, for example "winners" or "globalscoreboard".
    /// </summary>
    public void PostScoreOnLeaderBoard(int score, string leaderboardID)
    {
        Social.ReportScore(score, leaderboardID, success =>
        {
            Debug.Log(success ? "Posted score " + score + " on " + leaderboardID : "Failed to post score on " + leaderboardID);
        });
    }
}
