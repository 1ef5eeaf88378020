/*
 * Adapts a NativeDirectoryInfo to IDirectoryContents by forwarding enumeration, existence checks
 * and creation to it, so both views of a directory share one underlying DirectoryInfo.
 */
using System.Collections;

namespace ElraLor.Abstractions.Files;

public class NativeDirectoryContents : IDirectoryContents
{
    private readonly NativeDirectoryInfo info;
    public NativeDirectoryContents(NativeDirectoryInfo info)
    {
        this.info = info;
    }

    public IEnumerator<IFileInfo> GetEnumerator()
    {
        return this.info.GetEnumerator();
    }
    
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public bool Exists => this.info.Exists;
    
    public void Create() {
        this.info.Create();
    }
}
