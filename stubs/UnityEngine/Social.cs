// Stand-in for the platform's sign-in and leaderboards: a local player signs in at once, and each
// board keeps its best reported score in memory for the run of the program.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }

    internal class LocalPlayer : ILocalUser
    {
        public bool authenticated { get; private set; }
        public string userName { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            userName = "LocalPlayer";
            Debug.Log("Social stand-in: signed in as " + userName);
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly LocalPlayer player = new LocalPlayer();
        private static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

        public static ILocalUser localUser { get { return player; } }

        /// <summary>
        /// Keeps the higher of the score and the board's best so far. Fails (false) when no player
        /// is signed in.
        /// </summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool success = player.authenticated;
            if (!success)
            {
                Debug.Log("Leaderboard " + board + ": not reported, no player signed in");
            }
            else
            {
                long best;
                lock (bestScores)
                {
                    if (!bestScores.TryGetValue(board, out best) || score > best)
                    {
                        best = score;
                    }
                    bestScores[board] = best;
                }
                Debug.Log("Leaderboard " + board + ": reported " + score + ", best " + best);
            }
            if (callback != null)
            {
                callback(success);
            }
        }
    }
}
