namespace ElraLor.LiveSync.Revit.Threading;

/// <summary>
/// Runs a method on the host's API thread and completes the task with its result.
/// </summary>
public interface IApiDispatcher
{
    Task<T> InvokeAsync<T>(Func<T> method, CancellationToken cancellationToken);
}
