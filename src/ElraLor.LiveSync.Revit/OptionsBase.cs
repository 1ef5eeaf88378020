namespace ElraLor.LiveSync.Revit;

/// <summary>
/// Base class for all live editing options
/// </summary>
public abstract class OptionsBase
{
  #region Properties

  /// <summary>Export Driver insertion point: object, center, floor</summary>
  public int InsertionPoint { get; set; }

  /// <summary>Skip interior details branch in Material property editor (will be replaced by AEC Material Appearance replacements)</summary>
  public bool SkipInteriorDetails { get; set; }

  /// <summary>Export Node-type elements (Furnitures and equipments, Fixtures, Generic models, Vegetation)</summary>
  public bool ExportNodes { get; set; }

  /// <summary>Export Light-type elements</summary>
  public bool ExportLights { get; set; }

  /// <summary>Export Face-type elements</summary>
  public bool ExportFaces { get; set; }

  /// <summary>Export Edge-type elements</summary>
  public bool ExportEdges { get; set; }

  /// <summary>Sync camera position when starting the plugin</summary>
  public bool CameraSyncOnStart { get; set; }

  #endregion

  /// <summary>
  /// Load defaults.
  /// </summary>
  protected virtual void LoadDefaults()
  {
    // 0 is the first insertion point choice; the summary lists object, center, floor.
    InsertionPoint = 0;
    SkipInteriorDetails = false;
    ExportNodes = true;
    ExportLights = true;
    ExportFaces = true;
    // These defaults must match the fallback values used when reading the registry.
    ExportEdges = false;
  }

  /// <summary>
  /// Applies the custom run properties to LiveSync run.
  /// </summary>
  /// <param name="connectionType">Connection type.</param>
  public virtual void ApplyCustomRunProperties(LiveSync.LiveSyncConnectionType connectionType)
  {
  }

  /// <summary>
  /// Loads the settings from registry.
  /// </summary>
  public abstract void LoadFromRegistry(Abstractions.Registry.IRegistryProvider registryProvider);
}
