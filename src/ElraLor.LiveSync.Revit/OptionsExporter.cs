using System;
using System.Globalization;

namespace ElraLor.LiveSync.Revit;

/// <summary>
/// Options values for settings regarding exporting.
/// </summary>
public class OptionsExporter : OptionsBase
{
  #region Properties

  /// <summary>Path to directory where exported DAE file will be saved</summary>
  public string FilePath { get; set; }

  /// <summary>Collect textures that are located only in document at the time of export</summary>
  public bool CollectTextures { get; set; }

  /// <summary>Embed base64-encoded textures inside DAE file</summary>
  public bool EmbedTextures { get; set; }

  /// <summary>Don't export Material library</summary>
  public bool StrictMode { get; set; }

  #endregion

  /// <summary>
  /// Initializes a new instance of the <see cref="OptionsExporter"/> class.
  /// </summary>
  public OptionsExporter()
  {
    // LoadDefaults is sealed here, so calling it from the constructor cannot reach an unexpected
    // override.
    LoadDefaults();
    // Exporter runs never sync the camera on start, regardless of the base default.
    CameraSyncOnStart = false;
    FilePath = string.Empty;
  }

  /// <summary>
  /// Load defaults.
  /// </summary>
  protected sealed override void LoadDefaults()
  {
    base.LoadDefaults();
    CollectTextures = true;
    EmbedTextures = false;
    StrictMode = false;
  }

  /// <summary>
  /// Loads the seettings from registry.
  /// </summary>
  public override void LoadFromRegistry(Abstractions.Registry.IRegistryProvider registryProvider)
  {
    try
    {
      using Abstractions.Registry.IRegistryKey? settings = registryProvider.CurrentUser.CreateSubKey(OptionsGlobal.RegKeyName);

      if (settings is not null)
      {
        // Stored booleans arrive as strings such as "True"; Convert handles both these and the
        // numeric fallbacks.
        InsertionPoint = Convert.ToInt32(settings.GetValue("InsertionPoint", 0), CultureInfo.InvariantCulture);
        SkipInteriorDetails = Convert.ToBoolean(settings.GetValue("SkipInteriorDetails", 0), CultureInfo.InvariantCulture);
        ExportNodes = Convert.ToBoolean(settings.GetValue("ExportNodes", 1), CultureInfo.InvariantCulture);
        ExportLights = Convert.ToBoolean(settings.GetValue("ExportLights", 1), CultureInfo.InvariantCulture);
        ExportFaces = Convert.ToBoolean(settings.GetValue("ExportFaces", 1), CultureInfo.InvariantCulture);
        ExportEdges = Convert.ToBoolean(settings.GetValue("ExportEdges", 0), CultureInfo.InvariantCulture);
        CollectTextures = Convert.ToBoolean(settings.GetValue("CollectTextures", 1), CultureInfo.InvariantCulture);
        EmbedTextures = Convert.ToBoolean(settings.GetValue("EmbedTextures", 0), CultureInfo.InvariantCulture);
        StrictMode = Convert.ToBoolean(settings.GetValue("StrictMode", 0), CultureInfo.InvariantCulture);
      }
    }
    catch (Exception)
    {
      // do not crash and take defaults
    }
  }

  /// <summary>
  /// Saves the options to registry.
  /// </summary>
  public virtual void SaveToRegistry(Abstractions.Registry.IRegistryProvider registryProvider)
  {
    // Failures are swallowed, so a failed save leaves earlier stored values unchanged without
    // notice.
    try
    {
      using Abstractions.Registry.IRegistryKey? settings = registryProvider.CurrentUser.CreateSubKey(OptionsGlobal.RegKeyName, true);

      if (settings is not null)
      {
        settings.SetValue("InsertionPoint", InsertionPoint);
        settings.SetValue("SkipInteriorDetails", SkipInteriorDetails);
        settings.SetValue("ExportNodes", ExportNodes);
        settings.SetValue("ExportLights", ExportLights);
        settings.SetValue("ExportFaces", ExportFaces);
        settings.SetValue("ExportEdges", ExportEdges);
        settings.SetValue("CollectTextures", CollectTextures);
        settings.SetValue("EmbedTextures", EmbedTextures);
        settings.SetValue("StrictMode", StrictMode);
      }
    }
    catch (Exception)
    {
      // do not crash
    }
  }
}
