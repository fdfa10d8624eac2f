/*
 * Loads a PDF and collects its markup annotations page by page, nesting replies under the
 * annotation they answer. Each page's Annots array is filtered by subtype. Each kept entry is
 * keyed by its object and generation numbers, and its IRT (in-reply-to) reference is recorded.
 * RelateAnnotations then adds each reply to its parent's Children and returns only the top-level
 * entries. Replies are linked only within the same page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace PDFAnnotationList
{
	class PDFAnnotationReader
	{
		public static ICollection<Annotation> Read( string filePath )
		{
			var annots = new List<Annotation>();
			PdfReader reader = new PdfReader( new RandomAccessFileOrArray( filePath ), null );
			// iTextSharp numbers pages from 1, so the loop runs through NumberOfPages inclusive.
			for ( int pageNumber = 1; pageNumber <= reader.NumberOfPages; pageNumber++ ) {
				PdfDictionary page = reader.GetPageN( pageNumber );
				annots.AddRange( ReadPage( page, pageNumber ) );
			}
			return annots;
		}

		static List<Annotation> ReadPage( PdfDictionary pageDic, int pageNumber )
		{
			// ObjectLabel has reference equality, so this comparer is what lets a label built from
			// an IRT entry match the label built from the annotation's own reference.
			var annotations = new Dictionary<ObjectLabel, AnnotationRelation>( new ObjectLabelEqualityComparer() );
			PdfArray annotsDicts = (PdfArray)PdfReader.GetPdfObject( pageDic.Get( PdfName.ANNOTS ) );
			if ( annotsDicts == null ) {
				return new List<Annotation>();
			}
			// Each entry is read as an indirect reference because its object and generation
			// numbers form the key that IRT values point at. Dictionary.Add throws if the array
			// lists the same reference twice.
			foreach ( PdfIndirectReference indirectRef in annotsDicts.ArrayList ) {
				PdfDictionary annotDic = (PdfDictionary)PdfReader.GetPdfObject( indirectRef );
				PdfName subtype = (PdfName)annotDic.Get( PdfName.SUBTYPE );
				if ( AcceptAnnotation( subtype ) ) {
					annotations.Add( new ObjectLabel( indirectRef.Number, indirectRef.Generation ), CreateAnnotationRelation( annotDic, pageNumber ) );
				}
			}
			return RelateAnnotations( annotations );
		}

		static AnnotationRelation CreateAnnotationRelation( PdfDictionary annotDic, int pageNumber )
		{
			ObjectLabel inReplyTo = null;
			if ( annotDic.Contains( PdfName.IRT ) ) {
				PdfIndirectReference irt = annotDic.GetAsIndirectObject( PdfName.IRT );
				inReplyTo = new ObjectLabel( irt.Number, irt.Generation );
			}
			return new AnnotationRelation( new Annotation( annotDic, pageNumber ), inReplyTo );
		}

		static List<Annotation> RelateAnnotations( IDictionary<ObjectLabel, AnnotationRelation> annotations )
		{
			var nonRepliesAnnots = new List<Annotation>();
			foreach ( AnnotationRelation treatedAnnot in annotations.Values ) {
				// A reply whose target is on another page, or was dropped by AcceptAnnotation, is
				// listed as top-level. Order does not matter, because parents are found by lookup
				// and Children lists are shared objects.
				if ( treatedAnnot.InReplyTo == null || !annotations.ContainsKey( treatedAnnot.InReplyTo ) ) {
					nonRepliesAnnots.Add( treatedAnnot.Annotation );
				} else {
					annotations[treatedAnnot.InReplyTo].Annotation.Children.Add( treatedAnnot.Annotation );
				}
			}
			return nonRepliesAnnots;
		}


		/// <summary>
		/// Only these markup subtypes are kept. Any other subtype, including a missing one (null),
		/// is skipped.
		/// </summary>
		static bool AcceptAnnotation( PdfName annotSubType )
		{
			if ( annotSubType == PdfName.TEXT ) {
				return true;
			}
			if ( annotSubType == PdfName.HIGHLIGHT ) {
				return true;
			}
			if ( annotSubType == PdfName.UNDERLINE ) {
				return true;
			}
			if ( annotSubType == PdfName.FREETEXT ) {
				return true;
			}
			if ( annotSubType == PdfName.LINE ) {
				return true;
			}
			if ( annotSubType == PdfName.SQUARE ) {
				return true;
			}
			if ( annotSubType == PdfName.CIRCLE ) {
				return true;
			}
			if ( annotSubType == PdfName.POLYGON ) {
				return true;
			}
			if ( annotSubType == PdfName.POLYLINE ) {
				return true;
			}
			if ( annotSubType == PdfName.SQUIGGLY ) {
				return true;
			}
			if ( annotSubType == PdfName.STRIKEOUT ) {
				return true;
			}
			if ( annotSubType == PdfName.STAMP ) {
				return true;
			}
			if ( annotSubType == PdfName.INK ) {
				return true;
			}
			return false;
		}

		class ObjectLabel
		{
			public int ObjectNumber { get; private set; }
			public int GenerationNumber { get; private set; }
			public ObjectLabel( int objectNumber, int generationNumber )
			{
				ObjectNumber = objectNumber;
				GenerationNumber = generationNumber;
			}
		}

		class ObjectLabelEqualityComparer : IEqualityComparer<ObjectLabel>
		{
			public bool Equals( ObjectLabel a, ObjectLabel b )
			{
				return a.ObjectNumber == b.ObjectNumber && a.GenerationNumber == b.GenerationNumber;
			}

			public int GetHashCode( ObjectLabel label )
			{
				// For example, object 5 generation 0 hashes to 5. Different labels can collide,
				// and Equals settles those cases.
				return label.ObjectNumber ^ label.GenerationNumber;
			}
		}

		class AnnotationRelation
		{
			public Annotation Annotation { get; private set; }
			public ObjectLabel InReplyTo { get; private set; }

			public AnnotationRelation( Annotation annotation, ObjectLabel inReplyTo )
			{
				Annotation = annotation;
				InReplyTo = inReplyTo;
			}
		}
	}
}
