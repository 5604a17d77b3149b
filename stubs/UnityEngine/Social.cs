// Stand-in for Unity's engine (UnityEngine): Social as a sign-in that signs a local player in, keeps each leaderboard's best score and prints a leaderboard shown.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static readonly Dictionary<string, long> s_Best = new Dictionary<string, long>();
        internal static string s_Platform = "Local";
        /// <summary>Set by tests: the next sign-ins are refused.</summary>
        public static bool refuseSignIn;

        public static LocalUser localUser { get; } = new LocalUser();
        public static IReadOnlyDictionary<string, long> bestScores { get { return s_Best; } }

        /// <summary>Makes the named service (Google Play Games) the active platform.</summary>
        public static void Activate(string platformName) { s_Platform = platformName; }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (localUser.authenticated && (!s_Best.TryGetValue(board, out long best) || score > best)) s_Best[board] = score;
            callback?.Invoke(localUser.authenticated);
        }

        public static void ShowLeaderboardUI()
        {
            if (!localUser.authenticated) return;
            var lines = new List<string>();
            foreach (KeyValuePair<string, long> b in s_Best) lines.Add(b.Key + ": " + localUser.userName + " " + b.Value);
            Console.WriteLine("[Leaderboard] " + s_Platform + " shown: " + (lines.Count == 0 ? "no scores" : string.Join(", ", lines)));
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        public bool authenticated { get; private set; }
        public string userName { get { return "Player"; } }

        public void Authenticate(Action<bool> callback)
        {
            bool was = authenticated;
            authenticated = !Social.refuseSignIn;
            if (authenticated != was) Console.WriteLine("[Social] " + (authenticated ? "signed in to " + Social.s_Platform + " as " + userName : "sign-in refused"));
            else if (!authenticated) Console.WriteLine("[Social] sign-in refused");
            callback?.Invoke(authenticated);
        }
    }
}
