/*
 * Tests reading and writing on their own. ReaderTests builds PDFs with the TestFiles helpers and
 * checks the Annotation trees that PDFAnnotationReader.Read returns. WriterTests passes hand-built
 * Annotation trees to XmlSpreadsheetWriter and checks the XML rows it writes.
 */
using System;
using System.IO;
using System.Linq;

using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

using static PDFAnnotationList.Tests.TestFiles;

namespace PDFAnnotationList.Tests
{
	public class ReaderTests
	{
		[Fact]
		public void ListsOnlyAcceptedSubtypes()
		{
			string pdf = WritePdf( writer => {
				Add( writer, "Popup", "Popup", "D:20260101000000" );
				Add( writer, "Link", "Link", "D:20260101000000" );
				Add( writer, "PolyLine", "PolyLine", "D:20260101000000" );
				Add( writer, "Polygon", "Polygon", "D:20260101000000" );
			} );

			// Popup and Link are dropped, and PolyLine and Polygon come back in the order they
			// were added.
			Assert.Equal( new[] { "PolyLine", "Polygon" }, PDFAnnotationReader.Read( pdf ).Select( a => a.Contents ) );
		}

		[Fact]
		public void ReplyToAReplyLandsUnderThatReply()
		{
			string pdf = WritePdf( writer => {
				var note = Add( writer, "Text", "Note", "D:20260101000000" );
				var reply = Add( writer, "Text", "Reply", "D:20260102000000", note );
				Add( writer, "Text", "Reply to reply", "D:20260103000000", reply );
			} );

			// The reply to a reply nests under that reply, two levels below the note, not under
			// the note itself.
			Annotation read = Assert.Single( PDFAnnotationReader.Read( pdf ) );
			Annotation readReply = Assert.Single( read.Children );
			Assert.Equal( "Reply to reply", Assert.Single( readReply.Children ).Contents );
		}

		[Fact]
		public void ReplyWhoseParentIsNotListedOnItsPageStandsAlone()
		{
			PdfAnnotation note = null;
			// note is captured on page one so that page two can point its reply at it.
			string pdf = WritePdf( writer => note = Add( writer, "Text", "Note", "D:20260101000000" ), writer => {
				Add( writer, "Text", "Reply on the next page", "D:20260102000000", note );
				var link = Add( writer, "Link", "Link", "D:20260101000000" );
				Add( writer, "Text", "Reply to a link", "D:20260103000000", link );
			} );

			var read = PDFAnnotationReader.Read( pdf );
			// A parent on another page or of an unlisted subtype is not linked, so each reply is
			// listed on its own after the note.
			Assert.Equal( new[] { "Note", "Reply on the next page", "Reply to a link" }, read.Select( a => a.Contents ) );
			Assert.All( read, a => Assert.Empty( a.Children ) );
		}

		[Fact]
		public void AnnotationWithoutAuthorOrDatesReadsEmpty()
		{
			string pdf = WritePdf( writer => {
				// Only Subtype is set, with no T, M or creation date.
				var bare = new PdfAnnotation( writer, new Rectangle( 10, 10, 50, 50 ) );
				bare.Put( PdfName.Subtype, PdfName.Text );
				writer.AddAnnotation( bare );
			} );

			Annotation read = Assert.Single( PDFAnnotationReader.Read( pdf ) );
			// A missing author reads as an empty string, and missing dates read as the default
			// DateTime.
			Assert.Equal( "", read.Author );
			Assert.Equal( new DateTime(), read.CreationDate );
			Assert.Equal( new DateTime(), read.ModifiedDate );
		}
	}

	public class WriterTests
	{
		/// <summary>
		/// Builds an Annotation from a dictionary holding only Contents and M, and adds the given
		/// replies as its Children.
		/// </summary>
		static Annotation Note( string contents, string modified, params Annotation[] replies )
		{
			var dic = new PdfDictionary();
			dic.Put( PdfName.Contents, new PdfString( contents ) );
			dic.Put( PdfName.M, new PdfString( modified ) );
			var annot = new Annotation( dic, 1 );
			foreach ( Annotation reply in replies ) {
				annot.Children.Add( reply );
			}
			return annot;
		}

		static string Write( params Annotation[] annots )
		{
			string xml = Path.GetTempFileName();
			new XmlSpreadsheetWriter().Write( xml, annots );
			return xml;
		}

		[Fact]
		public void RowsFollowModifiedDateAndTheMergeCountsEveryReply()
		{
			// later is passed first, yet earlier's older modified date puts it in the first row.
			var later = Note( "Later", "D:20260103000000" );
			// Second reply is given first and holds a nested reply, which checks that replies are
			// sorted by date and flattened.
			var earlier = Note( "Earlier", "D:20260101000000",
				Note( "Second reply", "D:20260105000000", Note( "Reply to reply", "D:20260106000000" ) ),
				Note( "First reply", "D:20260104000000" ) );

			var rows = ReadRows( Write( later, earlier ) );

			Assert.Equal( "Earlier", rows[0][4].Value );
			// A MergeDown of 2 spans three reply rows, counting the nested reply.
			Assert.Equal( "2", Attr( rows[0][0], "MergeDown" ) );
			var replies = new[] { rows[0][5], rows[1].Single(), rows[2].Single() };
			Assert.Equal( new[] { "First reply", "Second reply", "Reply to reply" }, replies.Select( c => c.Value.Split( '\n' )[0] ) );
			// Every reply cell, nested or not, goes in column 6.
			Assert.All( replies, c => Assert.Equal( "6", Attr( c, "Index" ) ) );
			Assert.Equal( "Later", rows[3][4].Value );
			// A note without replies spans no extra rows.
			Assert.Equal( "0", Attr( rows[3][0], "MergeDown" ) );
		}

		[Fact]
		public void CellsEscapeTextKeepLineBreaksAndTypeDates()
		{
			// Both the \r\n pair and the lone \r must turn into a single &#10; in the file.
			string xml = Write( Note( "a & <b>\r\nc\rd", "D:20260615000000" ) );

			// The raw text is read here because parsing the XML would undo the escapes.
			Assert.Contains( ">a &amp; &lt;b&gt;&#10;c&#10;d<", File.ReadAllText( xml ) );
			var cells = ReadRows( xml )[0];
			Assert.Equal( "String", Attr( cells[2].Elements().Single(), "Type" ) );
			Assert.Equal( "", cells[2].Value );
			Assert.Equal( "DateTimeFormat", Attr( cells[3], "StyleID" ) );
			Assert.Equal( "DateTime", Attr( cells[3].Elements().Single(), "Type" ) );
			// Only the date prefix is checked, so the last digit of the day and the time are not
			// pinned.
			Assert.StartsWith( "2026-06-1", cells[3].Value );
		}
	}
}
