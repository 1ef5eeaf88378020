/*
 * Subscribes handlers to Revit UI and application events and writes one trace-level log entry per
 * event, naming the event after its argument type and adding details such as view names, document
 * titles and paths. The constructor captures the application and the logger, and records whether
 * the console accepts colors. StartLogging then attaches every handler as an anonymous lambda, so
 * calling it twice attaches a second set that cannot be removed. Colors are inserted as ANSI
 * escape sequences only when console colors are enabled; otherwise the same calls produce empty
 * strings and the text stays plain.
 */
#define TRACE
using System;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using ElraLor.LiveSync.Revit.Logging;
using Microsoft.Extensions.Logging;

namespace ElraLor.LiveSync.Revit;

public class EventLogger
{
    public EventLogger(UIControlledApplication application, ILogger<EventLogger> logger)
    {
        this.application = application;
        this.logger = logger;
        // The color setting is read once here, and every later Color and ColorReset call uses this
        // stored value.
        this.hasConsoleColors = ConsoleWindow.HasColorsEnabled();
    }

    public void StartLogging ()
    {
        application.ApplicationClosing += (sender, args) => 
            Log($"{Name (args)}");

        application.ViewActivating += (sender, args) =>
            Log($"{Name (args)}: {args.CurrentActiveView?.Name} -> {args.NewActiveView?.Name}");
        application.ViewActivated += (sender, args) =>
            Log($"{Name (args)}: {args.PreviousActiveView?.Name} -> {args.CurrentActiveView?.Name}");

        application.ControlledApplication.ApplicationInitialized += (sender, args) =>
            Log($"{Name (args)}");

        // doc create/open/save
        application.ControlledApplication.DocumentCreating += (sender, args) =>
            Log($"{Name (args)}: {args.DocumentType} {args.Template}");
        application.ControlledApplication.DocumentCreated += (sender, args) =>
            Log(Name (args) + ": " + args.Document?.Title);

        application.ControlledApplication.DocumentOpening += (sender, args) =>
            Log($"{Name (args)}: {args.DocumentType} {args.PathName}");
        application.ControlledApplication.DocumentOpened += (sender, args) =>
            Log(Name (args) + ": " + args.Document?.Title);

        application.ControlledApplication.DocumentSaving += (sender, args) =>
            Log(Name (args) + ": " + args.Document.Title);
        application.ControlledApplication.DocumentSaved += (sender, args) =>
            Log(Name (args) + ": " + args.Document.Title);
        application.ControlledApplication.DocumentSavingAs += (sender, args) =>
            Log($"{Name (args)}: {args.Document.Title} -> {args.PathName}");
        application.ControlledApplication.DocumentSavedAs += (sender, args) =>
            Log($"{Name (args)}: {args.Document.Title} {args.OriginalPath} -> {args.Document.PathName}");

        application.ControlledApplication.DocumentClosing += (sender, args) =>
            Log($"{Name (args)}: {args.DocumentId}, {args.Document.Title}");
        application.ControlledApplication.DocumentClosed += (sender, args) =>
            Log($"{Name (args)}: {args.DocumentId}");

        application.ControlledApplication.DocumentSynchronizingWithCentral += (sender, args) =>
            Log(Name (args) + ": " + args.Document.Title);
        application.ControlledApplication.DocumentSynchronizedWithCentral += (sender, args) =>
            Log(Name (args) + ": " + args.Document.Title);

        application.ControlledApplication.DocumentReloadingLatest += (sender, args) =>
            Log(Name (args) + ": " + args.Document.Title);
        application.ControlledApplication.DocumentReloadedLatest += (sender, args) =>
            Log(Name (args) + ": " + args.Document.Title);

        // document changed
        application.ControlledApplication.DocumentChanged += (sender, args) =>
        {
            // DocumentChanged gives one multi-line entry: a header, one indented line per
            // transaction name, then one line for each added, modified and deleted element id.
            Document? doc = args.GetDocument();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"{Name (args)}: {args.Operation} {doc.Title}");
            foreach(string str in args.GetTransactionNames())
            {
                sb.AppendLine($"  {str}");
            }
            foreach (ElementId addedElementId in args.GetAddedElementIds ())
            {
                Element? element = doc.GetElement(addedElementId);
                // Ids are formatted as uppercase hex, so an id value of 255 prints as 0xFF,
                // followed by the element description from Name(Element).
                sb.AppendLine($"{Color(ConsoleColor.Green)}  + 0x{addedElementId.Value():X}{ColorReset}:{Name (element!)}");
            }
            foreach (ElementId modifiedElementId in args.GetModifiedElementIds ())
            {
                Element? element = doc.GetElement(modifiedElementId);
                sb.AppendLine($"{Color(ConsoleColor.Yellow)}  * 0x{modifiedElementId.Value():X}{ColorReset}:{Name (element!)}");
            }
            foreach(ElementId deletedElementId in args.GetDeletedElementIds())
            {
                // Deleted elements are not looked up in the document, so the fixed text <null>
                // stands in for their description.
                sb.AppendLine($"{Color(ConsoleColor.Red)}  - 0x{deletedElementId.Value():X}{ColorReset}:<null>");
            }
            // This strips the line break left by the last AppendLine, so the entry does not end in
            // an empty line. The header is always appended, so the builder always holds at least
            // one newline.
            sb.Length -= Environment.NewLine.Length;
            Log(sb.ToString());
        };
    }

    private void Log(string str)
    {
        logger.LogTrace(str);
    }

    private string ColorReset =>
        hasConsoleColors ? "\x1b[0m" : "";

    /// <summary>
    /// For example, Green maps to 92 and gives "\x1b[92m", and with changeBackgroundColor it gives
    /// 102. An unmapped color makes the sum null, and ?? 0 turns that into "\x1b[0m", the reset
    /// code.
    /// </summary>
    private string Color(ConsoleColor color, bool changeBackgroundColor = false) =>
        hasConsoleColors ? $"\x1b[{(ColorCode(color) + (changeBackgroundColor ? 10 : 0)) ?? 0}m" : "";

    /// <summary>
    /// Maps console colors to ANSI foreground codes: the dark shades and Gray use 30 to 37,
    /// DarkGray and the bright shades use 90 to 97, and any other value yields null.
    /// </summary>
    private static int? ColorCode(ConsoleColor color) => color switch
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

    /// <summary>
    /// For an element with no category this produces text like 'Name' TypeName / typeId(...),
    /// cat(-1 / void), so a missing category shows as -1 and void rather than failing.
    /// </summary>
    internal static string Name (Element el) =>
        $"'{el.Name}' {el.GetType()} / typeId({el.GetTypeId()}), cat({el.Category?.Id.Value() ?? -1L} / {el.Category?.Name ?? "void"})";

    /// <summary>
    /// Only Failed and Cancelled post-events get a red suffix; any other status adds nothing.
    /// </summary>
    private string StatusName (RevitAPIPostEventArgs args) =>
        args.Status switch
        {
            RevitAPIEventStatus.Failed => " " + Color(ConsoleColor.Red) + "(failed)" + ColorReset,
            RevitAPIEventStatus.Cancelled => " " + Color(ConsoleColor.Red) + "(cancelled)" + ColorReset,
            _ => ""
        };

    private string Name (EventArgs args) 
    {
        // For example, DocumentSavedEventArgs becomes DocumentSaved. Post-event names are shown in
        // white with the status suffix, and all other argument types are shown in dark gray.
        string name = args.GetType().Name.Replace("EventArgs", "");
        return args is RevitAPIPostEventArgs rapea ?
            Color(ConsoleColor.White) + name + ColorReset + StatusName (rapea) : 
            Color(ConsoleColor.DarkGray) + name + ColorReset;
    }

    UIControlledApplication application;
    ILogger<EventLogger> logger;
    private readonly bool hasConsoleColors;
}
