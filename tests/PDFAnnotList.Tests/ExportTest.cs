/*
 * Builds a two-page PDF and exports its annotations to a spreadsheet. The first page holds a note,
 * two replies to it and a link, and the second page holds a polygon. The test then checks how the
 * rows, merged cells and reply cells are laid out.
 */
using System.IO;

using Xunit;

using static PDFAnnotationList.Tests.TestFiles;

namespace PDFAnnotationList.Tests
{
	public class ExportTest
	{
		[Fact]
		public void ExportsAnnotationsWithRepliesBesideTheirParent()
		{
			string pdf = WritePdf( writer => {
				var note = Add( writer, "Text", "Note", "D:20260101000000" );
				Add( writer, "Text", "First reply", "D:20260103000000", note );
				Add( writer, "Text", "Second reply", "D:20260104000000", note );
				Add( writer, "Link", "Link", "D:20260101000000" );
			}, writer => Add( writer, "Polygon", "Polygon", "D:20260102000000" ) );
			string xml = Path.GetTempFileName();

			new XmlSpreadsheetWriter().Write( xml, PDFAnnotationReader.Read( pdf ) );

			var rows = ReadRows( xml );
			// There are three rows: the note and its two replies fill two, the polygon takes the
			// third, and the link has no row.
			Assert.Equal( 3, rows.Count );
			Assert.Equal( new[] { "1", "Alice", "Note" }, new[] { rows[0][0].Value, rows[0][1].Value, rows[0][4].Value } );
			// A MergeDown of 1 stretches the note's first cell over the second reply's row.
			Assert.Equal( "1", Attr( rows[0][0], "MergeDown" ) );
			// An Index of 6 puts the first reply in the sixth column, beside the note's five
			// cells.
			Assert.Equal( "6", Attr( rows[0][5], "Index" ) );
			Assert.StartsWith( "First reply\nAlice ", rows[0][5].Value );
			// The second reply's row holds only its reply cell.
			Assert.Single( rows[1] );
			Assert.StartsWith( "Second reply\n", rows[1][0].Value );
			Assert.Equal( new[] { "2", "Polygon" }, new[] { rows[2][0].Value, rows[2][4].Value } );
		}
	}
}
