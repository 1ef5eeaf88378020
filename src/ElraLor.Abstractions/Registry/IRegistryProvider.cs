/*
 * Supplies root registry keys, including a chosen hive opened in a chosen view.
 */
using Microsoft.Win32;
namespace ElraLor.Abstractions.Registry;

public interface IRegistryProvider
{
    IRegistryKey CurrentUser { get; }
    IRegistryKey LocalMachine { get; }
    IRegistryKey OpenBaseKey(RegistryHive hive, RegistryView view);
}
