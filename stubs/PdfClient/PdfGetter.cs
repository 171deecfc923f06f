namespace PdfClient;

public static class PdfGetter
{
}
