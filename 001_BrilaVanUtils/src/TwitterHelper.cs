/*
 * Opens the iOS Twitter compose sheet with prefilled text, a link and optionally a bundled image.
 * The presenting controller dismisses the sheet when it completes, and nothing happens when
 * tweeting is unavailable. PublicTimeline shows the loading indicator and fetches a JSON search
 * for a fixed hashtag. On the main thread it writes the text of each result into a text view, then
 * hides the indicator.
 */
using System;

using Foundation;
using UIKit;
using Twitter;

namespace BrilaVan.Utils 
{ 
	public class TwitterHelper
	{
		public TwitterHelper()
		{
		}

		public static void ComposeSimpleTweet(UITextView display, UIViewController vc, string text)
		{
			if(TWTweetComposeViewController.CanSendTweet) 
			{ 
                TWTweetComposeViewController tweetSheet = new TWTweetComposeViewController ();
                tweetSheet.SetInitialText (text);
                tweetSheet.AddUrl(NSUrl.FromString("http://www.company.example"));
                // The sheet is dismissed from vc whatever the result, sent or cancelled.
                tweetSheet.SetCompletionHandler(delegate(TWTweetComposeViewControllerResult r) {
                    vc.DismissViewController(true, null);
                });
                vc.PresentViewController(tweetSheet, true, null);			
			}
		}

		public static void ComposeSimpleTweet(UIViewController vc, string text)
		{
			// Passes null for the text view.
			ComposeSimpleTweet(null, vc, text);
		}	

        public static void ComposeTweet(UIViewController vc, string text, string link, string imageName)
        {
			if(TWTweetComposeViewController.CanSendTweet) 
			{ 
                TWTweetComposeViewController tweetSheet = new TWTweetComposeViewController ();
                tweetSheet.SetInitialText (text);
                tweetSheet.AddUrl(NSUrl.FromString(link));
                // imageName is looked up in the app bundle.
                tweetSheet.AddImage(UIImage.FromBundle(imageName));
                tweetSheet.SetCompletionHandler(delegate(TWTweetComposeViewControllerResult r) {
                    vc.DismissViewController(true, null);
                });
                vc.PresentViewController(tweetSheet, true, null);			
			}
        }	

        public static void PublicTimeline(UITextView display, UIView view)
		{
			// Empty text makes Indicator use its localized loading text; the network indicator is
			// turned on as well.
			Indicator.Show("", "Loading Timeline", view); 

			var url = "http://search.twitter.com/search.json?q=%23BrilaVan&rpp=40&result_type=recent";
			var request = new TWRequest(new NSUrl(url), null, TWRequestMethod.Get);

			// The response handler may run off the main thread, so all UI work is posted through
			// view.InvokeOnMainThread.
			request.PerformRequest((NSData nsdata, NSHttpUrlResponse urlresponse, NSError error) =>
			{
				// An error, missing data, a missing response or a status other than 200 only hides
				// the indicator and leaves the text view unchanged.
				if (error != null || nsdata == null || urlresponse == null || urlresponse.StatusCode != 200)
				{
					view.InvokeOnMainThread(delegate { Indicator.Hide(); });
					return;
				}

                view.InvokeOnMainThread(delegate { 
                    NSError jsonError;
                    // A parse failure or a root that is not a dictionary gives null here, and that
                    // ends in an empty text view.
                    var jsonDictionary = NSJsonSerialization.Deserialize(nsdata, NSJsonReadingOptions.MutableContainers, out jsonError) as NSDictionary;
                    NSArray results = jsonDictionary == null ? null : jsonDictionary["results"] as NSArray;
                    string output = "";

                    if (results != null)
                    {
                        // Each result with a text value adds that text and then two line breaks,
                        // and results without one are skipped. For example, results "a" and "b"
                        // give "a", two breaks, "b", two breaks.
                        for (nuint i = 0; i < results.Count; i++)
                        { 
                            var result = results.GetItem<NSDictionary>(i);
                            if (result != null && result["text"] != null)
                                output += result["text"] + "\n\n";
                        }
                    }
                    // Replaces the whole text, with an empty string when nothing was parsed.
                    display.Text = output;
                    display.LinkTextAttributes = new UIStringAttributes { ForegroundColor = UIColor.FromRGB(31, 149, 214) };
                    Indicator.Hide(); 
                });
			}); 
		}
	}
}
