using System.Collections.Generic;
using System.Linq;
using iTextSharp.text.pdf;

namespace PDFAnnotList {
	/// <summary>
	/// Class for reading PDF annialtions
	/// </summary>
	class PDFAnnotationReader {

		/// <summary>
		/// Read the annotations from a PDF file
		/// </summary>
		/// <param name="filePath">PDF file path</param>
		/// <returns>Annotation collection</returns>
		public ICollection<Annotation> Read(string filePath) {

			List<Annotation> annots = new List<Annotation>();

			PdfReader reader = new PdfReader(new RandomAccessFileOrArray(filePath), null);

			// iTextSharp page numbers are 1-based, so the loop runs through NumberOfPages
			// inclusive. The index is also the page number stored with each annotation.
			for (int i = 1; i <= reader.NumberOfPages; i++) {
				PdfDictionary pageDic = reader.GetPageN(i);
				annots.AddRange(ReadPage(pageDic, i));
			}

			return annots;
		}

		/// <summary>
		/// Read the annotaions from the PDF page
		/// </summary>
		/// <param name="pageDic">PDF page dictionary for annotations</param>
		/// <param name="pageNumber">Page number</param>
		/// <returns>Annotation collection</returns>
		private static List<Annotation> ReadPage(PdfDictionary pageDic, int pageNumber) {

			List<Annotation> retVal = new List<Annotation>();

			// GetPdfObject resolves indirect references. A page with no /Annots entry yields null,
			// so that page contributes no rows.
			PdfArray annots = (PdfArray)PdfReader.GetPdfObject(pageDic.Get(PdfName.ANNOTS));
			if(annots == null) {
				return retVal;
			}

			foreach (var elem in annots.ArrayList) {
				// Array elements are usually indirect references, so each one is resolved before
				// the cast.
				PdfDictionary annotDic = (PdfDictionary)PdfReader.GetPdfObject(elem);
				PdfName annotSubType = (PdfName)annotDic.Get(PdfName.SUBTYPE);
				if (AcceptAnnotation(annotSubType)) {
					retVal.Add(new Annotation(annotDic, pageNumber));
				}
			}
			return retVal;
		}
		/// <summary>
		/// Check whether to accept the annotations
		/// </summary>
		/// <param name="annotSubType">Annotation SubType</param>
		/// <returns>True if accept</returns>
		private static bool AcceptAnnotation(PdfName annotSubType) {
			// Only these markup subtypes are listed. Every other subtype, and a missing one
			// (null), returns false and is left out of the output.
			if (annotSubType == PdfName.TEXT) return true;
			if (annotSubType == PdfName.HIGHLIGHT) return true;
			if (annotSubType == PdfName.UNDERLINE) return true;
			if (annotSubType == PdfName.FREETEXT) return true;
			if (annotSubType == PdfName.LINE) return true;
			if (annotSubType == PdfName.SQUARE) return true;
			if (annotSubType == PdfName.CIRCLE) return true;
			if (annotSubType == PdfName.POLYGON) return true;
			if (annotSubType == PdfName.POLYLINE) return true;
			if (annotSubType == PdfName.SQUIGGLY) return true;
			if (annotSubType == PdfName.STRIKEOUT) return true;
			if (annotSubType == PdfName.STAMP) return true;
			if (annotSubType == PdfName.INK) return true;
			return false;
		}
	}
}
