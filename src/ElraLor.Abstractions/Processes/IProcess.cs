/*
 * A started process that can be polled for exit and then released.
 */
namespace ElraLor.Abstractions.Processes;

public interface IProcess : IDisposable
{
    bool HasExited { get; }
    int Id { get; }
}
