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
            Assert.Equal(14, file.ReadAllBytes().Length);
        }
        finally
        {
            file.Delete();
        }
        Assert.False(new NativeFileProvider().GetFileInfo(path).Exists);
    }
}
