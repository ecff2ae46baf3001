using System;

using Foundation;
using CoreFoundation;
using UIKit;

namespace BrilaVan.Utils
{
    public class AskForRating
    {
        /// <summary>
        /// The ask for rating.
        /// </summary>
        private const string ASKED_FOR_RATING = "Asked For Rating";

        /// <summary>
        /// The number of launches.
        /// </summary>
        private const string NUMBER_OF_LAUNCHES = "Number Of Launches";

        /// <summary>
        /// The is asked for rating.
        /// </summary>
        private static bool askedForRating;

        /// <summary>
        /// The app store identifier.
        /// </summary>
        private static int _appStoreId;

        /// <summary>
        /// The name of the app.
        /// </summary>
        private static string _appName;

        /// <summary>
        /// The controller.
        /// </summary>
        private static UIViewController _controller;

        /// <summary>
        /// The STR URL.
        /// </summary>
        private const string STR_URL = "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id={0}&pageNumber=0&sortOrdering=1&type=Purple+Software";

        /// <summary>
        /// The info email.
        /// </summary>
        private const string infoEmail = "info@company.example";

        /// <summary>
        /// The alert.
        /// </summary>
        static UIAlertView alert = null;

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="appStoreId">App store identifier.</param>
        public static void ShowDialog(int appStoreId)
        {
            // Stored so OpenReviewInStore can build the store URL. ShowRatingDialog and the "yes"
            // button depend on a ShowDialog call having set it first.
            _appStoreId = appStoreId;

            // IntForKey returns 0 for a missing key, so the first launch counts from zero.
            nint prefCount = NSUserDefaults.StandardUserDefaults.IntForKey(NUMBER_OF_LAUNCHES);
            Boolean prefAsked = NSUserDefaults.StandardUserDefaults.BoolForKey(ASKED_FOR_RATING);

            // Once the asked flag is set, the count is never updated again and no prompt is shown.
            if (prefAsked == false)
            {
                // Once a device starts the app 10+ times (the launches counted and this one) - ask for ratings
                if (prefCount + 1 >= 10)
                {
                    // The key window's root controller presents the mail composer if the user
                    // picks the feedback button.
                    ShowFeedbackEmail(UIApplication.SharedApplication.KeyWindow.RootViewController);
                }
                else
                {
                    prefCount++;
                    NSUserDefaults.StandardUserDefaults.SetInt(prefCount, NUMBER_OF_LAUNCHES);
                }

                NSUserDefaults.StandardUserDefaults.Synchronize();
            }
        }

        /// <summary>
        /// Shows the feedback email.
        /// </summary>
        /// <param name="controller">Controller.</param>
        public static void ShowFeedbackEmail(UIViewController controller)
        {
            // The flag is saved before the alert appears. Dismissing the alert or quitting the app
            // still counts as asked.
            askedForRating = true;
            NSUserDefaults.StandardUserDefaults.SetBool(true, ASKED_FOR_RATING);
            NSUserDefaults.StandardUserDefaults.Synchronize();
            string msg = Locali.Say("ASK_FOR_RATING_MESSAGE", AppInfo.AppName);
            alert = new UIAlertView(Locali.Say("ASK_FOR_RATING_TITLE"), msg, null, Locali.Say("ASK_FOR_RATING_NO"), Locali.Say("ASK_FOR_RATING_YES"));
            EventHandler<UIButtonEventArgs> clicked = delegate (object sender, UIButtonEventArgs args)
            {
                // Index 0 is the cancel button, ASK_FOR_RATING_NO, and opens feedback mail. Any
                // other index opens the store review page.
                if (args.ButtonIndex == 0)
                {
                    DeviceIntegration.DoSimpleEmail(infoEmail, "Feedback for " + AppInfo.AppName, "", controller, false);
                }
                else
                {
                    OpenReviewInStore();
                }
                // The static field keeps the alert referenced while it is on screen. It is
                // released once a button is handled.
                alert.Dispose();
                alert = null;
            };
            alert.Clicked += clicked;
            alert.Show();
        }

        /// <summary>
        /// Shows the rating dialog.
        /// </summary>
        public static void ShowRatingDialog()
        {
            // remember that the user was asked
            NSUserDefaults.StandardUserDefaults.SetBool(true, ASKED_FOR_RATING);
            // This marks the user as asked, so a later ShowDialog never prompts.
            NSUserDefaults.StandardUserDefaults.Synchronize();
            OpenReviewInStore();
        }

        /// <summary>
        /// Saves the launches count.
        /// </summary>
        public static void SaveLaunchesCount()
        {
            // Counts one launch without prompting. Counting stops once the user has been asked.
            nint prefCount = NSUserDefaults.StandardUserDefaults.IntForKey(NUMBER_OF_LAUNCHES);
            Boolean prefAsked = NSUserDefaults.StandardUserDefaults.BoolForKey(ASKED_FOR_RATING);

            if (prefAsked == false)
            {
                prefCount++;
                NSUserDefaults.StandardUserDefaults.SetInt(prefCount, NUMBER_OF_LAUNCHES);
            }

            NSUserDefaults.StandardUserDefaults.Synchronize();
        }

        /// <summary>
        /// Opens the review in store.
        /// </summary>
        static void OpenReviewInStore()
        {
            // Example: id 123 gives "...viewContentsUserReviews?id=123&pageNumber=0...".
            var url = String.Format(STR_URL, _appStoreId);
            UIApplication.SharedApplication.OpenUrl(new NSUrl(url));
        }
    }
}
