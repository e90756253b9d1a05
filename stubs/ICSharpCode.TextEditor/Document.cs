// Stand-in for the ICSharpCode.TextEditor library, which no package registry here serves:
// a document over a control's text, and the foldings that a strategy finds in it.
using System.Collections.Generic;
using System.Windows.Forms;

namespace ICSharpCode.TextEditor.Document
{
	/// <summary>
	/// Interface <c>IDocument</c>. A text and its foldings
	/// </summary>
	public interface IDocument
	{
		/// <summary>
		/// The whole text
		/// </summary>
		string TextContent { get; }

		/// <summary>
		/// The foldings of the text
		/// </summary>
		FoldingManager FoldingManager { get; }

		/// <summary>
		/// Gives the line that holds an offset
		/// </summary>
		/// <param name="offset">Offset in the text</param>
		LineSegment GetLineSegmentForOffset(int offset);
	}

	/// <summary>
	/// Class <c>DefaultDocument</c>. The document over a control's text
	/// </summary>
	public class DefaultDocument : IDocument
	{
		private Control owner;
		private FoldingManager foldingManager;

		/// <summary>
		/// Creates the document over a control's text
		/// </summary>
		/// <param name="owner">Control that holds the text</param>
		public DefaultDocument(Control owner)
		{
			this.owner = owner;
			foldingManager = new FoldingManager(this);
		}

		/// <summary>
		/// The control's text
		/// </summary>
		public string TextContent
		{
			get { return owner.Text; }
		}

		/// <summary>
		/// The foldings of the text
		/// </summary>
		public FoldingManager FoldingManager
		{
			get { return foldingManager; }
		}

		/// <summary>
		/// Gives the line, counted from 0, that holds an offset
		/// </summary>
		/// <param name="offset">Offset in the text</param>
		public LineSegment GetLineSegmentForOffset(int offset)
		{
			return new LineSegment(TextContent.Substring(0, offset).Split('\n').Length - 1);
		}
	}

	/// <summary>
	/// Class <c>LineSegment</c>. A line of a document
	/// </summary>
	public class LineSegment
	{
		private int lineNumber;
		/// <summary>
		/// Number of the line, counted from 0
		/// </summary>
		public int LineNumber
		{
			get { return lineNumber; }
		}

		/// <summary>
		/// Creates the line
		/// </summary>
		/// <param name="lineNumber">Number of the line, counted from 0</param>
		public LineSegment(int lineNumber)
		{
			this.lineNumber = lineNumber;
		}
	}

	/// <summary>
	/// Kinds of fold
	/// </summary>
	public enum FoldType
	{
		/// <summary>
		/// A named region
		/// </summary>
		Region
	}

	/// <summary>
	/// Class <c>FoldMarker</c>. A foldable part of a document
	/// </summary>
	public class FoldMarker
	{
		private int startLine;
		/// <summary>
		/// First line of the fold
		/// </summary>
		public int StartLine
		{
			get { return startLine; }
		}

		private int endLine;
		/// <summary>
		/// Last line of the fold
		/// </summary>
		public int EndLine
		{
			get { return endLine; }
		}

		private string foldText;
		/// <summary>
		/// Text shown for the folded part
		/// </summary>
		public string FoldText
		{
			get { return foldText; }
		}

		/// <summary>
		/// Creates the fold; columns and type are not kept, as folds are not drawn
		/// </summary>
		public FoldMarker(IDocument document, int startLine, int startColumn, int endLine, int endColumn, FoldType foldType, string foldText)
		{
			this.startLine = startLine;
			this.endLine = endLine;
			this.foldText = foldText;
		}
	}

	/// <summary>
	/// Interface <c>IFoldingStrategy</c>. Finds the folds of a document
	/// </summary>
	public interface IFoldingStrategy
	{
		/// <summary>
		/// Finds the folds of a document
		/// </summary>
		List<FoldMarker> GenerateFoldMarkers(IDocument document, string fileName, object parseInformation);
	}

	/// <summary>
	/// Class <c>FoldingManager</c>. Keeps the folds that its strategy finds in a document
	/// </summary>
	public class FoldingManager
	{
		private IDocument document;

		/// <summary>
		/// Creates the manager of a document's folds
		/// </summary>
		/// <param name="document">The document</param>
		public FoldingManager(IDocument document)
		{
			this.document = document;
		}

		private IFoldingStrategy foldingStrategy;
		/// <summary>
		/// Strategy that finds the folds
		/// </summary>
		public IFoldingStrategy FoldingStrategy
		{
			get { return foldingStrategy; }
			set { foldingStrategy = value; }
		}

		private List<FoldMarker> foldMarker = new List<FoldMarker>();
		/// <summary>
		/// The folds last found
		/// </summary>
		public List<FoldMarker> FoldMarker
		{
			get { return foldMarker; }
		}

		/// <summary>
		/// Finds the document's folds anew with the strategy
		/// </summary>
		public void UpdateFoldings(string fileName, object parseInformation)
		{
			// The list is kept as the strategy gives it. The library's manager also sorts the new
			// markers and raises FoldingsChanged.
			foldMarker = foldingStrategy.GenerateFoldMarkers(document, fileName, parseInformation);
		}
	}
}
