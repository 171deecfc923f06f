namespace AlrivelSchooling.Models;

public static class MiscellaneousText
{
    /// <summary>The HTML page that documents are printed in; "@body" is replaced by the document's content.</summary>
    public static string GetHtmlTemplate() => """
        <!DOCTYPE html>
        <html>
        <head>
        <meta charset="utf-8" />
        <style>
        body { font-family: Arial, sans-serif; font-size: 12px; }
        table { border-collapse: collapse; width: 100%; margin-bottom: 12px; }
        th, td { padding: 3px; }
        .text-center { text-align: center; } .text-end { text-align: right; } .fw-bold { font-weight: bold; }
        .text-success { color: green; } .text-danger { color: red; }
        </style>
        </head>
        <body>
        @body
        </body>
        </html>
        """;
}
