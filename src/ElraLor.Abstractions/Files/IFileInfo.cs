/*
 * One file system entry, either a file or a directory, with metadata, stream access and deletion;
 * directory entries may reject the length and stream members.
 */
namespace ElraLor.Abstractions.Files;

public interface IFileInfo
{
    bool Exists { get; }
    long Length { get; }
    string? PhysicalPath { get; }
    string Name { get; }
    DateTimeOffset LastModified { get; }
    bool IsDirectory { get; }
    Stream CreateReadStream();
    Stream CreateWriteStream(FileMode mode);
    void Delete();
}
