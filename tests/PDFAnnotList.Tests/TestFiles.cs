using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using iTextSharp.text;
using iTextSharp.text.pdf;

// Under Mono, test classes that first load iTextSharp on several threads at once
// may fail with "Method has zero rva"; the program itself uses one thread.
[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]

namespace PDFAnnotationList.Tests
{
	static class TestFiles
	{
		static readonly XNamespace Ss = "urn:schemas-microsoft-com:office:spreadsheet";

		// Writes a PDF with one page for each action, which adds that page's annotations.
		public static string WritePdf( params Action<PdfWriter>[] pages )
		{
			string path = Path.GetTempFileName();
			var document = new Document();
			using ( var stream = new FileStream( path, FileMode.Create ) ) {
				PdfWriter writer = PdfWriter.GetInstance( document, stream );
				document.Open();
				foreach ( Action<PdfWriter> page in pages ) {
					page( writer );
					// These pages hold only annotations. Without clearing PageEmpty, NewPage would
					// not start a new page, and the next action's annotations would join this one.
					writer.PageEmpty = false;
					document.NewPage();
				}
				// Close must run while the stream is still open, because it finishes writing the
				// file.
				document.Close();
			}
			return path;
		}

		public static PdfAnnotation Add( PdfWriter writer, string subtype, string contents, string modified, PdfAnnotation inReplyTo = null )
		{
			var annot = new PdfAnnotation( writer, new Rectangle( 10, 10, 50, 50 ) );
			annot.Put( PdfName.Subtype, new PdfName( subtype ) );
			annot.Put( PdfName.Contents, new PdfString( contents ) );
			// Every annotation gets the same author, and the export test checks for it.
			annot.Put( PdfName.T, new PdfString( "Alice" ) );
			annot.Put( PdfName.M, new PdfString( modified ) );
			if ( inReplyTo != null ) {
				// /IRT holds the parent's indirect reference, so the parent must be written by the
				// same writer.
				annot.Put( PdfName.Irt, inReplyTo.IndirectReference );
			}
			writer.AddAnnotation( annot );
			return annot;
		}

		// The spreadsheet's rows below the title row, each as its cells.
		public static List<XElement[]> ReadRows( string xmlPath )
		{
			return XDocument.Load( xmlPath ).Descendants( Ss + "Row" ).Skip( 1 )
				.Select( row => row.Elements( Ss + "Cell" ).ToArray() ).ToList();
		}

		public static string Attr( XElement cell, string name )
		{
			return (string)cell.Attribute( Ss + name );
		}
	}
}
