/*
 * Stand-in for the CAD host's application services and event arguments (see README). The
 * controlled application's Raise method lets a host run or a test fire a document event.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.DB.Events
{
	public enum RevitAPIEventStatus { Failed = -1, Succeeded = 0, Cancelled = 1 }
	public enum UndoOperation { TransactionCommitted, TransactionUndone, TransactionRedone }

	public class RevitAPIEventArgs : EventArgs { }
	/// <summary>
	/// Unlike the host's pre-event arguments, these offer no Cancel method, so a handler cannot
	/// stop the save, close or other operation.
	/// </summary>
	public class RevitAPIPreDocEventArgs : RevitAPIEventArgs { public Document Document { get; init; } = null!; }
	public class RevitAPIPostEventArgs : RevitAPIEventArgs { public RevitAPIEventStatus Status { get; init; } }
	public class RevitAPIPostDocEventArgs : RevitAPIPostEventArgs { public Document Document { get; init; } = null!; }

	public class ApplicationInitializedEventArgs : RevitAPIEventArgs { }
	public class DocumentCreatingEventArgs : RevitAPIEventArgs { public string DocumentType { get; init; } = ""; public string Template { get; init; } = ""; }
	public class DocumentCreatedEventArgs : RevitAPIPostDocEventArgs { }
	public class DocumentOpeningEventArgs : RevitAPIEventArgs { public string DocumentType { get; init; } = ""; public string PathName { get; init; } = ""; }
	public class DocumentOpenedEventArgs : RevitAPIPostDocEventArgs { }
	public class DocumentSavingEventArgs : RevitAPIPreDocEventArgs { }
	public class DocumentSavedEventArgs : RevitAPIPostDocEventArgs { }
	public class DocumentSavingAsEventArgs : RevitAPIPreDocEventArgs { public string PathName { get; init; } = ""; }
	public class DocumentSavedAsEventArgs : RevitAPIPostDocEventArgs { public string OriginalPath { get; init; } = ""; }
	public class DocumentClosingEventArgs : RevitAPIPreDocEventArgs { public int DocumentId { get; init; } }
	public class DocumentClosedEventArgs : RevitAPIPostEventArgs { public int DocumentId { get; init; } }
	public class DocumentSynchronizingWithCentralEventArgs : RevitAPIPreDocEventArgs { }
	public class DocumentSynchronizedWithCentralEventArgs : RevitAPIPostDocEventArgs { }
	public class DocumentReloadingLatestEventArgs : RevitAPIPreDocEventArgs { }
	public class DocumentReloadedLatestEventArgs : RevitAPIPostDocEventArgs { }

	public class DocumentChangedEventArgs : RevitAPIPostEventArgs
	{
		public Document Document { get; init; } = null!;
		public UndoOperation Operation { get; init; }
		public ICollection<ElementId> Added { get; init; } = new List<ElementId>();
		public ICollection<ElementId> Modified { get; init; } = new List<ElementId>();
		public ICollection<ElementId> Deleted { get; init; } = new List<ElementId>();
		public ICollection<string> TransactionNames { get; init; } = new List<string>();
		public Document GetDocument() => Document;
		public ICollection<ElementId> GetAddedElementIds() => Added;
		public ICollection<ElementId> GetModifiedElementIds() => Modified;
		public ICollection<ElementId> GetDeletedElementIds() => Deleted;
		public ICollection<string> GetTransactionNames() => TransactionNames;
	}
}

namespace Autodesk.Revit.ApplicationServices
{
	public class Application
	{
		/// <summary>
		/// This is a fixed value here, whereas the host reports the version of the running
		/// application.
		/// </summary>
		public string VersionNumber { get; init; } = "2026";
		public string VersionBuild { get; init; } = "26.0.0.0";
	}

	public class ControlledApplication : Application
	{
		public event EventHandler<ApplicationInitializedEventArgs>? ApplicationInitialized;
		public event EventHandler<DocumentCreatingEventArgs>? DocumentCreating;
		public event EventHandler<DocumentCreatedEventArgs>? DocumentCreated;
		public event EventHandler<DocumentOpeningEventArgs>? DocumentOpening;
		public event EventHandler<DocumentOpenedEventArgs>? DocumentOpened;
		public event EventHandler<DocumentSavingEventArgs>? DocumentSaving;
		public event EventHandler<DocumentSavedEventArgs>? DocumentSaved;
		public event EventHandler<DocumentSavingAsEventArgs>? DocumentSavingAs;
		public event EventHandler<DocumentSavedAsEventArgs>? DocumentSavedAs;
		public event EventHandler<DocumentClosingEventArgs>? DocumentClosing;
		public event EventHandler<DocumentClosedEventArgs>? DocumentClosed;
		public event EventHandler<DocumentSynchronizingWithCentralEventArgs>? DocumentSynchronizingWithCentral;
		public event EventHandler<DocumentSynchronizedWithCentralEventArgs>? DocumentSynchronizedWithCentral;
		public event EventHandler<DocumentReloadingLatestEventArgs>? DocumentReloadingLatest;
		public event EventHandler<DocumentReloadedLatestEventArgs>? DocumentReloadedLatest;
		public event EventHandler<DocumentChangedEventArgs>? DocumentChanged;

		/// <summary>Fires the event whose arguments are given, as the host does.</summary>
		public void Raise(EventArgs e)
		{
			switch (e)
			{
				case ApplicationInitializedEventArgs a: ApplicationInitialized?.Invoke(this, a); break;
				case DocumentCreatingEventArgs a: DocumentCreating?.Invoke(this, a); break;
				case DocumentCreatedEventArgs a: DocumentCreated?.Invoke(this, a); break;
				case DocumentOpeningEventArgs a: DocumentOpening?.Invoke(this, a); break;
				case DocumentOpenedEventArgs a: DocumentOpened?.Invoke(this, a); break;
				case DocumentSavingEventArgs a: DocumentSaving?.Invoke(this, a); break;
				case DocumentSavedEventArgs a: DocumentSaved?.Invoke(this, a); break;
				case DocumentSavingAsEventArgs a: DocumentSavingAs?.Invoke(this, a); break;
				case DocumentSavedAsEventArgs a: DocumentSavedAs?.Invoke(this, a); break;
				case DocumentClosingEventArgs a: DocumentClosing?.Invoke(this, a); break;
				case DocumentClosedEventArgs a: DocumentClosed?.Invoke(this, a); break;
				case DocumentSynchronizingWithCentralEventArgs a: DocumentSynchronizingWithCentral?.Invoke(this, a); break;
				case DocumentSynchronizedWithCentralEventArgs a: DocumentSynchronizedWithCentral?.Invoke(this, a); break;
				case DocumentReloadingLatestEventArgs a: DocumentReloadingLatest?.Invoke(this, a); break;
				case DocumentReloadedLatestEventArgs a: DocumentReloadedLatest?.Invoke(this, a); break;
				case DocumentChangedEventArgs a: DocumentChanged?.Invoke(this, a); break;
				default: throw new ArgumentException("not a host event: " + e.GetType().Name);
			}
		}
	}
}
