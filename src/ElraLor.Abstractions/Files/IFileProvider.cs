/*
 * Resolves a path to a single file entry or to a directory's contents.
 */
namespace ElraLor.Abstractions.Files;

public interface IFileProvider
{
    IFileInfo GetFileInfo(string subpath);
    IDirectoryContents GetDirectoryContents(string subpath);
}
