/*
 * Turns a sequence of annotations into an Excel XML Spreadsheet document built as one string. It
 * is assembled as a fixed header (styles plus a bold title row), one row per annotation, then a
 * fixed footer. The string is written to the chosen path as UTF-8. The cell helpers escape text
 * and format dates, and all of them funnel through one plain cell builder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace PDFAnnotList {
	class XmlSpreadsheetWriter {
		public void Write(string filePath, IEnumerable<Annotation> annots) {
			StringBuilder xml = new StringBuilder();
			xml.Append(GetHeader());
			xml.Append(GetAnnotRows(annots));
			xml.Append(GetFooter());

			// Encoding.UTF8 emits a byte order mark, and an existing file at the path is
			// overwritten.
			File.WriteAllText(filePath, xml.ToString(), Encoding.UTF8);
		}

		private string GetHeader() {
			// Xml Spreadsheet Header
			return @"<?xml version=""1.0""?>
<?mso-application progid=""Excel.Sheet""?>
<Workbook xmlns=""urn:schemas-microsoft-com:office:spreadsheet""
xmlns:x=""urn:schemas-microsoft-com:office:excel""
xmlns:ss=""urn:schemas-microsoft-com:office:spreadsheet"">
<Styles>
<Style ss:ID=""DateTimeFormat"">
<NumberFormat ss:Format=""yyyy/mm/dd\ hh:mm;@""/>
</Style>
<Style ss:ID=""TitleRow"">
<Font ss:Bold=""1"" ss:Size=""11"" />
</Style>
</Styles>

<Worksheet ss:Name=""Sheet1"">
<Table>
<Row>
<Cell ss:StyleID=""TitleRow""><Data ss:Type=""String"">Page</Data></Cell>
<Cell ss:StyleID=""TitleRow""><Data ss:Type=""String"">Author</Data></Cell>
<Cell ss:StyleID=""TitleRow""><Data ss:Type=""String"">Creation</Data></Cell>
<Cell ss:StyleID=""TitleRow""><Data ss:Type=""String"">Modified</Data></Cell>
<Cell ss:StyleID=""TitleRow""><Data ss:Type=""String"">Comment</Data></Cell>
</Row>
";
		}

		private string GetAnnotRows(IEnumerable<Annotation> annots) {
			StringBuilder retVal = new StringBuilder();
			// The cell order here must match the header's title columns: Page, Author, Creation,
			// Modified, Comment.
			foreach (var annot in annots) {
				retVal.AppendLine("<Row>");
				retVal.AppendLine(GetNumberCell(annot.PageNumber));
				retVal.AppendLine(GetStringCell(annot.Author));
				retVal.AppendLine(GetDateTimeCell(annot.CreationDate));
				retVal.AppendLine(GetDateTimeCell(annot.ModifiedDate));
				retVal.AppendLine(GetStringCell(annot.Contents));
				retVal.AppendLine("</Row>");
			}
			return retVal.ToString();
		}

		private string GetFooter() {
			// Xml Spreadsheet Footer
			return @"</Table></Worksheet></Workbook>";
		}

		private string GetDateTimeCell(DateTime date) {
			// A default DateTime is what Annotation returns when a date is missing or unparsable,
			// so it becomes an empty string cell rather than year 0001.
			if (date == new DateTime()) {
				return GetStringCell("");
			}
			// Produces the yyyy-MM-ddTHH:mm:ss.fff form that DateTime cells expect, with
			// milliseconds and no time zone.
			string iso8601 = string.Format("{0:yyyy-MM-dd}T{0:HH:mm:ss.fff}", date);
			string cell = GetCellNode("DateTime", iso8601);
			// This relies on GetCellNode emitting the exact text "<Cell>".
			return cell.Replace("<Cell>", @"<Cell ss:StyleID=""DateTimeFormat"">");
		}

		private string GetNumberCell(int number) {
			return GetCellNode("Number", number.ToString());
		}

		private string GetStringCell(string str) {
			// Escape XML special characters
			string value = str.Replace("&", "&amp;");
			value = value.Replace("<", "&lt;");
			value = value.Replace(">", "&gt;");

			// Replace line break to &#10;
			value = value.Replace("\r\n", "\n");
			value = value.Replace('\r', '\n');
			value = value.Replace("\n", "&#10;");
			value = value.Replace('\t', ' ');

			return GetCellNode("String", value);
		}

		private string GetCellNode(string type, string value) {
			StringBuilder builder = new StringBuilder();
			// No escaping happens here, so callers must pass values that are already XML-safe.
			builder.Append(@"<Cell><Data ss:Type=""").Append(type).Append(@""">");
			builder.Append(value);
			builder.Append(@"</Data></Cell>");
			return builder.ToString();
		}
	}
}
