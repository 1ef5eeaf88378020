/*
 * Subscribes to Revit application and document events and writes a trace entry for each one. Every
 * handler starts its text with DescribeEvent, which turns the event-args type name into a label,
 * colored by whether it is a post event and followed by any failure or cancellation status.
 * DocumentChanged entries also list transaction names and the added, modified and deleted element
 * ids, each in hexadecimal with its own color. Color and ColorReset emit ANSI escape sequences
 * only when the console reported color support at construction, so the same formatting code also
 * yields plain text.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Text;
using ElraLor.LiveSync.Revit.Logging;
using Microsoft.Extensions.Logging;

namespace ElraLor.LiveSync.Revit
{
	public class EventLogger
	{
		private readonly UIControlledApplication application;
		private readonly ILogger<EventLogger> logger;

		/// <summary>
		/// Read once in the constructor; when false, Color and ColorReset return empty strings so
		/// entries carry no escape sequences.
		/// </summary>
		private readonly bool hasConsoleColors;

		public EventLogger(UIControlledApplication application, ILogger<EventLogger> logger)
		{
			this.application = application;
			this.logger = logger;
			hasConsoleColors = ConsoleWindow.HasColorsEnabled();
		}

		/// <summary>
		/// Handlers are anonymous delegates that are not stored, so they cannot be unsubscribed
		/// later; each one passes its text to Log.
		/// </summary>
		public void StartLogging()
		{
			application.ApplicationClosing += delegate(object sender, ApplicationClosingEventArgs args)
			{
				Log(DescribeEvent(args));
			};
			application.ViewActivating += delegate(object sender, ViewActivatingEventArgs args)
			{
				// Null-conditional access leaves that side of the arrow empty instead of throwing
				// when there is no current or new view.
				Log($"{DescribeEvent(args)}: {args.CurrentActiveView?.Name} -> {args.NewActiveView?.Name}");
			};
			application.ViewActivated += delegate(object sender, ViewActivatedEventArgs args)
			{
				Log($"{DescribeEvent(args)}: {args.PreviousActiveView?.Name} -> {args.CurrentActiveView?.Name}");
			};
			application.ControlledApplication.ApplicationInitialized += delegate(object sender, ApplicationInitializedEventArgs args)
			{
				Log(DescribeEvent(args));
			};
			application.ControlledApplication.DocumentCreating += delegate(object sender, DocumentCreatingEventArgs args)
			{
				Log($"{DescribeEvent(args)}: {args.DocumentType} {args.Template}");
			};
			application.ControlledApplication.DocumentCreated += delegate(object sender, DocumentCreatedEventArgs args)
			{
				Log(DescribeEvent(args) + ": " + args.Document?.Title);
			};
			application.ControlledApplication.DocumentOpening += delegate(object sender, DocumentOpeningEventArgs args)
			{
				Log($"{DescribeEvent(args)}: {args.DocumentType} {args.PathName}");
			};
			application.ControlledApplication.DocumentOpened += delegate(object sender, DocumentOpenedEventArgs args)
			{
				Log(DescribeEvent(args) + ": " + args.Document?.Title);
			};
			application.ControlledApplication.DocumentSaving += delegate(object sender, DocumentSavingEventArgs args)
			{
				Log(DescribeEvent(args) + ": " + args.Document.Title);
			};
			application.ControlledApplication.DocumentSaved += delegate(object sender, DocumentSavedEventArgs args)
			{
				Log(DescribeEvent(args) + ": " + args.Document.Title);
			};
			application.ControlledApplication.DocumentSavingAs += delegate(object sender, DocumentSavingAsEventArgs args)
			{
				Log($"{DescribeEvent(args)}: {args.Document.Title} -> {args.PathName}");
			};
			application.ControlledApplication.DocumentSavedAs += delegate(object sender, DocumentSavedAsEventArgs args)
			{
				Log($"{DescribeEvent(args)}: {args.Document.Title} {args.OriginalPath} -> {args.Document.PathName}");
			};
			application.ControlledApplication.DocumentClosing += delegate(object sender, DocumentClosingEventArgs args)
			{
				Log($"{DescribeEvent(args)}: {args.DocumentId}, {args.Document.Title}");
			};
			application.ControlledApplication.DocumentClosed += delegate(object sender, DocumentClosedEventArgs args)
			{
				Log($"{DescribeEvent(args)}: {args.DocumentId}");
			};
			application.ControlledApplication.DocumentSynchronizingWithCentral += delegate(object sender, DocumentSynchronizingWithCentralEventArgs args)
			{
				Log(DescribeEvent(args) + ": " + args.Document.Title);
			};
			application.ControlledApplication.DocumentSynchronizedWithCentral += delegate(object sender, DocumentSynchronizedWithCentralEventArgs args)
			{
				Log(DescribeEvent(args) + ": " + args.Document.Title);
			};
			application.ControlledApplication.DocumentReloadingLatest += delegate(object sender, DocumentReloadingLatestEventArgs args)
			{
				Log(DescribeEvent(args) + ": " + args.Document.Title);
			};
			application.ControlledApplication.DocumentReloadedLatest += delegate(object sender, DocumentReloadedLatestEventArgs args)
			{
				Log(DescribeEvent(args) + ": " + args.Document.Title);
			};
			application.ControlledApplication.DocumentChanged += delegate(object sender, DocumentChangedEventArgs args)
			{
				// Builds one multi-line entry: a header with the operation and document title,
				// then one indented line per transaction name and per changed element.
				Document document = args.GetDocument();
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendLine($"{DescribeEvent(args)}: {args.Operation} {document.Title}");
				foreach (string transactionName in args.GetTransactionNames())
				{
					stringBuilder.AppendLine($"  {transactionName}");
				}
				foreach (ElementId addedElementId in args.GetAddedElementIds())
				{
					Element element = document.GetElement(addedElementId);
					// Ids print in hex via RevitPolyfills.Value, so id 255 becomes 0xFF; added and
					// modified lines are marked + and * and end with the element description.
					stringBuilder.AppendLine(Color(ConsoleColor.Green) + $"  + 0x{RevitPolyfills.Value(addedElementId):X}{ColorReset}:" + DescribeElement(element));
				}
				foreach (ElementId modifiedElementId in args.GetModifiedElementIds())
				{
					Element modifiedElement = document.GetElement(modifiedElementId);
					stringBuilder.AppendLine(Color(ConsoleColor.Yellow) + $"  * 0x{RevitPolyfills.Value(modifiedElementId):X}{ColorReset}:" + DescribeElement(modifiedElement));
				}
				foreach (ElementId deletedElementId in args.GetDeletedElementIds())
				{
					// Deleted elements are not looked up in the document; their line ends with a
					// fixed <null> marker.
					stringBuilder.AppendLine(Color(ConsoleColor.Red) + $"  - 0x{RevitPolyfills.Value(deletedElementId):X}{ColorReset}:<null>");
				}
				// Drops the line break added by the last AppendLine; the header is always
				// appended, so the builder is never shorter than one newline.
				stringBuilder.Length -= Environment.NewLine.Length;
				Log(stringBuilder.ToString());
			};
		}

		private void Log(string str)
		{
			// All event output goes out at trace level, so it appears only when the logger's
			// minimum level allows Trace.
			logger.LogTrace(str);
		}

		private string ColorReset
		{
			get
			{
				if (!hasConsoleColors)
				{
					return "";
				}
				// ANSI SGR reset, returning the terminal to default colors after a colored span.
				return "\x1b[0m";
			}
		}

		private string Color(ConsoleColor color, bool changeBackgroundColor = false)
		{
			if (!hasConsoleColors)
			{
				return "";
			}
			// Background codes are the foreground code plus 10, so Green gives 92 or 102; a color
			// with no code makes the sum null, which falls back to 0, the reset code.
			int num = ColorCode(color) + (changeBackgroundColor ? 10 : 0) ?? 0;
			return $"\x1b[{num}m";
		}

		/// <summary>
		/// These are ANSI SGR foreground codes. Gray and the Dark* colours but DarkGray map to the
		/// normal range 30 to 37, and DarkGray and the bright colours map to 90 to 97.
		/// </summary>
		private static int? ColorCode(ConsoleColor color)
		{
			return color switch
			{
				ConsoleColor.Black => 30, 
				ConsoleColor.DarkRed => 31, 
				ConsoleColor.DarkGreen => 32, 
				ConsoleColor.DarkYellow => 33, 
				ConsoleColor.DarkBlue => 34, 
				ConsoleColor.DarkMagenta => 35, 
				ConsoleColor.DarkCyan => 36, 
				ConsoleColor.DarkGray => 90, 
				ConsoleColor.Gray => 37, 
				ConsoleColor.Red => 91, 
				ConsoleColor.Green => 92, 
				ConsoleColor.Yellow => 93, 
				ConsoleColor.Blue => 94, 
				ConsoleColor.Magenta => 95, 
				ConsoleColor.Cyan => 96, 
				ConsoleColor.White => 97, 
				_ => null, 
			};
		}

		internal static string DescribeElement(Element el)
		{
			// Elements without a category print category id -1 and the name void.
			return $"'{el.Name}' {el.GetType()} / typeId({el.GetTypeId()}), cat({((el.Category != null) ? RevitPolyfills.Value(el.Category.Id) : (-1))} / {((el.Category != null) ? el.Category.Name : "void")})";
		}

		private string DescribeStatus(RevitAPIPostEventArgs args)
		{
			// Only failed and cancelled post events get a red suffix; every other status adds
			// nothing.
			return args.Status switch
			{
				RevitAPIEventStatus.Failed => " " + Color(ConsoleColor.Red) + "(failed)" + ColorReset, 
				RevitAPIEventStatus.Cancelled => " " + Color(ConsoleColor.Red) + "(cancelled)" + ColorReset, 
				_ => "", 
			};
		}

		private string DescribeEvent(EventArgs args)
		{
			// Strips EventArgs from the runtime type name, so DocumentSavedEventArgs becomes
			// DocumentSaved; post events are drawn white with their status, all others dark gray.
			string text = args.GetType().Name.Replace("EventArgs", "");
			if (args is RevitAPIPostEventArgs postEventArgs)
			{
				return Color(ConsoleColor.White) + text + ColorReset + DescribeStatus(postEventArgs);
			}
			return Color(ConsoleColor.DarkGray) + text + ColorReset;
		}
	}
}
