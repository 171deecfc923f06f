/*
 * Encodes Data as a base64 data URL whose MIME type comes from Name's extension. It renders the
 * URL as an embed element for PDFs and as an img otherwise, optionally followed by a download link
 * that reuses the same URL. Nothing renders when Data is null or empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace AlrivelComponents.Components;

/// <summary>Shows an image or a PDF held in Data; Name's extension says which.</summary>
public class EmbedMedia : ComponentBase
{
    [Parameter] public byte[] Data { get; set; }
    [Parameter] public string Name { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Parameter] public string CssStyle { get; set; }
    [Parameter] public bool ShowDownloadButton { get; set; }

    /// <summary>
    /// The extension is lowercased and loses its dot, so "Scan.JPG" gives image/jpeg and "a.png"
    /// gives image/png.
    /// </summary>
    private static string MimeType(string name) => Path.GetExtension(name ?? "").TrimStart('.').ToLowerInvariant() switch
    {
        "pdf" => "application/pdf",
        "jpg" => "image/jpeg",
        var ext => "image/" + ext
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Data is null || Data.Length == 0) return;
        var mime = MimeType(Name);
        // The whole file is inlined into the page, so the URL is about four thirds of Data's
        // length.
        var url = $"data:{mime};base64,{Convert.ToBase64String(Data)}";
        if (mime == "application/pdf")
        {
            builder.OpenElement(0, "embed");
            // Trim drops the trailing space when CssClass is null or empty.
            builder.AddAttribute(1, "class", ("embed-pdf " + CssClass).Trim());
            builder.AddAttribute(2, "type", mime);
        }
        else
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "class", CssClass);
            builder.AddAttribute(2, "alt", Name);
        }
        builder.AddAttribute(3, "style", CssStyle);
        builder.AddAttribute(4, "src", url);
        builder.CloseElement();
        if (!ShowDownloadButton) return;
        builder.OpenElement(5, "a");
        builder.AddAttribute(6, "class", "btn btn-outline-secondary m-1");
        builder.AddAttribute(7, "href", url);
        builder.AddAttribute(8, "download", Name);
        builder.AddContent(9, "Download " + Name);
        builder.CloseElement();
    }
}
