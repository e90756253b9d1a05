using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ICSharpCode.TextEditor.Document;

namespace Scripter
{
	/// <summary>
	/// Class <c>LogFoldingStrategy</c>. Folding strategey used by the log textbox
	/// </summary>
	public class LogFoldingStrategy : IFoldingStrategy
	{
        private string delimiter = "";
        /// <summary>
        /// String which delimits start marker, end marker, and name of folded region. Usually #
        /// </summary>
        public string Delimiter
        {
            get { return delimiter; }
            set { delimiter = value; }
        }

        private string startMarker = "";
        /// <summary>
        /// String which marks the start of a folded region. Usuallys ###
        /// </summary>
        public string StartMarker
        {
            get { return startMarker; }
            set { startMarker = value; }
        }
        
        private string endMarker = "";
        /// <summary>
        /// String which markers the end of a folded region. Usually /###
        /// </summary>
        public string EndMarker
        {
            get { return endMarker; }
            set { endMarker = value; }
        }
        
        List<FoldMarker> IFoldingStrategy.GenerateFoldMarkers(IDocument document, string fileName, object parseInformation)
        {
            List<FoldMarker> retval = new List<FoldMarker>();
            string content = document.TextContent;
            // Spaces in StartMarker match any whitespace character. The leading backslash escapes
            // only the first character of Delimiter. Example: with "#", "##" and "/##", the
            // pattern matches "###Build# text #/###" and captures the name "Build".
            string format = "\\" + Delimiter + StartMarker.Replace(" ", "\\s") + @"(?<name>.*?)\" + Delimiter + @"\s*(?<content>.*?)\" + Delimiter + EndMarker + @"\" + Delimiter;
            // Singleline lets a region span lines. The lazy groups end each region at the nearest
            // end marker, so regions do not nest.
            Regex regex = new Regex(format, RegexOptions.Singleline);
            MatchCollection matches = regex.Matches(content);
            
            foreach (Match match in matches)
            {
                // Every fold starts at column 0 of its first line.
                int startLine = document.GetLineSegmentForOffset(match.Index).LineNumber;
                int endLine = document.GetLineSegmentForOffset(match.Index + match.Length).LineNumber;
                // This is the end column on the last line. Example: "#", "/###" and "\r\n" give
                // 1+4+1+2 = 8.
                int length = Delimiter.Length + EndMarker.Length + Delimiter.Length + Environment.NewLine.Length;
                FoldMarker marker = new FoldMarker(document, startLine, 0, endLine, length, FoldType.Region, match.Groups["name"].Value);
                retval.Add(marker);
            }
            
            return retval;
        }
	}
}
