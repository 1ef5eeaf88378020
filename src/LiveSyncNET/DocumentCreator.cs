/*
 * Convenience overloads that create a document or ask open documents to close. Each overload fills
 * the missing arguments with DocumentType.LiveSync, ActAppType.All and, for creation, 5000.
 * Creation ends in the four-argument CreateDocument, and closing calls the native
 * request_close_all directly and returns its bool.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace LiveSyncNET
{
    public sealed partial class DocumentCreator
    {
        public static DocumentWriter CreateDocument([DisallowNull] String name, DocumentType type, ActAppType target_app)
        {
            // All three shorter overloads pass the same 5000 as the last argument, so they differ
            // only in type and target app.
            return CreateDocument(name, type, target_app, 5000);
        }

        public static DocumentWriter CreateDocument([DisallowNull] String name, DocumentType type)
        {
            return CreateDocument(name, type, ActAppType.All, 5000);
        }

        public static DocumentWriter CreateDocument([DisallowNull] String name)
        {
            return CreateDocument(name, DocumentType.LiveSync, ActAppType.All, 5000);
        }

        public static bool RequestCloseAll(DocumentType type, ActAppType target_app)
        {
            return LiveSync.DocumentCreator.request_close_all(type, target_app);
        }

        public static bool RequestCloseAll(DocumentType type)
        {
            return LiveSync.DocumentCreator.request_close_all(type, ActAppType.All);
        }

        public static bool RequestCloseAll()
        {
            return LiveSync.DocumentCreator.request_close_all(DocumentType.LiveSync, ActAppType.All);
        }
    }
}
