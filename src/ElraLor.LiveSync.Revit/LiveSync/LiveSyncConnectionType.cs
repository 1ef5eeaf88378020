/*
 * Names the two kinds of viewer app that a live link can target.
 */
namespace ElraLor.LiveSync.Revit.LiveSync
{
	public enum LiveSyncConnectionType { LorderoPro, LorderoView }
}
