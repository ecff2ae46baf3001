// Stand-in for iOS's UIKit (Xamarin.iOS), which .NET on Linux does not have: only the members that
// BrilaVan, its example and its tests call. The device is an iPhone with a 320x568 screen; what a person
// would see is one line on standard output, and a person's answer the next line of standard input.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	/// <summary>
	/// Each member here is a static or plain field of the stub, so whatever one test sets stays set
	/// for the tests after it.
	/// </summary>
	public class UIApplication : NSObject
	{
		public static UIApplication SharedApplication { get; } = new UIApplication();
		readonly List<UILocalNotification> notifications = new List<UILocalNotification>();
		bool networkActivityIndicatorVisible;

		public UIWindow KeyWindow { get; internal set; }

		/// <summary>
		/// UIKit may only be called on the main thread.
		/// </summary>
		public static void EnsureUIThread()
		{
			if (!NSRunLoop.Main.IsMainThread)
				throw new UIKitThreadAccessException();
		}

		public bool NetworkActivityIndicatorVisible
		{
			get { return networkActivityIndicatorVisible; }
			set
			{
				if (value != networkActivityIndicatorVisible)
					Device.Show("network activity indicator: " + (value ? "on" : "off"));
				networkActivityIndicatorVisible = value;
			}
		}

		/// <summary>
		/// Only an iPhone opens tel: URLs.
		/// </summary>
		public bool CanOpenUrl(NSUrl url)
		{
			// The stub decides by the URL's scheme and the device model alone: only a tel: URL on
			// a model other than "iPhone" gives false. UIKit instead asks whether an installed app
			// handles the URL.
			return !url.AbsoluteString.StartsWith("tel:") || UIDevice.CurrentDevice.Model == "iPhone";
		}

		public bool OpenUrl(NSUrl url)
		{
			// The stub only writes the URL and always returns true; UIKit hands the URL to another
			// app and can fail.
			Device.Show("opened: " + url);
			return true;
		}

		public UILocalNotification[] ScheduledLocalNotifications => notifications.ToArray();

		public void ScheduleLocalNotification(UILocalNotification notification)
		{
			notifications.Add(notification);
			Device.Show("notification scheduled: " + notification);
		}

		public void CancelLocalNotification(UILocalNotification notification)
		{
			notifications.Remove(notification);
			Device.Show("notification cancelled: " + notification);
		}
	}

	public class UIDevice : NSObject
	{
		public static UIDevice CurrentDevice { get; } = new UIDevice();
		/// <summary>
		/// Model and SystemVersion can be set here so a test can act as another device; in UIKit
		/// both are read-only and come from the hardware.
		/// </summary>
		public string Model { get; set; } = "iPhone";
		public string SystemVersion { get; set; } = "9.3";
	}

	public class UIScreen : NSObject
	{
		public static UIScreen MainScreen { get; } = new UIScreen();
		/// <summary>
		/// Bounds can be set here so a test can try another screen size; UIKit's main screen bounds
		/// are read-only.
		/// </summary>
		public CGRect Bounds { get; set; } = new CGRect(0, 0, 320, 568);
	}

	public class UIColor : NSObject
	{
		public static readonly UIColor Black = new UIColor(0f, 0f, 0f, 1f);
		public static readonly UIColor LightGray = new UIColor(2f / 3f, 2f / 3f, 2f / 3f, 1f);
		readonly nfloat red, green, blue, alpha;

		public UIColor(nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
			this.red = red;
			this.green = green;
			this.blue = blue;
			this.alpha = alpha;
		}

		public static UIColor FromRGB(int red, int green, int blue)
		{
			return new UIColor(red / 255f, green / 255f, blue / 255f, 1f);
		}

		public override string ToString()
		{
			return string.Format("UIColor({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", red, green, blue, alpha);
		}
	}

	public class UIFont : NSObject
	{
		public static UIFont BoldSystemFontOfSize(nfloat size)
		{
			// The size is ignored and a blank font comes back, unlike UIKit, which returns the
			// bold system font at that size.
			return new UIFont();
		}
	}

	public class UIImage : NSObject
	{
		/// <summary>
		/// The bundle's image of that name, or null where there is none.
		/// </summary>
		public static UIImage FromBundle(string name)
		{
			return NSBundle.MainBundle.GetUrlForResource(System.IO.Path.GetFileNameWithoutExtension(name), System.IO.Path.GetExtension(name).TrimStart('.')) == null ? null : new UIImage { Name = name };
		}

		internal string Name;
	}

	public class UIStringAttributes : NSObject
	{
		public UIColor ForegroundColor { get; set; }
	}

	public struct UIEdgeInsets
	{
		public nfloat Top, Left, Bottom, Right;

		public UIEdgeInsets(nfloat top, nfloat left, nfloat bottom, nfloat right)
		{
			Top = top;
			Left = left;
			Bottom = bottom;
			Right = right;
		}
	}

	public class UIKitThreadAccessException : Exception
	{
		public UIKitThreadAccessException() : base("UIKit was called off the main thread")
		{
		}
	}

	public class NSLayoutConstraint : NSObject
	{
		readonly NSLayoutAnchor first, second;
		readonly nfloat constant;
		bool active;

		internal NSLayoutConstraint(NSLayoutAnchor first, NSLayoutAnchor second, nfloat constant)
		{
			this.first = first;
			this.second = second;
			this.constant = constant;
		}

		/// <summary>
		/// Activating moves the first view so that its anchor stands at the second's plus the constant. A view
		/// that still translates its autoresizing mask into constraints is held at its frame: the two conflict,
		/// and the new constraint gives way.
		/// </summary>
		public bool Active
		{
			get { return active; }
			set
			{
				active = value;
				var view = first.View;
				if (!value || view.TranslatesAutoresizingMaskIntoConstraints)
					return;
				var other = second.View == view.Superview ? new CGRect(0, 0, view.Superview.Frame.Width, view.Superview.Frame.Height) : second.View.Frame;
				// The frame moves at once when the constraint is activated; UIKit leaves frames to
				// its next layout pass.
				view.Frame = first.Place(view.Frame, second.Position(other) + constant);
			}
		}
	}

	/// <summary>
	/// A view's horizontal centre or its bottom.
	/// </summary>
	public class NSLayoutAnchor : NSObject
	{
		internal readonly UIView View;
		readonly bool centerX;

		internal NSLayoutAnchor(UIView view, bool centerX)
		{
			View = view;
			this.centerX = centerX;
		}

		internal nfloat Position(CGRect frame)
		{
			return centerX ? frame.X + frame.Width / 2 : frame.Y + frame.Height;
		}

		internal CGRect Place(CGRect frame, nfloat position)
		{
			return centerX ? new CGRect(position - frame.Width / 2, frame.Y, frame.Width, frame.Height) : new CGRect(frame.X, position - frame.Height, frame.Width, frame.Height);
		}

		public NSLayoutConstraint ConstraintEqualTo(NSLayoutAnchor anchor, nfloat constant = default)
		{
			return new NSLayoutConstraint(this, anchor, constant);
		}
	}

	public class UIView : NSObject
	{
		readonly List<UIView> subviews = new List<UIView>();

		public UIView() : this(CGRect.Empty)
		{
		}

		public UIView(CGRect frame)
		{
			Frame = frame;
		}

		public CGRect Frame { get; set; }
		public UIColor BackgroundColor { get; set; }
		public UIColor TintColor { get; set; }
		public bool AutosizesSubviews { get; set; }
		public bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;
		public CALayer Layer { get; } = new CALayer();
		public UIView Superview { get; private set; }
		public UIView[] Subviews => subviews.ToArray();
		public NSLayoutAnchor CenterXAnchor => new NSLayoutAnchor(this, true);
		public NSLayoutAnchor BottomAnchor => new NSLayoutAnchor(this, false);

		public void AddSubview(UIView view)
		{
			view.RemoveFromSuperview();
			view.Superview = this;
			subviews.Add(view);
		}

		public void RemoveFromSuperview()
		{
			Superview?.subviews.Remove(this);
			Superview = null;
		}

		public void BringSubviewToFront(UIView view)
		{
			if (subviews.Remove(view))
				subviews.Add(view);
		}

		/// <summary>
		/// Nothing in this stub ever calls Draw, whereas in UIKit SetNeedsDisplay leads to a later
		/// Draw.
		/// </summary>
		public virtual void SetNeedsDisplay()
		{
		}

		public void SetNeedsLayout()
		{
		}

		public virtual void LayoutSubviews()
		{
		}

		public virtual void Draw(CGRect rect)
		{
		}
	}

	public class UIWindow : UIView
	{
		UIViewController rootViewController;

		public UIWindow(CGRect frame) : base(frame)
		{
		}

		public UIViewController RootViewController
		{
			get { return rootViewController; }
			set
			{
				rootViewController = value;
				value.Appear();
			}
		}

		public void MakeKeyAndVisible()
		{
			UIApplication.SharedApplication.KeyWindow = this;
			NSRunLoop.Main.Start();
		}
	}

	public class UILabel : UIView
	{
		public string Text { get; set; }
		public UIFont Font { get; set; }
	}

	public class UIImageView : UIView
	{
		public UIImage Image { get; set; }
	}

	public class UITextView : UIView
	{
		string text;

		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				Device.Show("text view: " + value);
			}
		}

		public UIStringAttributes LinkTextAttributes { get; set; }
	}

	public class UIActivityIndicatorView : UIView
	{
		public UIActivityIndicatorViewStyle ActivityIndicatorViewStyle { get; set; }

		public void StartAnimating()
		{
		}
	}

	public enum UIActivityIndicatorViewStyle
	{
		WhiteLarge,
		White,
		Gray
	}

	public class UITouch : NSObject
	{
	}

	public class UIEvent : NSObject
	{
	}

	public enum UIControlState
	{
		Normal = 0,
		Disabled = 2
	}

	public enum UIControlEvent
	{
		ValueChanged = 1 << 12
	}

	public class UIControl : UIView
	{
		public virtual bool Enabled { get; set; } = true;

		public event EventHandler ValueChanged;

		public virtual void EndTracking(UITouch uitouch, UIEvent uievent)
		{
		}

		public void SendActionForControlEvents(UIControlEvent events)
		{
			if (events == UIControlEvent.ValueChanged)
				ValueChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	public class UIButton : UIControl
	{
		readonly Dictionary<UIControlState, string> titles = new Dictionary<UIControlState, string>();

		public void SetTitle(string title, UIControlState forState)
		{
			titles[forState] = title;
		}

		public string Title(UIControlState state)
		{
			return titles.TryGetValue(state, out var title) ? title : null;
		}

		public void SetTitleColor(UIColor color, UIControlState forState)
		{
		}
	}

	public class UISegmentedControl : UIControl
	{
		public UISegmentedControl(string[] items)
		{
		}

		public nint SelectedSegment { get; set; }
	}

	public class UIButtonEventArgs : EventArgs
	{
		public UIButtonEventArgs(nint buttonIndex)
		{
			ButtonIndex = buttonIndex;
		}

		public nint ButtonIndex { get; }
	}

	/// <summary>
	/// Show writes the alert, then takes the button's index from the next input line; none there, no answer.
	/// </summary>
	public class UIAlertView : UIView
	{
		readonly string title, message;
		readonly List<string> buttons = new List<string>();

		public UIAlertView(string title, string message, object del, string cancelButtonTitle, params string[] otherButtons)
		{
			this.title = title;
			this.message = message;
			buttons.Add(cancelButtonTitle);
			buttons.AddRange((otherButtons ?? new string[0]).Where(button => button != null));
		}

		public event EventHandler<UIButtonEventArgs> Clicked;

		/// <summary>
		/// The cancel title is always kept at index 0, even when it is null, so this is fixed at 0;
		/// UIKit gives -1 where there is no cancel button.
		/// </summary>
		public nint CancelButtonIndex => 0;

		public void Show()
		{
			UIApplication.EnsureUIThread();
			Device.Show(string.Format("alert: {0} | {1} | {2}", title, message, string.Join(" ", buttons.Select((button, index) => "[" + index + " " + button + "]"))));
			// Clicked fires inside Show, before it returns, from the answer already on the input.
			// UIKit's Show returns at once, and Clicked comes later when the person taps.
			if (nint.TryParse(Device.Answer(), out var index) && index >= 0 && index < buttons.Count)
				Clicked?.Invoke(this, new UIButtonEventArgs(index));
		}

		public void DismissWithClickedButtonIndex(nint index, bool animated)
		{
		}
	}

	public class UILocalNotification : NSObject
	{
		public const string DefaultSoundName = "UILocalNotificationDefaultSoundName";
		public NSDate FireDate { get; set; }
		public NSTimeZone TimeZone { get; set; }
		public string AlertTitle { get; set; }
		public string AlertAction { get; set; }
		public string AlertBody { get; set; }
		public string SoundName { get; set; }
		public bool HasAction { get; set; }
		public NSDictionary UserInfo { get; set; }

		public override string ToString()
		{
			return string.Format("{0} | {1} | {2} | at {3} | sound {4} | id {5}", AlertTitle, AlertBody, AlertAction, FireDate, SoundName, UserInfo?["id"]);
		}
	}

	public class UIViewController : NSObject
	{
		UIView view;

		public UIView View
		{
			get
			{
				if (view == null)
				{
					LoadView();
					ViewDidLoad();
				}
				return view;
			}
			set { view = value; }
		}

		public string Title { get; set; }
		public UIViewController PresentedViewController { get; private set; }

		public virtual void LoadView()
		{
			View = new UIView(UIScreen.MainScreen.Bounds);
		}

		public virtual void ViewDidLoad()
		{
		}

		public virtual void ViewWillAppear(bool animated)
		{
		}

		/// <summary>
		/// The controller comes on screen: its view loads and it appears.
		/// </summary>
		internal virtual void Appear()
		{
			GC.KeepAlive(View);
			ViewWillAppear(false);
		}

		public void PresentViewController(UIViewController viewControllerToPresent, bool animated, Action completionHandler)
		{
			PresentedViewController = viewControllerToPresent;
			viewControllerToPresent.Appear();
			// The completion handler runs at once, with no animation; UIKit runs it after the
			// presentation finishes.
			completionHandler?.Invoke();
		}

		public void DismissViewController(bool animated, Action completionHandler)
		{
			PresentedViewController = null;
			completionHandler?.Invoke();
		}
	}

	public class UINavigationBar : UIView
	{
	}

	public class UINavigationController : UIViewController
	{
		readonly List<UIViewController> viewControllers = new List<UIViewController>();

		public UINavigationController(UIViewController rootViewController)
		{
			viewControllers.Add(rootViewController);
		}

		public UINavigationBar NavigationBar { get; } = new UINavigationBar();
		public UIViewController TopViewController => viewControllers.Last();

		internal override void Appear()
		{
			base.Appear();
			TopViewController.Appear();
		}

		public void PushViewController(UIViewController viewController, bool animated)
		{
			viewControllers.Add(viewController);
			Device.Show("pushed: " + viewController.Title);
			viewController.Appear();
		}
	}

	public enum UITableViewStyle
	{
		Plain,
		Grouped
	}

	public enum UITableViewCellStyle
	{
		Default
	}

	public enum UITableViewCellAccessory
	{
		None,
		DisclosureIndicator,
		DetailDisclosureButton,
		Checkmark
	}

	public class UITableViewCell : UIView
	{
		UITableViewCellAccessory accessory;

		public UITableViewCell(UITableViewCellStyle style, NSString reuseIdentifier)
		{
			ReuseIdentifier = reuseIdentifier;
			AddSubview(ContentView);
			ContentView.AddSubview(TextLabel);
			ContentView.AddSubview(ImageView);
		}

		public NSString ReuseIdentifier { get; }
		public UIView ContentView { get; } = new UIView();
		public UILabel TextLabel { get; } = new UILabel();
		public UIImageView ImageView { get; } = new UIImageView();

		public UITableViewCellAccessory Accessory
		{
			get { return accessory; }
			set
			{
				accessory = value;
				if (Superview != null)
					Device.Show("row " + this + ": " + value);
			}
		}

		/// <summary>
		/// What the row shows: its text and its buttons' titles.
		/// </summary>
		public override string ToString()
		{
			var parts = new[] { TextLabel.Text }.Concat(ContentView.Subviews.OfType<UIButton>().Select(button => "[" + button.Title(UIControlState.Normal) + "]"));
			return string.Join(" ", parts.Where(part => !string.IsNullOrEmpty(part)));
		}
	}

	/// <summary>
	/// Gives the table its rows.
	/// </summary>
	public abstract class UITableViewSource : NSObject
	{
		public abstract nint NumberOfSections(UITableView tableView);
		public abstract nint RowsInSection(UITableView tableview, nint section);
		public abstract UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath);
	}

	/// <summary>
	/// Its cells lie in a wrapper view inside the table, as on iOS 7 and later. ReloadData draws the rows at the
	/// main loop's next turn, each a line on standard output.
	/// </summary>
	public class UITableView : UIView
	{
		readonly UIView wrapper = new UIView();
		readonly Dictionary<string, UITableViewCell> shown = new Dictionary<string, UITableViewCell>();
		readonly List<UITableViewCell> reusable = new List<UITableViewCell>();
		bool reloading;

		public UITableView(CGRect bounds, UITableViewStyle style) : base(bounds)
		{
			AddSubview(wrapper);
		}

		public UITableViewSource Source { get; set; }
		public UIEdgeInsets ContentInset { get; set; }
		public NSIndexPath IndexPathForSelectedRow { get; internal set; }

		public void ReloadData()
		{
			if (reloading)
				return;
			reloading = true;
			BeginInvokeOnMainThread(() =>
			{
				reloading = false;
				reusable.AddRange(shown.Values);
				shown.Clear();
				for (nint section = 0; section < Source.NumberOfSections(this); section++)
				{
					for (nint row = 0; row < Source.RowsInSection(this, section); row++)
					{
						var cell = Source.GetCell(this, NSIndexPath.FromRowSection(row, section));
						shown[section + "," + row] = cell;
						wrapper.AddSubview(cell);
						cell.LayoutSubviews();
						Device.Show("row: " + cell);
					}
				}
				reusable.ForEach(cell => cell.RemoveFromSuperview());
			});
		}

		public UITableViewCell CellAt(NSIndexPath indexPath)
		{
			// Every row drawn by the last reload counts as shown here. UIKit gives null for a row
			// that is off screen.
			return shown.TryGetValue(indexPath.Section + "," + indexPath.Row, out var cell) ? cell : null;
		}

		public UITableViewCell DequeueReusableCell(NSString identifier)
		{
			var cell = reusable.FirstOrDefault(candidate => candidate.ReuseIdentifier?.ToString() == identifier.ToString());
			reusable.Remove(cell);
			return cell;
		}

		public void DeselectRow(NSIndexPath indexPath, bool animated)
		{
			IndexPathForSelectedRow = null;
		}
	}
}
