/*
 * Starts processes through System.Diagnostics.Process and wraps each started process as a
 * NativeProcess.
 */
using System.Diagnostics;

namespace ElraLor.Abstractions.Processes;

public class NativeProcessProvider : IProcessProvider
{
    public void OpenUrl(string url)
    {
        // Shell execution lets the operating system pass the URL to its default handler; the
        // resulting Process is not kept.
        Process.Start(new ProcessStartInfo {
            FileName = url,
            UseShellExecute = true
        });
    }
    
    public IProcess? Start(string fileName)
        => Wrap(Process.Start(fileName));
    
    public IProcess? Start(string fileName, string arguments)
        => Wrap(Process.Start(fileName, arguments));
    
    private IProcess? Wrap(Process? process)
    {
        // Process.Start can return null when no new process was started, and that null passes
        // through unchanged.
        if (process == null)
        {
            return null;
        }
        return new NativeProcess(process);
    }
}
