/*
 * Wraps a Process and exposes its exit state and id; disposing the wrapper disposes the Process.
 */
using System.Diagnostics;

namespace ElraLor.Abstractions.Processes;

public class NativeProcess : IProcess
{
    private readonly Process process;
    public NativeProcess(Process process) {
        this.process = process;
    }
    
    public bool HasExited => this.process.HasExited;
    public int Id => this.process.Id;

    public void Dispose() {
        this.process.Dispose();
    }
}
