/*
 * Runs the tool as a two-dialog sequence: pick a PDF, read its annotations, pick an output path,
 * and write them as an XML spreadsheet. Cancelling either dialog ends the program silently. Any
 * exception from reading or writing is shown in an error box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace PDFAnnotationList
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault( false );
			string openFilePath = ShowOpenFileDialog();
			// A cancelled dialog returns an empty string, which File.Exists rejects.
			if ( !File.Exists( openFilePath ) ) {
				return;
			}
			try {
				ICollection<Annotation> annots = PDFAnnotationReader.Read( openFilePath );
				// The save dialog appears only after reading succeeds, so a bad PDF reports its
				// error before any output path is asked for.
				string saveFilePath = ShowSaveFileDialog();
				if ( string.IsNullOrEmpty( saveFilePath ) ) {
					return;
				}
				var writer = new XmlSpreadsheetWriter();
				writer.Write( saveFilePath, annots );
			} catch ( Exception e ) {
				MessageBox.Show( e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		static string ShowOpenFileDialog()
		{
			var ofd = new OpenFileDialog();
			ofd.Filter = "PDF Files (*.pdf)|*.pdf";
			ofd.Title = "Open";
			ofd.RestoreDirectory = true;
			if ( ofd.ShowDialog() == DialogResult.OK ) {
				return ofd.FileName;
			}
			return "";
		}

		static string ShowSaveFileDialog()
		{
			var sfd = new SaveFileDialog();
			sfd.Filter = "XML Spreadsheet (*.xml)|*.xml";
			sfd.Title = "Save";
			sfd.RestoreDirectory = true;
			if ( sfd.ShowDialog() == DialogResult.OK ) {
				return sfd.FileName;
			}
			return "";
		}
	}
}
