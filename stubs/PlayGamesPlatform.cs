// Stand-in for the Google Play Games plugin (not its code): sign-in succeeds unless a test refuses
// it; scores and achievements are kept in memory and printed by the two UIs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser {
        public static bool DebugLogEnabled;
        // Host: a test may refuse sign-in.
        public static bool signInRefused;
        public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();
        public readonly Dictionary<string, long> scores = new();
        public readonly Dictionary<string, double> achievements = new();

        // Each launch starts a fresh platform.
        public static void Activate() => Social.Active = Instance = new PlayGamesPlatform();

        public ILocalUser localUser => this;

        public void Authenticate(Action<bool> callback) => callback(!signInRefused);

        // A board keeps its best score.
        public void ReportScore(long score, string board, Action<bool> callback) {
            scores[board] = Math.Max(score, scores.GetValueOrDefault(board));
            callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            achievements[achievementID] = progress;
            callback(true);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback) {
            achievements[achievementID] = achievements.GetValueOrDefault(achievementID) + steps;
            callback(true);
        }

        public void ShowLeaderboardUI() => Print("Leaderboards", scores.Select(s => $"{s.Key} {s.Value}"));

        public void ShowLeaderboardUI(string board) => Print("Leaderboard " + board, scores.Where(s => s.Key == board).Select(s => s.Value.ToString()));

        public void ShowAchievementsUI() => Print("Achievements", achievements.Select(a => $"{a.Key} {a.Value}"));

        static void Print(string title, IEnumerable<string> lines) => Console.WriteLine($"{title}: {(lines.Any() ? string.Join(", ", lines) : "none")}");
    }
}
