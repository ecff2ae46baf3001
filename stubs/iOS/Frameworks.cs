// Stand-ins for the other iOS frameworks that BrilaVan names (Xamarin.iOS), which .NET on Linux does not
// have: only the members that BrilaVan, its example and its tests call; a namespace of which nothing is
// called holds one empty type. What a person would see is one line on standard output; a person's answer
// (a permission, a sheet's result) is the next line of standard input.
using System;
using System.Net.Http;
using System.Threading;
using CoreGraphics;
using Foundation;
using UIKit;

namespace CoreGraphics
{
	public struct CGRect
	{
		public static readonly CGRect Empty = new CGRect();

		public CGRect(nfloat x, nfloat y, nfloat width, nfloat height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public nfloat X { get; }
		public nfloat Y { get; }
		public nfloat Width { get; }
		public nfloat Height { get; }
	}

	public class CGColor
	{
		public CGColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
		}
	}
}

namespace CoreAnimation
{
	public class CALayer : NSObject
	{
		public nfloat CornerRadius { get; set; }
		public bool MasksToBounds { get; set; }
		public CGColor BorderColor { get; set; }
		public nfloat BorderWidth { get; set; }
	}
}

namespace CoreFoundation
{
	public class CFRunLoop
	{
	}
}

namespace ObjCRuntime
{
	public static class Runtime
	{
	}
}

namespace AssetsLibrary
{
	public class ALAssetsLibrary
	{
	}
}

namespace EventKitUI
{
	public class EKEventEditViewController
	{
	}
}

namespace CoreLocation
{
	public class CLLocationManager : NSObject
	{
	}
}

namespace SystemConfiguration
{
	public class NetworkReachability : NSObject
	{
	}

	public enum NetworkReachabilityFlags
	{
	}
}

namespace StoreKit
{
	public class SKPaymentTransaction : NSObject
	{
	}
}

namespace CoreTelephony
{
	public class CTCarrier : NSObject
	{
		public string IsoCountryCode { get; set; }
	}

	public class CTTelephonyNetworkInfo : NSObject
	{
		static CTCarrier carrier = new CTCarrier { IsoCountryCode = "us" };

		/// <summary>
		/// The SIM's carrier; null where the device has no SIM (a test may set it).
		/// </summary>
		public CTCarrier SubscriberCellularProvider
		{
			get { return carrier; }
			set { carrier = value; }
		}
	}
}

namespace MapKit
{
	public enum MKMapType
	{
		Standard,
		Satellite,
		Hybrid
	}

	public class MKMapView : UIView
	{
		MKMapType mapType;

		public MKMapType MapType
		{
			get { return mapType; }
			set
			{
				mapType = value;
				Device.Show("map type: " + value);
			}
		}
	}
}

namespace AVFoundation
{
	public class AVAudioPlayer : NSObject
	{
		NSUrl url;

		public static AVAudioPlayer FromUrl(NSUrl url, out NSError error)
		{
			error = null;
			if (url != null)
				return new AVAudioPlayer { url = url };
			error = new NSError("no sound file");
			return null;
		}

		public bool PrepareToPlay()
		{
			return true;
		}

		public bool Play()
		{
			Device.Show("sound: " + System.IO.Path.GetFileName(new Uri(url.AbsoluteString).LocalPath));
			return true;
		}
	}
}

namespace EventKit
{
	public enum EKEntityType
	{
		Event,
		Reminder
	}

	public enum EKSpan
	{
		ThisEvent,
		FutureEvents
	}

	public class EKCalendar : NSObject
	{
		public string Title { get; set; }
	}

	public class EKEvent : NSObject
	{
		public string Title { get; set; }
		public string Location { get; set; }
		public NSDate StartDate { get; set; }
		public NSDate EndDate { get; set; }
		public EKCalendar Calendar { get; set; }

		public static EKEvent FromStore(EKEventStore eventStore)
		{
			return new EKEvent();
		}
	}

	public class EKEventStore : NSObject
	{
		public EKCalendar DefaultCalendarForNewEvents { get; } = new EKCalendar { Title = "Calendar" };

		/// <summary>
		/// The person answers the permission prompt from the next input line: 1 allows. As on iOS, the completion
		/// runs on a worker thread.
		/// </summary>
		public void RequestAccess(EKEntityType entityType, Action<bool, NSError> completion)
		{
			Device.Show("permission: calendar | [0 Don't Allow] [1 OK]");
			var granted = Device.Answer() == "1";
			ThreadPool.QueueUserWorkItem(state => completion(granted, null));
		}

		public bool SaveEvent(EKEvent theEvent, EKSpan span, out NSError error)
		{
			error = null;
			if (theEvent.EndDate.Value < theEvent.StartDate.Value)
			{
				error = new NSError("The event ends before it starts.");
				return false;
			}
			Device.Show(string.Format("calendar event saved: {0} | {1} | {2} - {3} | {4}", theEvent.Title, theEvent.Location, theEvent.StartDate, theEvent.EndDate, theEvent.Calendar?.Title));
			return true;
		}
	}
}

namespace MessageUI
{
	public enum MFMailComposeResult
	{
		Cancelled,
		Saved,
		Sent,
		Failed
	}

	public class MFComposeResultEventArgs : EventArgs
	{
		public MFComposeResultEventArgs(MFMailComposeResult result)
		{
			Result = result;
		}

		public MFMailComposeResult Result { get; }
	}

	/// <summary>
	/// Shown, it writes the draft and takes its result (Cancelled, Saved, Sent, Failed) from the next input line.
	/// </summary>
	public class MFMailComposeViewController : UIViewController
	{
		string[] recipients;
		string subject, body;
		bool isHtml;

		/// <summary>
		/// Whether the device has a mail account (a test may set it).
		/// </summary>
		public static bool CanSendMail { get; set; } = true;

		public event EventHandler<MFComposeResultEventArgs> Finished;

		public void SetToRecipients(string[] recipients)
		{
			this.recipients = recipients;
		}

		public void SetSubject(string subject)
		{
			this.subject = subject;
		}

		public void SetMessageBody(string body, bool isHtml)
		{
			this.body = body;
			this.isHtml = isHtml;
		}

		internal override void Appear()
		{
			Device.Show(string.Format("mail draft: to {0} | {1} | {2}{3}", string.Join(", ", recipients), subject, body, isHtml ? " | HTML" : ""));
			if (Enum.TryParse(Device.Answer(), out MFMailComposeResult result))
				Finished?.Invoke(this, new MFComposeResultEventArgs(result));
		}
	}
}

namespace Twitter
{
	public enum TWTweetComposeViewControllerResult
	{
		Cancelled,
		Done
	}

	public enum TWRequestMethod
	{
		Get,
		Post,
		Delete
	}

	/// <summary>
	/// Shown, it writes the tweet and takes its result (Cancelled, Done) from the next input line.
	/// </summary>
	public class TWTweetComposeViewController : UIViewController
	{
		string text, url, image;
		Action<TWTweetComposeViewControllerResult> completion;

		/// <summary>
		/// Whether the device has a Twitter account (a test may set it).
		/// </summary>
		public static bool CanSendTweet { get; set; } = true;

		public bool SetInitialText(string text)
		{
			this.text = text;
			return true;
		}

		public bool AddUrl(NSUrl url)
		{
			this.url = url?.AbsoluteString;
			return url != null;
		}

		public bool AddImage(UIImage image)
		{
			this.image = image?.Name;
			return image != null;
		}

		public void SetCompletionHandler(Action<TWTweetComposeViewControllerResult> completionHandler)
		{
			completion = completionHandler;
		}

		internal override void Appear()
		{
			Device.Show(string.Format("tweet sheet: {0} | {1}{2}", text, url, image == null ? "" : " | image " + image));
			if (Enum.TryParse(Device.Answer(), out TWTweetComposeViewControllerResult result))
				completion?.Invoke(result);
		}
	}

	/// <summary>
	/// PerformRequest sends the request over HTTP on a worker thread and hands the answer to the handler there.
	/// </summary>
	public class TWRequest : NSObject
	{
		static readonly HttpClient client = new HttpClient();
		readonly NSUrl url;

		public TWRequest(NSUrl url, NSDictionary parameters, TWRequestMethod requestMethod)
		{
			this.url = url;
		}

		public void PerformRequest(Action<NSData, NSHttpUrlResponse, NSError> handler)
		{
			ThreadPool.QueueUserWorkItem(state =>
			{
				HttpResponseMessage response;
				try
				{
					response = client.Send(new HttpRequestMessage(HttpMethod.Get, url.AbsoluteString));
				}
				catch (HttpRequestException e)
				{
					handler(null, null, new NSError(e.Message));
					return;
				}
				var data = new NSData { Bytes = response.Content.ReadAsByteArrayAsync().Result };
				handler(data, new NSHttpUrlResponse { StatusCode = (nint)response.StatusCode }, null);
			});
		}
	}
}
