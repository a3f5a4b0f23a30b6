/*
 * Builds an A4 PDF of athlete accreditation cards and returns the path of the saved file. Export
 * sets up one page definition with a header, a content column of card rows and a footer, and
 * QuestPDF flows the rows onto as many pages as the list needs. Each row holds up to two cards,
 * and DrawCard fills each card's container with the athlete's fields. The demo flag adds DEMO
 * marks to the header, the footer and every card.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using RensaBex.Models;

namespace RensaBex.Services;

/// <summary>
/// Akreditasyon kartları PDF'i — 2 kart/satır, A4 portre
/// </summary>
public static class AccreditationPdfService
{
    /// <summary>
    /// Card width in millimetres; where it is used it is multiplied by 2.836 to get points, the
    /// unit ConstantItem takes by default.
    /// </summary>
    private const float CardW = 90f;  // mm
    private const float CardH = 55f;  // mm

    public static string Export(List<Athlete> athletes, string eventName, bool isDemoMode, string outputDir)
    {
        // CreateDirectory does nothing when the folder already exists, so repeated exports need no
        // check.
        Directory.CreateDirectory(outputDir);
        // The timestamp goes down to the minute, so two exports into the same folder within one
        // minute get the same file name.
        var path = Path.Combine(outputDir, $"Akreditasyon_{DateTime.Now:yyyyMMdd_HHmm}.pdf");

        Document.Create(doc =>
        {
            doc.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(10, Unit.Millimetre);
                page.DefaultTextStyle(x => x.FontFamily("Arial"));

                // Header
                page.Header().Column(c =>
                {
                    c.Item().Row(r =>
                    {
                        r.RelativeItem().Column(cc =>
                        {
                            cc.Item().Text("RensaBex — Akreditasyon Kartları")
                                .FontSize(14).Bold().FontColor("#4F8EF7");
                            cc.Item().Text(eventName)
                                .FontSize(10).FontColor("#8888AA");
                            cc.Item().Text($"{athletes.Count} sporcu  •  {DateTime.Now:dd.MM.yyyy}")
                                .FontSize(9).FontColor("#555570");
                        });
                        // The fixed 60-point box leaves the rest of the row width to the title
                        // column.
                        if (isDemoMode)
                            r.ConstantItem(60).AlignRight().AlignMiddle()
                                .Border(2).BorderColor("#EF4444").Padding(4)
                                .Text("DEMO").FontSize(16).Bold().FontColor("#EF4444");
                    });
                    c.Item().PaddingTop(4).LineHorizontal(1).LineColor("#2C2C40");
                });

                // Kartlar 2 sütun
                page.Content().PaddingTop(8).Column(col =>
                {
                    // Steps two athletes at a time; for example, 5 athletes give rows for indices
                    // 0–1, 2–3 and 4, and the last row holds one card.
                    for (int i = 0; i < athletes.Count; i += 2)
                    {
                        col.Item().Row(row =>
                        {
                            // 90 × 2.836 ≈ 255 points per card, so two cards plus the 8-point gap
                            // come to about 183 mm. That fits inside A4's 190 mm width after the
                            // 10 mm margins.
                            row.ConstantItem(CardW * 2.836f).Element(c => DrawCard(c, athletes[i], isDemoMode));
                            row.ConstantItem(8);
                            // With an odd count this skips the second card, so athletes[i + 1] is
                            // never read past the end.
                            if (i + 1 < athletes.Count)
                                row.ConstantItem(CardW * 2.836f).Element(c => DrawCard(c, athletes[i + 1], isDemoMode));
                        });
                        // The empty item only adds vertical space between card rows.
                        col.Item().PaddingBottom(6);
                    }
                });

                page.Footer().AlignCenter().Text(
                    $"RensaBex © 2026{(isDemoMode ? "  •  DEMO SÜRÜMÜ" : "")}"
                ).FontSize(8).FontColor("#555570");
            });
        }).GeneratePdf(path);

        return path;
    }

    /// <summary>
    /// Draws one card into the given container. The caller sets the card's width, and its height
    /// follows the content.
    /// </summary>
    private static void DrawCard(IContainer container, Athlete a, bool demo)
    {
        container.Background("#1A1A27").Border(1).BorderColor("#2C2C40").Padding(10)
            .Column(col =>
            {
                // Üst şerit
                col.Item().Background("#4F8EF7").Padding(4).Row(r =>
                {
                    r.RelativeItem().Text("RensaBex").FontSize(9).Bold().FontColor("#FFFFFF");
                    if (demo) r.ConstantItem(35).AlignRight().Text("DEMO").FontSize(8).Bold().FontColor("#EF4444");
                });

                col.Item().PaddingTop(6).Text(a.AdSoyad).FontSize(13).Bold().FontColor("#E8E8F2");
                // A null club prints as empty text, while the other fields show a dash.
                col.Item().PaddingTop(2).Row(r =>
                    r.RelativeItem().Text(a.Kulup ?? "").FontSize(9).FontColor("#8888AA"));

                col.Item().PaddingTop(6).LineHorizontal(0.5f).LineColor("#2C2C40");

                col.Item().PaddingTop(5).Row(r =>
                {
                    r.RelativeItem().Column(c =>
                    {
                        c.Item().Text("KATEGORİ").FontSize(7).FontColor("#555570");
                        c.Item().Text(a.Kategori ?? "—").FontSize(9).FontColor("#E8E8F2");
                    });
                    r.ConstantItem(8);
                    r.RelativeItem().Column(c =>
                    {
                        c.Item().Text("SİKLET").FontSize(7).FontColor("#555570");
                        c.Item().Text(a.Siklet ?? "—").FontSize(9).FontColor("#E8E8F2");
                    });
                    r.ConstantItem(8);
                    r.RelativeItem().Column(c =>
                    {
                        c.Item().Text("CİNSİYET").FontSize(7).FontColor("#555570");
                        // Only the exact value "E" prints Erkek; any other value, null included,
                        // prints Kadın.
                        c.Item().Text(a.Cinsiyet == "E" ? "Erkek" : "Kadın").FontSize(9).FontColor("#E8E8F2");
                    });
                });
            });
    }
}
