using Autodesk.Revit.UI;

namespace ElraLor.LiveSync.Revit.Threading;

/// <summary>
/// Runs queued delegates on the host's API thread through a single external event. Any thread may
/// enqueue work.
/// </summary>
public class ApiDispatcher : IApiDispatcher, IExternalEventHandler
{
    private readonly ExternalEvent externalEvent;
    private readonly Queue<Action> scheduledActions = new();
    private bool eventIsRaised;

    public ApiDispatcher()
    {
        externalEvent = ExternalEvent.Create(this);
    }


    /// <param name="method">Method to invoke</param>
    /// <param name="cancellationToken">
    ///     If you cancel after the dispatcher picked up your operation, the wait will be canceled but the
    ///     operation will still be done when the dispatcher gets around to it.
    /// </param>
    public Task<T> InvokeAsync<T>(Func<T> method, CancellationToken cancellationToken)
    {
        // Continuations run asynchronously, so awaiting code never resumes inside Execute while
        // the queue is being drained.
        TaskCompletionSource<T> tcs =
            new(TaskCreationOptions.RunContinuationsAsynchronously);
        CancellationTokenRegistration cancellation = cancellationToken.Register(() => tcs.TrySetCanceled(cancellationToken));

        lock (scheduledActions)
        {
            // The event is raised only once per batch. Execute clears the flag under the same lock
            // once the queue is empty, so a newly queued item always triggers a fresh raise.
            if (!eventIsRaised)
            {
                ExternalEventRequest raiseResult = externalEvent.Raise();

                if (raiseResult != ExternalEventRequest.Accepted)
                {
                    // On failure nothing is queued, and the caller gets an exception instead of a
                    // task; the cancellation callback is released with it.
                    cancellation.Dispose();
                    throw new InvalidOperationException($"Failed to raise external event: {raiseResult}");
                }

                eventIsRaised = true;
            }

            scheduledActions.Enqueue(() =>
            {
                try
                {
                    // Disposing the registration first means a cancel that arrives while method
                    // runs no longer completes the task.
                    cancellation.Dispose();

                    if (cancellationToken.IsCancellationRequested)
                    {
                        tcs.TrySetCanceled(cancellationToken);
                    }
                    else
                    {
                        T result = method();
                        tcs.TrySetResult(result);
                    }
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            });
        }

        return tcs.Task;
    }

    public void Execute(UIApplication app)
    {
        while (true)
        {
            Action? action;

            lock (scheduledActions)
            {
                if (scheduledActions.Count == 0)
                {
                    eventIsRaised = false;
                    break;
                }

                action = scheduledActions.Dequeue();
            }

            // Invoked outside the lock so an action can enqueue more work without blocking. That
            // work runs in this same loop.
            action.Invoke();
        }
    }

    public string GetName()
    {
        return "Lordero API Dispatcher";
    }
}

public static class ApiDispatcherExtensions
{
    /// <summary>
    /// Wraps the action to return null so it reuses the generic path.
    /// </summary>
    public static Task InvokeAsync(this IApiDispatcher dispatcher, Action method, CancellationToken cancellationToken)
    {
        return dispatcher.InvokeAsync<object?>(() =>
        {
            method();
            return null;
        }, cancellationToken);
    }
}
