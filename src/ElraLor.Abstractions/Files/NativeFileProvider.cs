/*
 * Treats each subpath as an ordinary file system path, so a relative path resolves against the
 * process's current directory.
 */
namespace ElraLor.Abstractions.Files;

public class NativeFileProvider : IFileProvider
{
    public IFileInfo GetFileInfo(string subpath)
        => new NativeFileInfo(new FileInfo(subpath));
    
    public IDirectoryContents GetDirectoryContents(string subpath)
        => new NativeDirectoryContents(new NativeDirectoryInfo(new DirectoryInfo(subpath)));
}
