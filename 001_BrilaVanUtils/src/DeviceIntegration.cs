/*
 * Static helpers that hand work to the device: phone calls, mail composition, opening websites,
 * calendar events, local notifications, a map type switch, a screen height check and playing
 * bundled sounds. Problems are reported with UIAlertView popups whose text comes from Locali.Say.
 * The shared alert, mail composer and audio player live in static fields while they are shown or
 * playing. Each alert's Clicked handler disposes whatever alert the shared field holds at that
 * moment and then sets the field to null. The composer built by DoSimpleEmail is disposed once
 * OnMailFinished has dismissed it.
 */
using System;
using UIKit;
using MessageUI;
using MapKit;
using AVFoundation;
using AssetsLibrary;
using CoreLocation;
using EventKitUI;
using EventKit;
using Foundation;
using CoreTelephony;
using CoreGraphics;

namespace BrilaVan.Utils
{
    /// <summary>
    /// Device integration.
    /// </summary>
    public class DeviceIntegration
    {
        /// <summary>
        /// Composer shared by DoEmail and DoSimpleEmail. Each call replaces it, and OnMailFinished
        /// disposes and clears it after the dismissal completes.
        /// </summary>
        private static MFMailComposeViewController mail;

        private static string tallMagic;

        /// <summary>
        /// Holds the player created by the latest PlaySound call; a new call replaces it.
        /// </summary>
        private static AVAudioPlayer player;

        /// <summary>
        /// The alert.
        /// </summary>
        static UIAlertView alert = null;

        /// <summary>
        /// Dials the number.
        /// </summary>
        /// <param name="number">Number.</param>
        public static void DialNumber(string number)
        {
            // The tel: scheme is checked before any dialling. If the system cannot open it, only
            // the unable-to-call alert is shown.
            if (UIApplication.SharedApplication.CanOpenUrl(new NSUrl("tel:" + number)))
            {
                var networkInfo = new CTTelephonyNetworkInfo();

                // No carrier, or a carrier without an ISO country code, counts as a connection
                // problem. The user is warned but can still choose Call. Close is the cancel
                // button at index 0 and Call is index 1, so only index 1 dials.
                if (networkInfo.SubscriberCellularProvider == null || networkInfo.SubscriberCellularProvider.IsoCountryCode == null)
                {
                    string title = Locali.Say("CONNECTION_PROBLEM_TITLE");
                    string content = Locali.Say("CONNECTION_PROBLEM_MESSAGE");

                    alert = new UIAlertView(title, content, null,
                                   Locali.Say("CLOSE"), Locali.Say("CALL"));
                    alert.Clicked += delegate(object sender, UIButtonEventArgs args)
                    {
                        if (args.ButtonIndex == 1)
                            UIApplication.SharedApplication.OpenUrl(new NSUrl("tel://" + number));
                        alert.Dispose();
                        alert = null;
                    };
                    alert.Show();
                }
                 else
                    UIApplication.SharedApplication.OpenUrl(new NSUrl("tel://" + number));
            }
            else
            {
                string title = Locali.Say("UNABLE_MAKE_PHONE_CALL_TITLE");
                string content = Locali.Say("TRY_AGAIN");

                alert = new UIAlertView(title, content, null, Locali.Say("OK"), null);
                alert.Clicked += delegate { alert.Dispose(); alert = null; };
                alert.Show();
            }
        }

        /// <summary>
        /// Does the email.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <param name="subject">Subject.</param>
        /// <param name="body">Body.</param>
        /// <param name="signature">Signature.</param>
        /// <param name="mailFinished">Mail finished.</param>
        /// <param name="vc">Vc.</param>
        public static void DoEmail(string email, string subject, string body, string signature, EventHandler<MFComposeResultEventArgs> mailFinished, UIViewController vc)
        {
            // When the device cannot send mail, an alert is shown instead of the composer and
            // mailFinished is never attached.
            if (MFMailComposeViewController.CanSendMail)
            {
                mail = new MFMailComposeViewController();
                mail.SetToRecipients(new string[] { email });
                mail.SetSubject(subject);
                mail.SetMessageBody(body, false);

                // Only the caller's handler is attached here. Dismissing and disposing the
                // composer opened by this method is left to that handler.
                mail.Finished += mailFinished;
                vc.PresentViewController(mail, true, null);
            }
            else
            {
                string title = Locali.Say("UNABLE_OPEN_MAIL_CLIENT_TITLE");
                string content = Locali.Say("UNABLE_OPEN_MAIL_CLIENT_MESSAGE");

                alert = new UIAlertView(title, content, null, Locali.Say("OK"), null);
                alert.Clicked += delegate { alert.Dispose(); alert = null; };
                alert.Show();
            }
        }

        /// <summary>
        /// Same as DoSimpleEmail, with the body sent as HTML.
        /// </summary>
        public static void DoSimpleHTMLEmail(string email, string subject, string body, UIViewController vc)
        {
            DoSimpleEmail(email, subject, body, vc, true);
        }

        /// <summary>
        /// Does the email.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <param name="subject">Subject.</param>
        /// <param name="body">Body.</param>
        /// <param name="vc">Vc.</param>
        public static void DoSimpleEmail(string email, string subject, string body, UIViewController vc, bool isHtml)
        {
            // isHtml decides whether SetMessageBody treats the body as HTML or as plain text.
            if (MFMailComposeViewController.CanSendMail)
            {
                mail = new MFMailComposeViewController();
                mail.SetToRecipients(new string[] { email });
                mail.SetSubject(subject);
                mail.SetMessageBody(body, isHtml);

                // The closure captures vc, so OnMailFinished dismisses the composer from the same
                // controller that presented it.
                EventHandler<MFComposeResultEventArgs> mailFinished = delegate(object sender, MFComposeResultEventArgs e)
                { 
                    OnMailFinished(vc, e);
                };

                mail.Finished += mailFinished;

                vc.PresentViewController(mail, true, null);
            }
            else
            {
                string title = Locali.Say("UNABLE_OPEN_MAIL_CLIENT_TITLE");
                string content = Locali.Say("UNABLE_OPEN_MAIL_CLIENT_MESSAGE");

                alert = new UIAlertView(title, content, null, Locali.Say("OK"), null);
                alert.Clicked += delegate { alert.Dispose(); alert = null; };
                alert.Show();
            }
        }

        static void OnMailFinished(UIViewController vc, MFComposeResultEventArgs e)
        {
            // The composer is disposed and the shared field cleared only in the completion
            // callback, after the animated dismissal. The failure alert below does not wait for
            // it.
            vc.DismissViewController(true, () =>
            {
                mail.Dispose();
                mail = null;
            });
            // Only the Failed result shows an alert; sent, saved and cancelled results end
            // silently.
            if (e.Result == MFMailComposeResult.Failed)
            {
                string title = Locali.Say("EMAIL_NOT_SENT_TITLE");

                alert = new UIAlertView(title, "", null, Locali.Say("OK"), null);
                alert.Clicked += delegate { alert.Dispose(); alert = null; };
                alert.Show();
            }
        }

        public static void GoToWebsite(string website)
        {
            UIApplication.SharedApplication.OpenUrl(new NSUrl(website));
        }

        public static void CreateCalendarEvent(
            DateTime startDate, DateTime endDate, string title, string location)
        {
            // The calendar event is created only after access is requested. The access callback is
            // moved to the main thread before any event or alert work.
            var eventStore = new EKEventStore();

            eventStore.RequestAccess(EKEntityType.Event, (bool granted, NSError e) => UIApplication.SharedApplication.BeginInvokeOnMainThread(() =>
            {
                if (granted)
                {
                    var newEvent = EKEvent.FromStore(eventStore);
                    newEvent.Title = title;
                    newEvent.Location = location;
                    newEvent.StartDate = (NSDate)startDate;
                    newEvent.EndDate = (NSDate)endDate;

                    // The event goes into the calendar the store uses by default for new events.
                    newEvent.Calendar = eventStore.DefaultCalendarForNewEvents;

                    NSError err;
                    // SaveEvent reports failure through its return value, and the error's
                    // localized description is shown in an alert.
                    if (!eventStore.SaveEvent(newEvent, EKSpan.ThisEvent, out err))
                        new UIAlertView(Locali.Say("PROBLEM"), err.LocalizedDescription, null, Locali.Say("CLOSE"), null).Show();
                }
                else
                {
                    string m = Locali.Say("EVENT_CALENDAR_PERMISSION_MESSAGE");
                    var alert = new UIAlertView(Locali.Say("PROBLEM"), m, null, Locali.Say("CLOSE"), null);
                    alert.Clicked += (obj, args) => alert.DismissWithClickedButtonIndex(0, true);
                    alert.Show();
                }
            }));          
        }

        /// <summary>
        /// Here alert is the text parameter, and it hides the static alert field. Any already
        /// scheduled notification whose UserInfo id equals id is cancelled first, so calling again
        /// with the same id replaces the earlier notification.
        /// </summary>
        public static void ScheduleLocalNotification(DateTime date, string alert, string id, string field_name)
        {
            foreach (UILocalNotification scheduled in UIApplication.SharedApplication.ScheduledLocalNotifications)
            {
                if (scheduled.UserInfo != null && scheduled.UserInfo["id"] != null && scheduled.UserInfo["id"].ToString() == id)
                    UIApplication.SharedApplication.CancelLocalNotification(scheduled);
            }

            UILocalNotification notification = new UILocalNotification();
            notification.FireDate = (NSDate)date;
            notification.TimeZone = new NSTimeZone();
            // The title and body come from localized templates filled with field_name and the
            // alert text.
            notification.AlertTitle = Locali.Say("TIMER_NAME", field_name);
            notification.AlertAction = Locali.Say("DEFAULT_ALERT_ACTION");
            notification.AlertBody = Locali.Say("TIMER_LITERAL", alert);
            notification.SoundName = UILocalNotification.DefaultSoundName;
            notification.HasAction = true;
            // tick.aif from the app bundle replaces the default sound name set just above.
            notification.SoundName = "tick.aif";
            // Storing id in UserInfo is what lets a later call find this notification and cancel
            // it.
            NSMutableDictionary dict = new NSMutableDictionary();
            dict.Add(new NSString("id"), new NSString(id));
            notification.UserInfo = dict;

            UIApplication.SharedApplication.ScheduleLocalNotification(notification);
        }

        /// <summary>
        /// Adds a two-segment Standard/Satellite switch. It is centred horizontally and its bottom
        /// sits 80 points above the map's bottom edge. Segment 0 selects Standard and any other
        /// segment selects Satellite.
        /// </summary>
        public static void CreateMapSegmentedControl(MKMapView mapView)
        {
            var segmentedControl = new UISegmentedControl(new string[] { Locali.Say("STD"), Locali.Say("SAT") });
            segmentedControl.SelectedSegment = 0;

            segmentedControl.TintColor = UIColor.FromRGB(240, 240, 240);
            segmentedControl.BackgroundColor = UIColor.FromRGB(50, 50, 50);
            segmentedControl.Frame = new CGRect(segmentedControl.Frame.X, segmentedControl.Frame.Y, 132, 29);
            segmentedControl.AutosizesSubviews = true;

            segmentedControl.ValueChanged += delegate (object sender, EventArgs args)
            {
                if (segmentedControl.SelectedSegment == 0)
                {
                    mapView.MapType = MKMapType.Standard;
                }
                else
                {
                    mapView.MapType = MKMapType.Satellite;
                }

                // Brings the control back in front of the map's other subviews after each change.
                mapView.BringSubviewToFront(segmentedControl);
            };

            mapView.AddSubview(segmentedControl);
            // Autoresizing-mask constraints are turned off so that the two anchor constraints
            // below can place the control.
            segmentedControl.TranslatesAutoresizingMaskIntoConstraints = false;
            segmentedControl.CenterXAnchor.ConstraintEqualTo(mapView.CenterXAnchor).Active = true;
            segmentedControl.BottomAnchor.ConstraintEqualTo(mapView.BottomAnchor, -80).Active = true;
        }

        /// <summary>
        /// Compares the main screen's bounds height with exactly 568 points. Any other height,
        /// taller or shorter, gives false.
        /// </summary>
        public static bool IsTall
        {
            get
            {
                nfloat height = UIScreen.MainScreen.Bounds.Height;
                return height == 568;
            }
        }

        public static void PlaySound(string fileName)
        {
            // Every .aif is removed from the name and the file is then looked up as an aif
            // resource in the main bundle, so "tick" and "tick.aif" both load tick.aif.
            string sound = fileName.Replace(".aif", "");
            NSUrl url = NSBundle.MainBundle.GetUrlForResource(sound, "aif");

            NSError e;
            player = AVAudioPlayer.FromUrl(url, out e);
            // If no player can be created from the URL, the method returns without playing
            // anything.
            if (player == null)
                return;
            player.PrepareToPlay();

            player.Play();
        }

        private static void callback(EKEvent currentEvent, ref bool stop)
        {
        }
    }
}
