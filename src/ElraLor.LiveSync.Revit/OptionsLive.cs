/*
 * Holds the live-sync export settings, beginning from the base defaults with camera sync turned
 * on, and reads and writes them under the current user's registry key named by
 * OptionsGlobal.RegKeyName. Loading uses CreateSubKey, while saving only opens the existing key
 * with write access, so a save does nothing when that key is missing. Any exception during either
 * step is swallowed. ApplyCustomRunProperties adjusts the settings for the chosen connection type.
 */
using ElraLor.Abstractions.Registry;
using ElraLor.LiveSync.Revit.LiveSync;
using Autodesk.Revit.UI;
using System;
using System.Globalization;

namespace ElraLor.LiveSync.Revit
{
    public class OptionsLive : OptionsBase
    {

        public OptionsLive() : base()
        {
            // LoadDefaults is sealed, so this call runs this class's version, which applies the
            // base defaults before turning on camera sync.
            LoadDefaults();
        }

        /// <summary>
        /// Load default settings
        /// </summary>
        protected override sealed void LoadDefaults()
        {
            base.LoadDefaults();
            this.CameraSyncOnStart = true;
        }

        public override void LoadFromRegistry(IRegistryProvider registryProvider)
        {
            try
            {
                using (IRegistryKey regKey = registryProvider.CurrentUser.CreateSubKey(OptionsGlobal.RegKeyName))
                {
                    if (regKey != null)
                    {
                        // A missing value falls back to the default passed to GetValue. A value
                        // that fails conversion throws, so properties assigned before it keep
                        // their new values and the rest stay unchanged.
                        InsertionPoint = System.Convert.ToInt32(regKey.GetValue("InsertionPointLive", 0), CultureInfo.InvariantCulture);
                        ExportNodes = System.Convert.ToBoolean(regKey.GetValue("ExportNodesLive", true), CultureInfo.InvariantCulture);
                        ExportLights = System.Convert.ToBoolean(regKey.GetValue("ExportLightsLive", true), CultureInfo.InvariantCulture);
                        ExportFaces = System.Convert.ToBoolean(regKey.GetValue("ExportFacesLive", true), CultureInfo.InvariantCulture);
                        ExportEdges = System.Convert.ToBoolean(regKey.GetValue("ExportEdgesLive", false), CultureInfo.InvariantCulture);
                        // This default is the integer 1, not a bool; Convert.ToBoolean turns it
                        // into true.
                        this.CameraSyncOnStart = System.Convert.ToBoolean(regKey.GetValue("CameraSyncOnStart", 1), CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        public virtual void SaveToRegistry(IRegistryProvider registryProvider)
        {
            try
            {
                // If the opened key is null, nothing is written.
                using (IRegistryKey regKey = registryProvider.CurrentUser.OpenSubKey(OptionsGlobal.RegKeyName, true))
                {
                    if (regKey != null)
                    {
                        regKey.SetValue("InsertionPointLive", InsertionPoint);
                        regKey.SetValue("ExportNodesLive", ExportNodes);
                        regKey.SetValue("ExportLightsLive", ExportLights);
                        regKey.SetValue("ExportFacesLive", ExportFaces);
                        regKey.SetValue("ExportEdgesLive", ExportEdges);
                        regKey.SetValue("CameraSyncOnStart", CameraSyncOnStart);
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Apply custom run properties
        /// </summary>
        public override void ApplyCustomRunProperties(LiveSyncConnectionType connectionType)
        {
            // Only LorderoView forces edge export on; every other type leaves the settings as
            // loaded.
            switch (connectionType)
            {
                case LiveSyncConnectionType.LorderoView:
                    ExportEdges = true;
                    break;
                default:
                    break;
            }
        }

    }

}
