namespace LiveSyncNET
{
    using LiveSync;
    using std;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Use DocumentOpener.OpenDocument() to open/create a new scnz/stz document reader
    /// </summary>
    /// <seealso cref="DocumentReader" />
    public sealed class DocumentOpener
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
}
