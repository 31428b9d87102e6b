/*
 * Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): no analytics service is reached here,
 * so each event is written to the console.
 */
using System;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Start, Complete }

    public static class GameAnalytics
    {
        public static void Initialize() => Console.WriteLine("GameAnalytics initialized");

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01) =>
            Console.WriteLine("GameAnalytics progression " + progressionStatus + " " + progression01);

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score) =>
            Console.WriteLine("GameAnalytics progression " + progressionStatus + " " + progression01 + " score " + score);
    }
}
