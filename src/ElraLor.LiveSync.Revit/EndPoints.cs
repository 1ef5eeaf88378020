/*
 * Holds the two web addresses the add-in links to; Create builds the support one from the Revit
 * number, escaped for a query value, and the add-in's short version.
 */
namespace ElraLor.LiveSync.Revit
{
	public class EndPoints
	{
		public required string UrlLorderoWww { get; init; }
		public required string UrlPluginSupport { get; init; }

		public static EndPoints Create(RevitVersionInformation revitVersion, LorderoVersionInformation lorderoVersion) => new()
		{
			UrlLorderoWww = "https://lordero.com",
			UrlPluginSupport = $"https://lordero.com/support/livesync-revit?revit={Uri.EscapeDataString(revitVersion.RevitNumber)}&version={lorderoVersion.AssemblyShortVersion}",
		};
	}
}
