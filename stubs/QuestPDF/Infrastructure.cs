// Stand-in for QuestPDF (not served by NuGet here), drawing through PDFsharp 6.
// Only the members RensaBex's AccreditationPdfService calls.
using QuestPDF.Fluent;

namespace QuestPDF.Infrastructure;

/// <summary>A slot that takes one element (see QuestPDF.Fluent.ContainerExtensions).</summary>
public interface IContainer { }

public interface IDocumentContainer
{
    void Page(Action<PageDescriptor> handler);
}

public enum Unit { Millimetre }

public sealed class TextStyle
{
    internal string? Family { get; private init; }

    public TextStyle FontFamily(string family) => new() { Family = family };
}
