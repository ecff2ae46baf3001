// Stand-in for MonoTouch.Dialog, which is not served for .NET on Linux: only the members that BrilaVan, its
// example and its tests call. A DialogViewController shows its root's elements as the rows of its table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;

namespace MonoTouch.Dialog
{
	public interface IElementSizing
	{
		nfloat GetHeight(UITableView tableView, NSIndexPath indexPath);
	}

	public class Element : NSObject
	{
		static readonly NSString key = new NSString("Element");
		internal UITableViewCell ActiveCell;

		public Element(string caption)
		{
			Caption = caption;
		}

		public string Caption { get; set; }

		public virtual UITableViewCell GetCell(UITableView tv)
		{
			var cell = tv.DequeueReusableCell(key) ?? new UITableViewCell(UITableViewCellStyle.Default, key);
			cell.TextLabel.Text = Caption;
			return cell;
		}

		/// <summary>
		/// The cell that shows this element, while it is shown.
		/// </summary>
		public UITableViewCell GetActiveCell()
		{
			return ActiveCell?.Superview == null ? null : ActiveCell;
		}

		public virtual void Selected(DialogViewController dvc, UITableView tableView, NSIndexPath path)
		{
		}
	}

	public class StringElement : Element
	{
		public StringElement(string caption) : base(caption)
		{
		}
	}

	public class Section : IEnumerable<Element>
	{
		public List<Element> Elements { get; } = new List<Element>();

		public void Add(Element element)
		{
			Elements.Add(element);
		}

		public IEnumerator<Element> GetEnumerator()
		{
			return Elements.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class RootElement : Element, IEnumerable<Section>
	{
		readonly List<Section> sections = new List<Section>();

		public RootElement(string caption) : base(caption)
		{
		}

		public int Count => sections.Count;
		public Section this[int index] => sections[index];

		public void Add(Section section)
		{
			sections.Add(section);
		}

		public IEnumerator<Section> GetEnumerator()
		{
			return sections.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class DialogViewController : UIViewController
	{
		readonly UITableViewStyle style;

		public DialogViewController(UITableViewStyle style, RootElement root, bool pushing)
		{
			this.style = style;
			Root = root;
			Title = root.Caption;
		}

		public RootElement Root { get; set; }
		public UITableView TableView { get; private set; }

		public event EventHandler RefreshRequested;
		bool refreshing;

		/// <summary>
		/// The person pulls the table down: where the controller handles it, the refresh view shows until
		/// ReloadComplete.
		/// </summary>
		public void TriggerRefresh()
		{
			if (RefreshRequested == null || refreshing)
				return;
			refreshing = true;
			// Prints a line where MonoTouch.Dialog shows its pull-to-refresh view over the table.
			Device.Show("refreshing: " + Title);
			RefreshRequested(this, EventArgs.Empty);
		}

		public void ReloadComplete()
		{
			if (!refreshing)
				return;
			refreshing = false;
			Device.Show("refreshed: " + Title);
		}

		public virtual UITableView MakeTableView(CGRect bounds, UITableViewStyle style)
		{
			return new UITableView(bounds, style);
		}

		public override void LoadView()
		{
			TableView = MakeTableView(UIScreen.MainScreen.Bounds, style);
			TableView.Source = new Source(this);
			View = TableView;
		}

		public override void ViewWillAppear(bool animated)
		{
			ReloadData();
		}

		public void ReloadData()
		{
			TableView?.ReloadData();
		}

		/// <summary>
		/// The row at the index path is tapped.
		/// </summary>
		public virtual void Selected(NSIndexPath indexPath)
		{
			TableView.IndexPathForSelectedRow = indexPath;
			Root[(int)indexPath.Section].Elements[(int)indexPath.Row].Selected(this, TableView, indexPath);
		}

		/// <summary>
		/// Unlike the sources in MonoTouch.Dialog, this one has no RowSelected, so a tap on the
		/// table does not reach Selected. It also never asks IElementSizing elements for their
		/// heights. Rows are selected only by calling Selected directly.
		/// </summary>
		class Source : UITableViewSource
		{
			readonly DialogViewController controller;

			public Source(DialogViewController controller)
			{
				this.controller = controller;
			}

			public override nint NumberOfSections(UITableView tableView)
			{
				return controller.Root.Count;
			}

			public override nint RowsInSection(UITableView tableview, nint section)
			{
				return controller.Root[(int)section].Elements.Count;
			}

			public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
			{
				var element = controller.Root[(int)indexPath.Section].Elements[(int)indexPath.Row];
				return element.ActiveCell = element.GetCell(tableView);
			}
		}
	}
}
