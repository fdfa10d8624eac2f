/*
 * Writes annotations as an Excel XML Spreadsheet document built by string concatenation. It emits
 * a fixed header with styles and column titles, then a block of rows for each top-level
 * annotation, then a footer. Every cell comes from GetCellNode with a ss:MergeDown="0" attribute
 * that later string replacements rewrite or extend. The exact cell markup is therefore a contract
 * between the helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace PDFAnnotationList
{
	class XmlSpreadsheetWriter
	{
		public void Write( string filePath, IEnumerable<Annotation> annots )
		{
			var xml = new StringBuilder();
			xml.Append( GetHeader() );
			xml.Append( GetAnnotRows( annots ) );
			xml.Append( GetFooter() );
			File.WriteAllText( filePath, xml.ToString(), Encoding.UTF8 );
		}

		string GetHeader()
		{
			return @"<?xml version=""1.0""?>
<?mso-application progid=""Excel.Sheet""?>
<Workbook xmlns=""urn:schemas-microsoft-com:office:spreadsheet""
xmlns:x=""urn:schemas-microsoft-com:office:excel""
xmlns:ss=""urn:schemas-microsoft-com:office:spreadsheet"">
<Styles>
<Style ss:ID=""DateTimeFormat"">
<NumberFormat ss:Format=""yyyy/mm/dd\ hh:mm:ss;@""/>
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
<Cell ss:StyleID=""TitleRow""><Data ss:Type=""String"">Reply</Data></Cell>
</Row>
";
		}

		string GetAnnotRows( IEnumerable<Annotation> annots )
		{
			var sortedAnnot = new List<Annotation>( annots );
			// Annotations are ordered by modification date, oldest first. Undated ones carry
			// DateTime's default and sort first.
			sortedAnnot.Sort( (a, b) => a.ModifiedDate.CompareTo( b.ModifiedDate ) );
			var annotRows = new StringBuilder();
			foreach ( Annotation annot in sortedAnnot ) {
				List<string> replyRows = GetAnnotChildrenRows( annot );
				annotRows.AppendLine( @"<Row>" );
				string row = GetNumberCell( annot.PageNumber ) + GetStringCell( annot.Author ) + GetDateTimeCell( annot.CreationDate ) + GetDateTimeCell( annot.ModifiedDate ) + GetStringCell( annot.Contents );
				if (replyRows.Count > 0) {
					// The first five cells are merged down over the reply rows. For example, 3
					// replies give MergeDown="2", spanning this row plus the two reply rows below
					// it.
					row = row.Replace("ss:MergeDown=\"0\"", "ss:MergeDown=\"" + ( replyRows.Count - 1 ) + "\"" );
					string firstReplyRow = replyRows[0];
					// The first reply's cell is lifted out of its Row wrapper and placed in the
					// Reply column of the annotation's own row. The remaining replies follow as
					// separate rows.
					row += firstReplyRow.Substring( "<Row>".Length, firstReplyRow.Length - "<Row>".Length - "</Row>".Length );
				}
				annotRows.AppendLine( row );
				annotRows.AppendLine( @"</Row>" );
				for ( int ri = 1 ; ri < replyRows.Count; ri++ ) {
					annotRows.AppendLine( replyRows[ri] );
				}
			}
			return annotRows.ToString();
		}

		List<string> GetAnnotChildrenRows( Annotation annot )
		{
			var sortedReplies = new List<Annotation>( annot.Children );
			sortedReplies.Sort( (a, b) => a.ModifiedDate.CompareTo( b.ModifiedDate ) );
			var replyRows = new List<string>();
			foreach ( Annotation reply in sortedReplies ) {
				// ss:Index="6" puts each reply in the Reply column, because the merge covers the
				// first five columns of these rows. Replies to replies are flattened depth-first
				// right after their parent.
				replyRows.Add( "<Row>" + GetReplyCell( reply ).Replace( "<Cell", "<Cell ss:Index=\"6\"" ) + "</Row>" );
				replyRows.AddRange( GetAnnotChildrenRows( reply ) );
			}
			return replyRows;
		}

		string GetReplyCell( Annotation replyAnnot )
		{
			return GetStringCell( replyAnnot.Contents + "\n" + replyAnnot.Author + " " + replyAnnot.ModifiedDate.ToString() );
		}

		string GetFooter()
		{
			return @"</Table></Worksheet></Workbook>";
		}

	
		string GetDateTimeCell( DateTime date )
		{
			// The default DateTime, produced when a date is missing or undecodable, becomes an
			// empty string cell.
			if ( date == new DateTime() ) {
				return GetStringCell( "" );
			}
			string cell = GetCellNode( "DateTime", string.Format( "{0:yyyy-MM-dd}T{0:HH:mm:ss.fff}", date ) );
			return cell.Replace( "<Cell", "<Cell ss:StyleID=\"DateTimeFormat\"" );
		}

		string GetNumberCell( int number )
		{
			return GetCellNode( "Number", number.ToString() );
		}

		string GetStringCell( string str )
		{
			// The ampersand must be escaped first, or the ampersands in &lt; and &gt; would be
			// escaped again. Line breaks of any style end up as &#10; so they remain as in-cell
			// newlines.
			string result = str.Replace( "&", "&amp;" ).Replace( "<", "&lt;" ).Replace( ">", "&gt;" );
			result = result.Replace( "\r\n", "\n" );
			result = result.Replace( '\r', '\n' );
			result = result.Replace( "\n", "&#10;" );
			result = result.Replace( '\t', ' ' );
			return GetCellNode( "String", result );
		}

		string GetCellNode( string type, string value )
		{
			var cell = new StringBuilder();
			cell.Append( "<Cell ss:MergeDown=\"0\"><Data ss:Type=\"" ).Append( type ).Append( "\">" );
			cell.Append( value );
			cell.Append( "</Data></Cell>" );
			return cell.ToString();
		}
	}
}
