/*
 * Wraps a DirectoryInfo as both an IFileInfo entry and a browsable directory. Enumeration lists
 * the immediate children, wrapping subdirectories as NativeDirectoryInfo and files as
 * NativeFileInfo, so callers can walk a tree one level at a time. The file-only members throw
 * here, so callers must check IsDirectory before using Length or either stream method.
 */
using System.Diagnostics.CodeAnalysis;

namespace ElraLor.Abstractions.Files;

public class NativeDirectoryInfo : IFileInfo, IDirectoryContents
{
    private readonly DirectoryInfo info;

    #region Enumeration

    /// <summary>
    /// Holds the wrapped child sequence. Because the projection is lazy, each child is wrapped only
    /// when enumeration reaches it.
    /// </summary>
    IEnumerable<IFileInfo>? entries;

    public NativeDirectoryInfo(DirectoryInfo info)
    {
        this.info = info;
    }

    public bool Exists => this.info.Exists;
    
    public void Create() {
        this.info.Create();
    }
    public long Length => throw new NotSupportedException();
    public string PhysicalPath => this.info.FullName;
    public string Name => this.info.Name;
    public DateTimeOffset LastModified => this.info.LastWriteTimeUtc;
    public bool IsDirectory => true;

    public Stream CreateReadStream()
    {
        throw new InvalidOperationException();
    }

    public Stream CreateWriteStream(FileMode mode)
    {
        throw new InvalidOperationException();
    }

    public void Delete() {
        this.info.Delete();
    }
    
    public IEnumerator<IFileInfo> GetEnumerator()
    {
        // EnsureInitialized runs on every call, so each enumeration lists the directory afresh
        // instead of reusing the last result.
        EnsureInitialized();
        return this.entries.GetEnumerator();
    }
    
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    [MemberNotNull(nameof(entries))]
    private void EnsureInitialized()
    {
        try {
            entries = this.info.EnumerateFileSystemInfos().Select<FileSystemInfo, IFileInfo>(
                fileSystemInfo =>
                {
                    switch (fileSystemInfo)
                    {
                        case DirectoryInfo directoryInfo:
                            return new NativeDirectoryInfo(directoryInfo);
                        case FileInfo fileInfo:
                            return new NativeFileInfo(fileInfo);
                        default:
                            // Any other FileSystemInfo subtype has no wrapper here, and meeting
                            // one ends the enumeration with an exception.
                            throw new ArgumentOutOfRangeException(nameof(fileSystemInfo));
                    };
                });
        } catch (DirectoryNotFoundException) {
            // A missing directory, or an I/O error when the listing starts, yields no entries
            // instead of an exception.
            entries = Array.Empty<IFileInfo>();
        } catch (IOException) {
            entries = Array.Empty<IFileInfo>();
        }
    }

    #endregion
}
