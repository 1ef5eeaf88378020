/*
 * Holds the current-user registry subkey where exporter options persist.
 */
namespace ElraLor.LiveSync.Revit;

public class OptionsGlobal
{
  public const string RegKeyName = @"Software\Act-3D\PluginForRevit";

}
