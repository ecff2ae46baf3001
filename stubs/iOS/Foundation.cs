// Stand-in for iOS's Foundation framework (Xamarin.iOS), which .NET on Linux does not have: only the
// members that BrilaVan, its example and its tests call. What a person would see is one line on
// standard output (Device.Show); a person's answer is the next line of standard input (Device.Answer).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace Foundation
{
	static class Device
	{
		public static void Show(string what)
		{
			Console.WriteLine(what);
		}

		public static string Answer()
		{
			return Console.ReadLine();
		}

		// iOS's own libraries: /usr/lib/libSystem.dylib is the stand-in libSystem.so built beside this assembly.
		[ModuleInitializer]
		internal static void FindSystemLibrary()
		{
			AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) =>
				name == "/usr/lib/libSystem.dylib" ? NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libSystem.so")) : IntPtr.Zero;
		}
	}

	public class NSObject : IDisposable
	{
		public void BeginInvokeOnMainThread(Action action)
		{
			NSRunLoop.Main.Post(action);
		}

		public void InvokeOnMainThread(Action action)
		{
			NSRunLoop.Main.Invoke(action);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public class NSRunLoop : NSObject
	{
		public static readonly NSRunLoop Main = new NSRunLoop();
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		Thread thread;
		int othersBusy;

		internal bool IsMainThread => thread == null || Thread.CurrentThread == thread;

		internal void Post(Action action)
		{
			queue.Add(action);
		}

		internal void Invoke(Action action)
		{
			if (Thread.CurrentThread == thread)
			{
				action();
				return;
			}
			using (var done = new ManualResetEventSlim())
			{
				Post(() => { try { action(); } finally { done.Set(); } });
				done.Wait();
			}
		}

		/// <summary>
		/// The app starts on this thread: the worker threads busy now are not the app's.
		/// </summary>
		internal void Start()
		{
			thread = Thread.CurrentThread;
			othersBusy = BusyWorkers();
		}

		static int BusyWorkers()
		{
			ThreadPool.GetAvailableThreads(out int free, out _);
			ThreadPool.GetMaxThreads(out int max, out _);
			return max - free + (int)ThreadPool.PendingWorkItemCount;
		}

		/// <summary>
		/// Runs what is handed to the main thread until the date, or until nothing is left to run and none of
		/// the app's work is busy on a worker thread: no touch or other event comes to this stand-in.
		/// </summary>
		public void RunUntil(NSDate date)
		{
			thread = Thread.CurrentThread;
			// Unlike iOS, which runs the loop until the date, this returns after four empty 50 ms
			// waits in a row, about 200 ms idle, while no more worker threads are busy than at
			// Start.
			for (int idle = 0; DateTime.Now < date.Value && idle < 4;)
			{
				if (queue.TryTake(out var action, 50))
				{
					action();
					idle = 0;
				}
				else
					idle = BusyWorkers() > othersBusy ? 0 : idle + 1;
			}
		}
	}

	public class NSDate : NSObject
	{
		internal DateTime Value;

		public static explicit operator NSDate(DateTime date)
		{
			return new NSDate { Value = date };
		}

		public override string ToString()
		{
			return Value.ToString("yyyy-MM-dd HH:mm");
		}
	}

	public class NSTimeZone : NSObject
	{
	}

	public class NSError : NSObject
	{
		readonly string description;

		public NSError(string description)
		{
			this.description = description;
		}

		public string LocalizedDescription => description;

		public override string ToString()
		{
			return description;
		}
	}

	public class NSString : NSObject
	{
		readonly string value;

		public NSString(string value)
		{
			this.value = value;
		}

		public override string ToString()
		{
			return value;
		}
	}

	public class NSUrl : NSObject
	{
		public NSUrl(string url)
		{
			AbsoluteString = url;
		}

		public string AbsoluteString { get; }

		public static NSUrl FromString(string url)
		{
			return new NSUrl(url);
		}

		public override string ToString()
		{
			return AbsoluteString;
		}
	}

	public class NSIndexPath : NSObject
	{
		public nint Row { get; private set; }
		public nint Section { get; private set; }

		public static NSIndexPath FromRowSection(nint row, nint section)
		{
			return new NSIndexPath { Row = row, Section = section };
		}
	}

	public class NSDictionary : NSObject
	{
		protected readonly Dictionary<string, NSObject> items = new Dictionary<string, NSObject>();

		public NSObject this[string key] => items.TryGetValue(key, out var value) ? value : null;
	}

	public class NSMutableDictionary : NSDictionary
	{
		public void Add(NSObject key, NSObject value)
		{
			items[key.ToString()] = value;
		}
	}

	public class NSArray : NSObject
	{
		internal readonly List<NSObject> Items = new List<NSObject>();

		public nuint Count => (nuint)Items.Count;

		public T GetItem<T>(nuint index) where T : NSObject
		{
			return Items[(int)index] as T;
		}
	}

	public class NSData : NSObject
	{
		internal byte[] Bytes;
	}

	public class NSHttpUrlResponse : NSObject
	{
		public nint StatusCode { get; internal set; }
	}

	public enum NSJsonReadingOptions
	{
		MutableContainers = 1
	}

	public static class NSJsonSerialization
	{
		public static NSObject Deserialize(NSData data, NSJsonReadingOptions options, out NSError error)
		{
			error = null;
			try
			{
				return Convert(JsonDocument.Parse(data.Bytes).RootElement);
			}
			catch (JsonException e)
			{
				error = new NSError(e.Message);
				return null;
			}
		}

		static NSObject Convert(JsonElement json)
		{
			switch (json.ValueKind)
			{
				case JsonValueKind.Object:
					var dictionary = new NSMutableDictionary();
					foreach (var property in json.EnumerateObject())
						dictionary.Add(new NSString(property.Name), Convert(property.Value));
					return dictionary;
				case JsonValueKind.Array:
					var array = new NSArray();
					array.Items.AddRange(json.EnumerateArray().Select(Convert));
					return array;
				// JSON null gives null here rather than NSNull as on iOS. Numbers and booleans
				// become NSString holding their raw text rather than NSNumber.
				case JsonValueKind.Null:
					return null;
				default:
					return new NSString(json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText());
			}
		}
	}

	/// <summary>
	/// The stand-in keeps the values as text in a file in the app's folder, so they survive the app's runs.
	/// </summary>
	public class NSUserDefaults : NSObject
	{
		static readonly string file = Path.Combine(AppContext.BaseDirectory, "Library", "Preferences.json");
		public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults();
		readonly Dictionary<string, string> values = File.Exists(file)
			? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
			: new Dictionary<string, string>();

		public string StringForKey(string key)
		{
			lock (values)
				return values.TryGetValue(key, out var value) ? value : null;
		}

		public nint IntForKey(string key)
		{
			return nint.TryParse(StringForKey(key), out var value) ? value : 0;
		}

		public bool BoolForKey(string key)
		{
			return bool.TryParse(StringForKey(key), out var value) && value;
		}

		public void SetString(string value, string key)
		{
			lock (values)
			{
				if (value == null)
					values.Remove(key);
				else
					values[key] = value;
			}
		}

		public void SetInt(nint value, string key)
		{
			SetString(value.ToString(), key);
		}

		public void SetBool(bool value, string key)
		{
			SetString(value.ToString(), key);
		}

		public void RemoveObject(string key)
		{
			SetString(null, key);
		}

		/// <summary>
		/// Values reach the file only here, so any set without Synchronize are lost when the
		/// process ends; iOS saves defaults on its own.
		/// </summary>
		public bool Synchronize()
		{
			lock (values)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, JsonSerializer.Serialize(values));
			}
			return true;
		}
	}

	/// <summary>
	/// The main bundle is the app's folder.
	/// </summary>
	public class NSBundle : NSObject
	{
		public static NSBundle MainBundle { get; } = new NSBundle();
		Dictionary<string, string> strings;

		public string BundlePath => AppContext.BaseDirectory;

		public string LocalizedString(string key, string value, string table)
		{
			if (strings == null)
			{
				// Always reads en.lproj, where iOS picks the user's preferred localization. The
				// first table loaded is also used for every later call, whatever table that call
				// names.
				var path = Path.Combine(BundlePath, "en.lproj", (table ?? "Localizable") + ".strings");
				strings = (File.Exists(path) ? File.ReadLines(path) : Enumerable.Empty<string>())
					.Select(line => Regex.Match(line, "^\\s*\"(.*)\"\\s*=\\s*\"(.*)\";"))
					.Where(match => match.Success)
					.ToDictionary(match => match.Groups[1].Value, match => Regex.Unescape(match.Groups[2].Value));
			}
			return strings.TryGetValue(key, out var text) ? text : string.IsNullOrEmpty(value) ? key : value;
		}

		public NSUrl GetUrlForResource(string name, string fileExtension)
		{
			var path = Path.Combine(BundlePath, name + "." + fileExtension);
			return File.Exists(path) ? new NSUrl(new Uri(path).AbsoluteUri) : null;
		}
	}
}
