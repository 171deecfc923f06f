// Stand-in for the HTML-to-PDF renderer PdfClient.PdfGetter: writes a plain PDF (Helvetica, A4) of the HTML's text.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace PdfClient;

public static class PdfGetter
{
    /// <summary>The PDF of the HTML's text, one line per block element; an A4 page turned sideways when landscape.</summary>
    public static Task<byte[]> SaveAsync(string html, bool landscape)
    {
        var (width, height) = landscape ? (842, 595) : (595, 842);
        var text = Regex.Replace(html ?? "", @"<(style|script|head)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        text = Regex.Replace(text, @"</t[dh]>(?=\s*<t[dh])", " | ", RegexOptions.IgnoreCase);
        text = Regex.Replace(text, @"</?(br|p|div|tr|li|h\d|table|ul|ol)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
        text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
        var perLine = (width - 80) / 5;
        var lines = text.Split('\n')
            .Select(x => Regex.Replace(x, @"\s+", " ").Trim())
            .Where(x => x.Length > 0)
            .SelectMany(x => Regex.Matches(x, $@".{{1,{perLine}}}(?=\s|$)|\S{{{perLine}}}").Select(m => m.Value.Trim()))
            .ToList();
        var pages = lines.Chunk((height - 80) / 14).DefaultIfEmpty([]).ToList();

        // Objects: 1 catalog, 2 page tree, 3 font, then a page and its content stream for each page.
        var objects = new List<string>
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            $"<< /Type /Pages /Kids [{string.Join(" ", pages.Select((_, i) => $"{4 + 2 * i} 0 R"))}] /Count {pages.Count} >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
        };
        foreach (var page in pages)
        {
            var stream = new StringBuilder($"BT /F1 10 Tf 14 TL 40 {height - 50} Td\n");
            foreach (var line in page)
                stream.Append('(').Append(Escape(line)).Append(") Tj T*\n");
            stream.Append("ET");
            objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {width} {height}] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count + 2} 0 R >>");
            objects.Add($"<< /Length {stream.Length} >>\nstream\n{stream}\nendstream");
        }

        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objects.Count; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets)
            pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Task.FromResult(Encoding.Latin1.GetBytes(pdf.ToString()));
    }

    /// <summary>PDF string escapes; characters outside Latin-1 become '?'.</summary>
    private static string Escape(string line) =>
        new(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Select(c => c > 255 ? '?' : c).ToArray());
}
