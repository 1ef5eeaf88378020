/*
 * A registry key that opens or creates subkeys, lists subkey names, and reads or writes values;
 * each returned subkey is a separate disposable key.
 */
using Microsoft.Win32;
namespace ElraLor.Abstractions.Registry;

public interface IRegistryKey : IDisposable
{
    IRegistryKey? CreateSubKey(string name);
    IRegistryKey? CreateSubKey(string name, bool writable);
    IRegistryKey? OpenSubKey(string name);
    IRegistryKey? OpenSubKey(string name, bool writable);
    string[] GetSubKeyNames();
    object? GetValue(string? name);
    object? GetValue(string? name, object defaultValue);
    void SetValue(string name, object value);
}
