// Stand-in: the upper-case PdfName constants of iTextSharp 5 (PdfName.ANNOTS, PdfName.IRT, ...)
// that the code calls, handed on to the fields of the served package iTextSharp.LGPLv2.Core,
// which spells them PdfName.Annots, PdfName.Irt, ... and has no /Polygon or /PolyLine name.
using iTextSharp.text.pdf;

static class PdfNameAliases
{
	static readonly PdfName Polygon = new PdfName( "Polygon" );
	static readonly PdfName PolyLine = new PdfName( "PolyLine" );

	// The package's reader hands out the instance in StaticNames for a name it reads,
	// so the code's == holds for /Polygon and /PolyLine only once they stand there too.
	static PdfNameAliases()
	{
		PdfName.StaticNames["Polygon"] = Polygon;
		PdfName.StaticNames["PolyLine"] = PolyLine;
	}

	extension( PdfName )
	{
		public static PdfName CONTENTS => PdfName.Contents;
		public static PdfName CREATIONDATE => PdfName.Creationdate;
		public static PdfName ANNOTS => PdfName.Annots;
		public static PdfName SUBTYPE => PdfName.Subtype;
		public static PdfName IRT => PdfName.Irt;
		public static PdfName TEXT => PdfName.Text;
		public static PdfName HIGHLIGHT => PdfName.Highlight;
		public static PdfName UNDERLINE => PdfName.Underline;
		public static PdfName FREETEXT => PdfName.Freetext;
		public static PdfName LINE => PdfName.Line;
		public static PdfName SQUARE => PdfName.Square;
		public static PdfName CIRCLE => PdfName.Circle;
		public static PdfName POLYGON => Polygon;
		public static PdfName POLYLINE => PolyLine;
		public static PdfName SQUIGGLY => PdfName.Squiggly;
		public static PdfName STRIKEOUT => PdfName.Strikeout;
		public static PdfName STAMP => PdfName.Stamp;
		public static PdfName INK => PdfName.Ink;
	}
}
