/*
 * Opens URLs and starts programs, returning null when no process results.
 */
namespace ElraLor.Abstractions.Processes;

public interface IProcessProvider
{
    void OpenUrl(string url);
    IProcess? Start(string fileName);
    IProcess? Start(string fileName, string arguments);
}
