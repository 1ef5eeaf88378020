/*
 * Wraps a FileInfo as an IFileInfo, answering metadata from it and opening streams on its full
 * path.
 */
namespace ElraLor.Abstractions.Files;

public class NativeFileInfo : IFileInfo
{
    private readonly FileInfo info;
    public NativeFileInfo(FileInfo info)
    {
        this.info = info;
    }

    public bool Exists => this.info.Exists;
    public long Length => this.info.Length;
    public string PhysicalPath => this.info.FullName;
    public string Name => this.info.Name;
    public DateTimeOffset LastModified => this.info.LastWriteTimeUtc;
    public bool IsDirectory => false;

    public Stream CreateReadStream()
    {
        // Opens the file read-only while still letting other readers share it.
        return File.OpenRead(PhysicalPath);
    }
    
    public Stream CreateWriteStream(FileMode mode)
    {
        // FileShare.None holds the file exclusively until the returned stream is disposed; the
        // mode decides whether the call creates, truncates or appends.
        return File.Open(PhysicalPath, mode, FileAccess.Write, FileShare.None);
    }

    public void Delete() {
        this.info.Delete();
    }
}
