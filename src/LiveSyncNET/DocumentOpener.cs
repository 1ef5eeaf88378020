/*
 * Opens and lists scene documents through overloads that fill in missing arguments: the document
 * type defaults to DocumentType.AllTypes and the app type to ActAppType.All before the full
 * overload runs. DocumentReader holds the native reader pointer, and every disposal path, explicit
 * or not, goes through Close. The animation, camera, environment and header readers hold native
 * pointers that disposal only sets to null, after which the base ElementReader disposal always
 * runs.
 */
using LiveSync;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using std;

namespace LiveSyncNET
{
    /// <summary>
    /// Use DocumentOpener.OpenDocument() to open/create a new scnz/stz document reader
    /// </summary>
    /// <seealso cref="DocumentReader" />
    public sealed partial class DocumentOpener
    {
        /// <summary>
        /// Opens a scz or scnz document reader
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static DocumentReader OpenDocument(
            [DisallowNull] string name,
            DocumentType type)
        {
            // ActAppType.All means the lookup is not limited to documents from one kind of app.
            return OpenDocument(name, type, ActAppType.All);
        }

        /// <summary>
        /// Opens a document reader of any supported type
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static DocumentReader OpenDocument([DisallowNull] string name)
        {
            // Accepts every document type and every app type.
            return OpenDocument(name, DocumentType.AllTypes, ActAppType.All);
        }


        /// <summary>
        /// GetDocuments() gets all valid scnz, scz file names currently open in LiveSync.
        /// </summary>
        /// <returns>
        /// list of document names, does not include extension. List may be empty if the data could not be read.
        /// </returns>
        [return: NotNull]
        public static IList<string> GetDocuments(DocumentType type)
        {
            // Forwards to the two-argument overload with no limit on app type.
            return GetDocuments(type, ActAppType.All);
        }

        /// <summary>
        /// Gets all active documents from the server, discarding duplicate entries.
        /// </summary>
        /// <returns></returns>
        [return: NotNull]
        public static IList<string> GetDocuments()
        {
            // Any removal of duplicates happens in the overload this call forwards to, not in this
            // method.
            return GetDocuments(DocumentType.AllTypes, ActAppType.All);
        }

        /// <summary>
        /// GetDocumentIds() returns a list of every valid scnz, scz document id currently open in LiveSync.
        /// </summary>
        /// <param name="type">document types to list</param>
        /// <returns>
        /// list of document ids. List may be empty if the data could not be read.
        /// </returns>
        [return: NotNull]
        public static IList<global::System.Guid> GetDocumentIds(DocumentType type)
        {
            // No limit on app type; the list may be empty if reading failed.
            return GetDocumentIds(type, ActAppType.All);
        }
        [return: NotNull]
        public static IList<global::System.Guid> GetDocumentIds()
        {
            // Ids of every document type from every app type.
            return GetDocumentIds(DocumentType.AllTypes, ActAppType.All);
        }
    }
	public sealed partial class DocumentReader : IDisposable
	{
		/// <summary>
		/// Starts null; within this class only Close acts on it, and Close runs on every disposal.
		/// </summary>
		internal unsafe LiveSync.DocumentReader* document_reader = null;
		/// <summary>
		/// Does the same as both branches of Dispose: closes the document.
		/// </summary>
		private void native_dispose()
		{
			Close();
		}

		public unsafe DocumentReader()
		{
			document_reader = null;
		}
		/// <summary>
		/// Both branches call Close, so disposal closes the document whether or not disposing is
		/// true; neither branch calls a base class.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				Close();
			}
			else
			{
				Close();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
	public sealed class AnimationReader : ElementReader
	{
		/// <summary>
		/// Disposal clears this pointer without deleting the native reader.
		/// </summary>
		internal unsafe LiveSync.AnimationReader* animation_reader = null;

		private unsafe void native_dispose()
		{
			animation_reader = null;
		}

		private unsafe void native_finalize()
		{
			animation_reader = null;
		}

		/// <summary>
		/// The base ElementReader disposal runs in a finally, after the pointer has been cleared.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				try
				{
					native_dispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					native_finalize();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	}
	public sealed class CameraReader : ElementReader
	{
		/// <summary>
		/// Set to null on dispose and on finalize; never freed here.
		/// </summary>
		internal unsafe LiveSync.CameraReader* camera_reader = null;

		private unsafe void native_dispose()
		{
			camera_reader = null;
		}

		private unsafe void native_finalize()
		{
			camera_reader = null;
		}

		[HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				try
				{
					native_dispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					native_finalize();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	}
	public sealed class EnvironmentReader : ElementReader
	{
		/// <summary>
		/// Not owned by the reader; both native_dispose and native_finalize only drop it.
		/// </summary>
		internal unsafe LiveSync.EnvironmentReader* environment_reader = null;

		private unsafe void native_dispose()
		{
			environment_reader = null;
		}

		private unsafe void native_finalize()
		{
			environment_reader = null;
		}

		[HandleProcessCorruptedStateExceptions]
		protected sealed override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				try
				{
					native_dispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					native_finalize();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	}
	public sealed class HeaderReader : ElementReader
	{
		/// <summary>
		/// The header reader follows the same pattern: clear the pointer, then dispose the base.
		/// </summary>
		internal unsafe LiveSync.HeaderReader* header_reader = null;

		private unsafe void native_dispose()
		{
			header_reader = null;
		}

		private unsafe void native_finalize()
		{
			header_reader = null;
		}

		[HandleProcessCorruptedStateExceptions]
		protected sealed override unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if(disposing)
			{
				try
				{
					native_dispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					native_finalize();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	}
}
