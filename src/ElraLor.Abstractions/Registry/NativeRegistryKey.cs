/*
 * Wraps a RegistryKey as an IRegistryKey. Every subkey call passes its result through Wrap, so
 * each returned key owns its own RegistryKey and the caller must dispose it.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;
namespace ElraLor.Abstractions.Registry;

public class NativeRegistryKey : IRegistryKey
{
    private readonly RegistryKey registryKey;

    public NativeRegistryKey(RegistryKey key)
    {
        this.registryKey = key;
    }

    public void Dispose()
    {
        this.registryKey.Dispose();
    }

    public IRegistryKey CreateSubKey(string name)
        => Wrap(this.registryKey.CreateSubKey(name));
    
    public IRegistryKey CreateSubKey(string name, bool writable)
        => Wrap(this.registryKey.CreateSubKey(name, writable));
        
    /// <summary>
    /// RegistryKey.OpenSubKey returns null for a missing subkey, and Wrap passes that null on to
    /// the caller.
    /// </summary>
    public IRegistryKey OpenSubKey(string name)
        => Wrap(this.registryKey.OpenSubKey(name));
    
    public IRegistryKey OpenSubKey(string name, bool writable)
        => Wrap(this.registryKey.OpenSubKey(name, writable));
    
    public string[] GetSubKeyNames()
        => this.registryKey.GetSubKeyNames();
    
    public object GetValue(string name)
        => this.registryKey.GetValue(name);
    
    /// <summary>
    /// The default is returned when no value with that name exists.
    /// </summary>
    public object GetValue(string name, object defaultValue)
        => this.registryKey.GetValue(name, defaultValue);
    
    public void SetValue(string name, object value)
        => this.registryKey.SetValue(name, value);

    /// <summary>
    /// The attribute tells the compiler that the result is non-null whenever the argument is
    /// non-null.
    /// </summary>
    [return: NotNullIfNotNull("registryKey")]
    private static IRegistryKey? Wrap(RegistryKey? registryKey)
    {
        if (registryKey == null)
        {
            return null;
        }
        
        return new NativeRegistryKey(registryKey);
    }
}
