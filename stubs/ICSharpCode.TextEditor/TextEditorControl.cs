// Stand-in for the ICSharpCode.TextEditor library, which no package registry here serves:
// the editor is a read-only multiline text box; its folds are kept, not drawn.
using System.Windows.Forms;
using ICSharpCode.TextEditor.Document;

namespace ICSharpCode.TextEditor
{
	/// <summary>
	/// Class <c>TextEditorControl</c>. A read-only multiline text box with a document over its text
	/// </summary>
	public class TextEditorControl : TextBox
	{
		private IDocument document;
		/// <summary>
		/// The document over the control's text
		/// </summary>
		public IDocument Document
		{
			get { return document; }
		}

		/// <summary>
		/// Creates the control
		/// </summary>
		public TextEditorControl()
		{
			Multiline = true;
			// Read-only here; the library's editor starts editable.
			ReadOnly = true;
			WordWrap = false;
			ScrollBars = ScrollBars.Both;
			document = new DefaultDocument(this);
		}
	}
}
