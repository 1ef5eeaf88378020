/*
 * Round-trips text through NativeFileProvider's file info on a temp path. Lines split on both CRLF
 * and LF, text and bytes come back as written, and the byte count follows writes made to the file
 * later from outside the provider.
 */
using ElraLor.Abstractions.Files;
using Xunit;

namespace ElraLor.Tests;

public class FilesTests
{
    [Fact]
    public void FileProviderWritesAndReadsBack()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        IFileInfo file = new NativeFileProvider().GetFileInfo(path);
        file.WriteAllText("first\r\nsecond\n");
        try
        {
            Assert.Equal(new[] { "first", "second" }, file.ReadAllLines());
            Assert.Equal("first\r\nsecond\n", file.ReadAllText());
            // 5 bytes of first, 2 of CRLF, 6 of second and 1 of LF make 14.
            Assert.Equal(14, file.ReadAllBytes().Length);
            // The file info keeps the length it read first; the bytes follow the file as it is now.
            File.WriteAllText(path, "x");
            Assert.Equal("x"u8.ToArray(), file.ReadAllBytes());
            File.WriteAllText(path, new string('x', 20));
            Assert.Equal(20, file.ReadAllBytes().Length);
        }
        finally
        {
            file.Delete();
        }
        // A new file info taken after Delete reports that the file is gone.
        Assert.False(new NativeFileProvider().GetFileInfo(path).Exists);
    }
}
