using Foundation;
using UIKit;
using BrilaVan.Utils;
using FlurryAnalytics;

namespace BrilaVan.Utils.Analytics
{
    /// <summary>
    /// Flurry.
    /// </summary>
    public class Flurry
    {
        /// <summary>
        /// The segment key.
        /// </summary>
        private const string SegmentKey = "Segment";

        /// <summary>
        /// The name of the segment a.
        /// </summary>
        private const string SegmentAName = "Segment A";

        /// <summary>
        /// The name of the segment b.
        /// </summary>
        private const string SegmentBName = "Segment B";

        /// <summary>
        /// The in one session.
        /// </summary>
        private static bool inOneSession;

        /// <summary>
        /// The name of the session.
        /// </summary>
        private static string sessionName;

        /// <summary>
        /// The is session started.
        /// </summary>
        private static bool isSessionStarted = false;

        /// <summary>
        /// Startsession the specified key.
        /// </summary>
        /// <returns>The session.</returns>
        /// <param name="key">Key.</param>
        public static void StartSession(string key)
        {
            // Repeated calls start the agent only once per process. Nothing here resets the flag.
            if (!isSessionStarted)
            {
                // Calling StartSession with the API key for this application
                // starts the Flurry Agent session. Between calls to StartSession
                // and EndSession, the Agent will log and record the application's usage
                // information.

                AnalyticsManager.SharedInstance.StartSession(key);
                isSessionStarted = true;
            }
        }

        /// <summary>
        /// Logs the event.
        /// </summary>
        /// <param name="eventName">Event name.</param>
        public static void LogEvent(string eventName)
        {
            AnalyticsManager.SharedInstance.LogEvent(eventName);
        }

        /// <summary>
        /// Logs the event split test.
        /// </summary>
        /// <param name="eventName">Event name.</param>
        public static void LogEventSplitTest(string eventName)
        {
            // The first call in the process only sets the flag and logs nothing. Later calls log
            // the name prefixed with sessionName. A null prefix leaves just the event name.
            if (!inOneSession)
            {
                inOneSession = true;
            }
            else
            {
                AnalyticsManager.SharedInstance.LogEvent(sessionName + eventName);
            }
        }
    }
}
