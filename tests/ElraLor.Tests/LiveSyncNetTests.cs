/*
 * Writes a one-element LiveSync document and reopens it by its id. It checks that the element's
 * type, name, numeric values and text come back. It then checks that a buffer view yields the keys
 * it wraps in order, and that a default view yields nothing.
 */
using LiveSyncNET;
using Xunit;

namespace ElraLor.Tests;

[Collection("LiveSync apps")]
public class LiveSyncNetTests
{
    [Fact]
    public unsafe void WrittenDocumentReadsBackByIdAndBufferViewsStepThroughTheirKeys()
    {
        DocumentWriter writer = DocumentCreator.CreateDocument("roundtrip-" + Guid.NewGuid(), DocumentType.LiveSync, ActAppType.LORDERO, 1024);
        ElementWriter mesh = writer.WriteElement(8, Element.TypeMesh, "Wall");
        mesh.SetValues("indices", 0, 1, 2);
        mesh.SetText("material", "7");
        // The reader is opened only after Push, so the read-back checks see the pushed state.
        writer.Push(true);

        DocumentReader reader = DocumentOpener.OpenDocument(writer.DocumentId);
        ElementReader read = reader.ReadElement(8);
        Assert.Equal(Element.TypeMesh, read.Type);
        Assert.Equal("Wall", read.Name);
        Assert.Equal(new double[] { 0, 1, 2 }, read.GetValues("indices"));
        Assert.Equal("7", read.GetText("material"));
        // Id 9 was never written, so ReadElement gives null rather than throwing.
        Assert.Null(reader.ReadElement(9));
        reader.Close();
        writer.Close();

        var keys = new List<global::LiveSync.AnimationKey> { new() { time = 1 }, new() { time = 5 } };
        // The handle wraps keys with times 1 and 5, and the view yields their Time values in list
        // order.
        using var view = new AnimatedNodeBufferView(global::LiveSync.Handles.New<global::LiveSync.AnimatedBoneBufferView>(keys));
        Assert.Equal(new[] { 1, 5 }, view.Select(key => key.Time));
        Assert.Empty(new AnimatedNodeBufferView());

        // An enumerator disposed twice, by hand and then by a using block, deletes its iterator once.
        using (var bones = new AnimationDataBufferView().GetEnumerator())
            bones.Dispose();
    }
}
