/*
 * Turns one PDF annotation dictionary into a plain object holding author, text, dates and page,
 * plus a Children list that the reader fills with replies. Unreadable entries become an empty
 * string or the default DateTime instead of an exception.
 */
using System;
using System.Collections.Generic;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace PDFAnnotationList
{
	class Annotation
	{
		public string Author { get; private set; }
		public string Contents { get; private set; }
		public IList<Annotation> Children { get { return _children; } }
		public DateTime CreationDate { get; private set; }
		public DateTime ModifiedDate { get; private set; }
		public int PageNumber { get; private set; }

		private IList<Annotation> _children = new List<Annotation>();

		public Annotation( PdfDictionary annotDic, int pageNumber )
		{
			Author = GetString( annotDic, PdfName.T );
			Contents = GetString( annotDic, PdfName.CONTENTS );
			CreationDate = GetDateTime( annotDic, PdfName.CREATIONDATE );
			ModifiedDate = GetDateTime( annotDic, PdfName.M );
			PageNumber = pageNumber;
		}

		/// <summary>
		/// Any exception from decoding yields DateTime's default value, which XmlSpreadsheetWriter
		/// writes as an empty cell.
		/// </summary>
		private static DateTime GetDateTime( PdfDictionary pdfDic, PdfName pdfName )
		{
			try {
				return PdfDate.Decode( GetString( pdfDic, pdfName ) );
			} catch {
				return new DateTime();
			}
		}

		private static string GetString( PdfDictionary pdfDic, PdfName pdfName )
		{
			try {
				// A missing entry or a non-string value makes this line throw, and the catch
				// returns an empty string.
				PdfString pdfString = (PdfString)PdfReader.GetPdfObject( pdfDic.Get( pdfName ) );
				return pdfString.ToUnicodeString();
			} catch {
				return "";
			}
		}
	}
}
