// Stand-in for Telerik UI for Blazor: writes grid exports as CSV text or a one-sheet .xlsx workbook.
using System.Globalization;
using System.IO.Compression;
using System.Security;
using System.Text;

namespace Telerik.Blazor.Components
{
    internal static class SpreadsheetFile
    {
        private static string Text(object value) => Convert.ToString(value, CultureInfo.CurrentCulture) ?? "";

        public static byte[] Csv(List<string> titles, List<List<object>> rows)
        {
            static string Cell(object v) => "\"" + Text(v).Replace("\"", "\"\"") + "\"";
            var lines = rows.Select(r => string.Join(",", r.Select(Cell))).Prepend(string.Join(",", titles.Select(Cell)));
            return Encoding.UTF8.GetBytes(string.Join("\r\n", lines));
        }

        public static byte[] Xlsx(List<string> titles, List<List<object>> rows)
        {
            static string Cell(object v) => v is IConvertible and not (string or char or DateTime or bool or Enum)
                ? $"<c><v>{Convert.ToString(v, CultureInfo.InvariantCulture)}</v></c>"
                : $"<c t=\"inlineStr\"><is><t>{SecurityElement.Escape(Text(v))}</t></is></c>";
            var sheet = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            foreach (var row in rows.Prepend(titles.Cast<object>().ToList()))
                sheet.Append("<row>").Append(string.Concat(row.Select(Cell))).Append("</row>");
            sheet.Append("</sheetData></worksheet>");
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            var parts = new Dictionary<string, string>
            {
                ["[Content_Types].xml"] = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
                ["_rels/.rels"] = $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{rel}/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
                ["xl/workbook.xml"] = $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"{rel}\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
                ["xl/_rels/workbook.xml.rels"] = $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{rel}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
                ["xl/worksheets/sheet1.xml"] = sheet.ToString(),
            };
            using var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
                foreach (var (name, xml) in parts)
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                        writer.Write(xml);
            return stream.ToArray();
        }
    }
}
