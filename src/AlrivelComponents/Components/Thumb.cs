using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace AlrivelComponents.Components;

/// <summary>A file icon for a file name: a badge with the file's extension (PDF, JPG, ...).</summary>
public class Thumb : ComponentBase
{
    [Parameter] public string FileName { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "thumb");
        builder.AddAttribute(2, "title", FileName);
        builder.AddContent(3, Path.GetExtension(FileName ?? "").TrimStart('.').ToUpperInvariant() is { Length: > 0 } ext ? ext : "FILE");
        builder.CloseElement();
    }
}
