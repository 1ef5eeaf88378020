/*
 * Exposes the registry roots. Each property read creates a fresh wrapper, and OpenBaseKey opens a
 * hive in the requested registry view.
 */
using Microsoft.Win32;

namespace ElraLor.Abstractions.Registry;

public class NativeRegistryProvider : IRegistryProvider
{
    public IRegistryKey CurrentUser => new NativeRegistryKey(global::Microsoft.Win32.Registry.CurrentUser);
    public IRegistryKey LocalMachine => new NativeRegistryKey(global::Microsoft.Win32.Registry.LocalMachine);
    public IRegistryKey OpenBaseKey(RegistryHive hive, RegistryView view) => new NativeRegistryKey(RegistryKey.OpenBaseKey(hive, view));
}
