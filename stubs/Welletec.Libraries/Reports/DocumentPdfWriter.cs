// Stand-in for the maker's outside report engine (namespace Welletec.Reports): PDF export of a
// document, one or more PDF pages a document page: a heading from the page attributes, then the
// text of the page's elements.

using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using Welletec.Pdf;

namespace Welletec.Reports;

internal static class DocumentPdfWriter
{
    private const double _MARGIN = 40;

    private const string _FONT_FAMILY = "DejaVu Sans";

    // The PDF library's font cache is global; documents are exported one at a time.
    private static readonly object _Lock = new();

    public static void Write(Document document, Stream stream, ImageOptions options, PdfDocumentMetadata metadata)
    {
        lock (_Lock)
        {
            using var pdf = new PdfDocument();
            pdf.Info.Title = document.Description.Name;
            var headingFont = new XFont(_FONT_FAMILY, 12, XFontStyle.Bold);
            var textFont = new XFont(_FONT_FAMILY, 10);
            var headingBrush = options?.UseBlackWhiteColor == false ? XBrushes.DarkBlue : XBrushes.Black;
            // The first PDF page of each document page, for the bookmarks.
            var firstPdfPages = new List<PdfPage>();

            for (var index = 0; index < document.Pages.Count; index++)
            {
                var page = document.Pages[index];
                var pdfPage = pdf.AddPage();
                firstPdfPages.Add(pdfPage);
                var graphics = XGraphics.FromPdfPage(pdfPage);
                var y = _MARGIN;
                var width = pdfPage.Width.Point - 2 * _MARGIN;

                void DrawLine(string text, XFont font, XBrush brush)
                {
                    if (y + font.Height > pdfPage.Height.Point - _MARGIN)
                    {
                        graphics.Dispose();
                        pdfPage = pdf.AddPage();
                        graphics = XGraphics.FromPdfPage(pdfPage);
                        y = _MARGIN;
                    }
                    graphics.DrawString(text, font, brush, new XRect(_MARGIN, y, width, font.Height), XStringFormats.TopLeft);
                    y += font.Height * 1.2;
                }

                var heading = string.Join("  ", new[]
                {
                    $"{index + 1}/{document.Pages.Count}",
                    page.Attributes["TemplateName"]?.Value as string,
                    page.Attributes["DataSourceName"]?.Value as string,
                    page.Attributes["doc_code"]?.Value as string
                }.Where(part => !string.IsNullOrEmpty(part)));
                DrawLine(heading, headingFont, headingBrush);
                foreach (var element in page.Elements)
                    foreach (var line in (element.Text ?? string.Empty).Split('\n'))
                        foreach (var part in Wrap(graphics, line.TrimEnd('\r'), textFont, width))
                            DrawLine(part, textFont, XBrushes.Black);
                graphics.Dispose();
            }

            foreach (var bookmark in metadata?.Bookmarks ?? [])
                if (bookmark.PageIndex >= 0 && bookmark.PageIndex < firstPdfPages.Count)
                    pdf.Outlines.Add(bookmark.Title ?? string.Empty, firstPdfPages[bookmark.PageIndex]);

            pdf.Save(stream, false);
        }
    }

    /// <summary>
    /// Splits a line at spaces into parts that fit the width (a single longer word stays whole).
    /// </summary>
    private static IEnumerable<string> Wrap(XGraphics graphics, string line, XFont font, double width)
    {
        var current = string.Empty;
        foreach (var word in line.Split(' '))
        {
            var candidate = current.Length == 0 ? word : $"{current} {word}";
            if (current.Length > 0 && graphics.MeasureString(candidate, font).Width > width)
            {
                yield return current;
                current = word;
            }
            else
                current = candidate;
        }
        yield return current;
    }
}
