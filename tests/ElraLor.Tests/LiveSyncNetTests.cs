using LiveSyncNET;
using LiveSyncNET.Collada;
using Xunit;

namespace ElraLor.Tests;

[Collection("LiveSync apps")]
public class LiveSyncNetTests
{
    [Fact]
    public void WrittenDocumentReadsBackByIdAndExportsCollada()
    {
        string name = "roundtrip-" + Guid.NewGuid();
        DocumentWriter writer = DocumentCreator.CreateDocument(name, DocumentType.LiveSync, ActAppType.LORDERO, 1024);
        Assert.Null(DocumentCreator.CreateDocument(name, DocumentType.LiveSync, ActAppType.LORDERO, 1024));
        writer.WriteElement(7, Element.TypeMaterial, "Red").SetValues("color", 1, 0, 0, 1);
        ElementWriter mesh = writer.WriteElement(8, Element.TypeMesh, "Wall");
        mesh.SetValues("positions", 0, 0, 0, 1, 0, 0, 0, 1, 0);
        mesh.SetValues("indices", 0, 1, 2);
        mesh.SetText("material", "7");
        writer.Push(true);

        DocumentReader reader = DocumentOpener.OpenDocument(writer.DocumentId);
        Assert.Equal(new ulong[] { 7, 8 }, reader.ElementIds.OrderBy(id => id));
        ElementReader read = reader.ReadElement(8);
        Assert.Equal(Element.TypeMesh, read.Type);
        Assert.Equal(new double[] { 0, 1, 2 }, read.GetValues("indices"));

        string file = Path.Combine(Path.GetTempPath(), name + ".dae");
        var settings = new ColladaSettings { FilePath = file };
        Assert.True(ColladaExporter.SaveAsCollada(settings, reader));
        string dae = File.ReadAllText(file);
        Assert.Contains("<geometry id=\"mesh8\" name=\"Wall\"", dae);
        Assert.Contains("#material7", dae);
        File.Delete(file);
        reader.Close();
        writer.Close();
    }
}
