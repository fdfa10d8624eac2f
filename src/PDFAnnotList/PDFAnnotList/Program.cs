using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PDFAnnotList;

namespace PDFAnnotList {
	/// <summary>
	/// Main Program
	/// </summary>
	static class Program {

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() {
			// These calls must run before any dialog is created, so that the dialogs get visual
			// styles.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// Show open file dialog and get PDF path
			string pdfPath = ShowOpenFileDialog();
			// A cancelled dialog yields an empty path, which fails this check, so the program
			// exits silently.
			if (!File.Exists(pdfPath)) return;

			// A read or write failure is shown in a message box instead of ending the program with
			// an unhandled exception.
			try {
				// Read annotations
				PDFAnnotationReader reader = new PDFAnnotationReader();
				// The PDF is read before the save dialog opens, so a bad PDF is reported before
				// the user chooses an output file.
				ICollection<Annotation> annots = reader.Read(pdfPath);

				// Show save file dialog and get xml path
				string xmlPath = ShowSaveFileDialog();
				// An empty path means the save dialog was cancelled.
				if (xmlPath == "") return;

				// Write xml
				XmlSpreadsheetWriter writer = new XmlSpreadsheetWriter();
				writer.Write(xmlPath, annots);

			} catch (Exception e) {
				MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Show OpenFileDialog and get path
		/// </summary>
		/// <returns>File path</returns>
		private static string ShowOpenFileDialog() {
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "PDF Files (*.pdf)|*.pdf";
			dialog.Title = "Open";
			dialog.RestoreDirectory = true;
			if (dialog.ShowDialog() == DialogResult.OK) {
				return dialog.FileName;
			}
			return "";
		}

		/// <summary>
		/// Show SaveFileDialog and get path
		/// </summary>
		/// <returns>File path</returns>
		private static string ShowSaveFileDialog() {
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = "XML Spreadsheet (*.xml)|*.xml";
			dialog.Title = "Save";
			dialog.RestoreDirectory = true;
			if (dialog.ShowDialog() == DialogResult.OK) {
				return dialog.FileName;
			}
			return "";
		}
	}
}
