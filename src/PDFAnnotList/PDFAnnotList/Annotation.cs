using System;
using System.Linq;
using iTextSharp.text.pdf;

namespace PDFAnnotList {
	/// <summary>
	/// Annotation class
	/// </summary>
	class Annotation {
		/// <summary>
		/// Annot Author
		/// </summary>
		public string Author { get; private set; }

		/// <summary>
		/// Annot Contents
		/// </summary>
		public string Contents { get; private set; }

		/// <summary>
		/// Annot Creation Date
		/// </summary>
		public DateTime CreationDate { get; private set; }

		/// <summary>
		/// Annot Modified Date
		/// </summary>
		public DateTime ModifiedDate { get; private set; }

		/// <summary>
		/// Annot Page Number
		/// </summary>
		public int PageNumber { get; private set; }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="annotDic">Annotation dictionary</param>
		public Annotation(PdfDictionary annotDic, int pageNumber) {
			// A missing or non-string entry comes back as an empty string, so Author and Contents
			// are never null.
			Author = GetString(annotDic, PdfName.T);
			Contents = GetString(annotDic, PdfName.CONTENTS);
			CreationDate = GetDateTime(annotDic, PdfName.CREATIONDATE);
			ModifiedDate = GetDateTime(annotDic, PdfName.M);
			PageNumber = pageNumber;
		}

		/// <summary>
		/// Get DateTime from PdfDictionary
		/// </summary>
		/// <param name="pdfDic">Pdf dictionary</param>
		/// <param name="pdfName">Pdf name</param>
		/// <returns>Specified DateTime</returns>
		private static DateTime GetDateTime(PdfDictionary pdfDic, PdfName pdfName) {
			// A missing or unparsable date falls back to the default DateTime, which the
			// spreadsheet writer outputs as an empty cell.
			try {
				return PdfDate.Decode(GetString(pdfDic, pdfName));
			} catch {
				return new DateTime();
			}
		}

		/// <summary>
		/// Get string from PdfDictionary
		/// </summary>
		/// <param name="pdfDic">Pdf dictionary</param>
		/// <param name="pdfName">Pdf name</param>
		/// <returns>Specified text string</returns>
		private static string GetString(PdfDictionary pdfDic, PdfName pdfName) {
			try {
				// An absent key or a non-string value throws on this cast or on the call below,
				// and the catch turns that into an empty string.
				var pdfObj = (PdfString)PdfReader.GetPdfObject(pdfDic.Get(pdfName));
				return pdfObj.ToUnicodeString();
			} catch {
				return "";
			}
		}
	}
}
