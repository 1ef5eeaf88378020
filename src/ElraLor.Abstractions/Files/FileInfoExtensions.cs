/*
 * Adds whole-file read and write helpers to IFileInfo. Each helper opens a stream from the file,
 * does one full read or write, and disposes the stream before returning.
 */
using System.Text;

namespace ElraLor.Abstractions.Files;

public static class FileInfoExtensions {
    public static byte[] ReadAllBytes(this IFileInfo file) {
        // Sizing the buffer to the file length up front means it doesn't have to grow while the
        // copy runs.
        using (var memoryStream = new MemoryStream((int)file.Length)) {
            using (var stream = file.CreateReadStream()) {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }  
        }
    }

    public static string ReadAllText(this IFileInfo file)
    {
        using (var stream = file.CreateReadStream()) {
            // UTF-8 is the starting encoding, but the reader still switches if the stream begins
            // with a different byte order mark.
            using (var reader = new StreamReader(stream, Encoding.UTF8)) {
                return reader.ReadToEnd();
            }  
        }
    }


    public static void WriteAllBytes(this IFileInfo file, byte[] content)
    { 
        // FileMode.Create truncates an existing file or creates a new one, so no old content
        // survives the write.
        using (var stream = file.CreateWriteStream(FileMode.Create)) {
            stream.Write(content, 0, content.Length);
        }
    }
  
    public static void WriteAllText(this IFileInfo file, string text)
    {
        using (var stream = file.CreateWriteStream(FileMode.Create)) {
            using (var writer = new StreamWriter(stream)) {
                writer.Write(text);  
            }
        }
    }

    public static string[] ReadAllLines(this IFileInfo file)
    {
        using (var stream = file.CreateReadStream()) { 
            using (var reader = new StreamReader(stream)) {
                var result = new List<string>();
                while (true)
                {      
                    // ReadLine splits on \n, \r or \r\n and returns null at the end, so "a\nb\n"
                    // yields two lines, not three.
                    var str = reader.ReadLine();
                    if (str == null) {
                        break;
                    }
                    result.Add(str);
                }
                return result.ToArray();
            }
        }
    }

}
