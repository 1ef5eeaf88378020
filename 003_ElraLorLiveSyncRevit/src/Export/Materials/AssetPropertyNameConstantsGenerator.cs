using System.Text;
using Autodesk.Revit.DB;

namespace ElraLor.LiveSync.Revit.Export.Materials;

/// <summary>
/// DEBUG builds only: writes the source of a class with one string constant per material name of
/// the document, for the material exporter to name them.
/// </summary>
public class AssetPropertyNameConstantsGenerator
{
    public string Generate(Document document)
    {
        var source = new StringBuilder("namespace ElraLor.LiveSync.Revit.Export.Materials;\n\npublic static class AssetPropertyNameConstants\n{\n");
        foreach (var name in new FilteredElementCollector(document).OfClass(typeof(Material)).Select(x => x.Name).Distinct().Order())
            source.Append($"    public const string {new string(name.Where(char.IsLetterOrDigit).ToArray())} = \"{name}\";\n");
        return source.Append("}\n").ToString();
    }
}
