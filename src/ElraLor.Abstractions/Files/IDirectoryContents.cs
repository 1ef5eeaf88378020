/*
 * A directory seen as an enumerable of entries, which can be created when it is missing.
 */
using System.Collections;

namespace ElraLor.Abstractions.Files;

public interface IDirectoryContents : IEnumerable<IFileInfo>, IEnumerable
{
    bool Exists { get; }
    void Create();
}
