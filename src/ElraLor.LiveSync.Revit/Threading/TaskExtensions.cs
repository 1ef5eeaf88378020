using System.Collections.Concurrent;

namespace ElraLor.LiveSync.Revit.Threading;

public static class TaskExtensions
{
    /// <summary>
    /// Tasks are collected only while AllowWaitingForBackgroundTasks is true.
    /// </summary>
    private static readonly ConcurrentBag<Task> Tasks = [];

    public static bool AllowWaitingForBackgroundTasks { get; set; }

    /// <summary>
    /// This method only purpose is to be able to easily find all places where this is called.
    /// Normal task awaiting hides the fact that an await is required to not proceed.
    /// This also catches exceptions in that task and rethrown them when awaiting again.
    /// </summary>
    public static void FireAndForget(this Task task, Action<Exception>? exceptionHandler)
    {
        if (AllowWaitingForBackgroundTasks)
        {
            Tasks.Add(task);
        }

        if (exceptionHandler is null)
        {
            return;
        }

        // Only faults reach the handler. Cancelled or successful tasks are never reported.
        task.ContinueWith(t => exceptionHandler(t.Exception!), TaskContinuationOptions.OnlyOnFaulted);
    }

    public static async Task WaitForBackgroundTasksAsync()
    {
        // Drains until empty. A faulted or cancelled task rethrows here and ends the drain,
        // leaving later tasks in the bag.
        while (Tasks.TryTake(out Task task))
        {
            await task;
        }
    }
}
