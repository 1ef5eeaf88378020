using System.Text;
using Autodesk.Revit.DB;

namespace ElraLor.LiveSync.Revit.Export.Materials;

/// <summary>
/// DEBUG builds only: writes the source of a class with one string constant per property name that
/// the document's render appearances hold, those of their connected assets included.
/// </summary>
public class AssetPropertyNameConstantsGenerator
{
    public string Generate(Document document)
    {
        var names = new SortedSet<string>(StringComparer.Ordinal);
        foreach (AppearanceAssetElement appearance in new FilteredElementCollector(document).OfClass(typeof(AppearanceAssetElement)))
            Collect(appearance.GetRenderingAsset(), names);

        var source = new StringBuilder("namespace ElraLor.LiveSync.Revit.Export.Materials;\n\npublic static class AssetPropertyNameConstants\n{\n");
        foreach (var name in names)
            source.Append($"    public const string {new string(name.Where(c => char.IsLetterOrDigit(c) || c == '_').ToArray())} = \"{name}\";\n");
        return source.Append("}\n").ToString();
    }

    private static void Collect(Asset asset, SortedSet<string> names)
    {
        for (int i = 0; i < asset.Size; i++)
        {
            names.Add(asset[i].Name);
            if (asset[i].GetSingleConnectedAsset() is { } connected)
                Collect(connected, names);
        }
    }
}
