/*
 * Maps a MIME type string, read through the bound value's ToString, to one of three glyph strings.
 * PDF gets one glyph and four spreadsheet types share another. Null, blank or any other value
 * falls back to the generic document glyph.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace RalneNix.AppShell.PlanDocuments
{
    public class DocIconConverter : IValueConverter
    {
        private const string DocGlyph = "\ue800";
        private const string ExcelGlyph = "\ue801";
        private const string PdfGlyph = "\ue802";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value?.ToString() yields null for a null value, so null, empty and whitespace-only
            // values all return DocGlyph here.
            if (string.IsNullOrWhiteSpace(value?.ToString()))
                return DocGlyph;

            // Matching is exact and case-sensitive, so "APPLICATION/PDF" reaches the default
            // branch.
            switch (value?.ToString())
            {
                case "application/pdf":
                    return PdfGlyph;
                case "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet":
                case "application/vnd.ms-excel.sheet.binary.macroEnabled.12":
                case "application/vnd.ms-excel":
                case "application/vnd.ms-excel.sheet.macroEnabled.12":
                    return ExcelGlyph;
                default:
                    return DocGlyph;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
