// Stand-in for the Unity engine's Social API (the local user signs in; scores are kept per
// leaderboard and the boards are printed), its Analytics (a custom event is printed with its
// values) and the Serialization namespace. No server is reached.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }

        static LocalUser user = new LocalUser();
        static readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();

        public static ILocalUser localUser { get { return user; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!scores.ContainsKey(board)) scores[board] = new List<long>();
            scores[board].Add(score);
            callback?.Invoke(true);
        }

        public static void ShowLeaderboardUI()
        {
            foreach (var board in scores.Keys) printBoard(board);
        }

        internal static void printBoard(string board)
        {
            var kept = scores.TryGetValue(board, out var list) ? list.OrderByDescending(s => s) : Enumerable.Empty<long>();
            Console.WriteLine("leaderboard " + board + ": " + string.Join(", ", kept));
        }

        internal static void reset()
        {
            user = new LocalUser();
            scores.Clear();
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("analytics " + customEventName + ": " + string.Join(", ", eventData.Select(e => e.Key + "=" + e.Value)));
            // This stub always returns Ok after printing the event, while Unity's Analytics sends
            // it and can return other results.
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// This stub drops the old name, while Unity's serializer uses it to load data saved under
        /// the field's former name.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
