using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Core;
using ICSharpCode.TextEditor;

namespace Scripter
{
	/// <summary>
	/// Class <c>ScripterForm</c>. Main window: runs script files and shows their output in a folding log
	/// </summary>
	public class ScripterForm : Form
	{
		private TextEditorControl log = new TextEditorControl();
		/// <summary>
		/// The log, one folding region for each work item
		/// </summary>
		public TextEditorControl Log
		{
			get { return log; }
		}

		private string startScript;

		/// <summary>
		/// Creates the window and loads the work item plug-ins in the folder WorkItems beside Scripter.exe
		/// </summary>
		public ScripterForm()
		{
			Text = "Scripter";
			Width = 800;
			Height = 600;
			LogFoldingStrategy strategy = new LogFoldingStrategy();
			// These must match what item_Started and item_Done write. Delimiter + StartMarker +
			// name + delimiter gives "####pwd#", and delimiter + EndMarker + delimiter gives
			// "#/####".
			strategy.Delimiter = "#";
			strategy.StartMarker = "###";
			strategy.EndMarker = "/###";
			log.Document.FoldingManager.FoldingStrategy = strategy;
			log.Dock = DockStyle.Fill;
			MenuStrip menu = new MenuStrip();
			menu.Items.Add("Run script...", null, new EventHandler(runMenu_Click));
			Controls.Add(log);
			Controls.Add(menu);
			// Plug-ins load before any script is read, because RunScript hands WorkItemTypes to
			// the serializer.
			string workItems = Path.Combine(Application.StartupPath, "WorkItems");
			if (Directory.Exists(workItems))
				WorkItemLoader.LoadDirectory(workItems);
		}

		/// <summary>
		/// Creates the window, which runs the script file named by the first argument once it shows
		/// </summary>
		/// <param name="arguments">Command line arguments</param>
		public ScripterForm(string[] arguments) : this()
		{
			// At least one argument is required here.
			startScript = arguments[0];
			// The script starts on Shown, not here, so the window has a handle by the time the
			// runner thread calls Invoke.
			Shown += new EventHandler(ScripterForm_Shown);
		}

		private void ScripterForm_Shown(object sender, EventArgs e)
		{
			RunScript(startScript);
		}

		private void runMenu_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "Scripts (*.xml)|*.xml|All files (*.*)|*.*";
			if (dialog.ShowDialog(this) == DialogResult.OK)
				RunScript(dialog.FileName);
		}

		/// <summary>
		/// Reads a script file and runs it off the UI thread, its output going into the log
		/// </summary>
		/// <param name="path">Path of the script file</param>
		public void RunScript(string path)
		{
			Script script;
			try
			{
				// The extra types let the serializer read the derived work items found in Items.
				XmlSerializer serializer = new XmlSerializer(typeof(Script), WorkItemLoader.WorkItemTypes.ToArray());
				using (StreamReader reader = new StreamReader(path))
					script = serializer.Deserialize(reader) as Script;
			}
			catch (Exception e)
			{
				// XmlSerializer wraps parse errors, so GetBaseException gives the innermost
				// message.
				WriteLine(path + ": " + e.GetBaseException().Message);
				return;
			}
			// Handlers are attached before the thread starts, so no start or done is missed.
			foreach (IWorkItem item in script.Items)
			{
				item.Started += new OnStartDelegate(item_Started);
				item.Done += new OnDoneDelegate(item_Done);
			}
			script.Done += new OnDoneDelegate(script_Done);
			Thread runner = new Thread(new ParameterizedThreadStart(runScript));
			// As a background thread, a running script does not keep the process alive once the
			// window closes.
			runner.IsBackground = true;
			runner.Start(script);
		}

		private void runScript(object script)
		{
			new ScriptEngine().Run(script as Script, new OnOutputDelegate(WriteLine), new OnOutputDelegate(WriteLine));
		}

		private void item_Started(IScriptItem item)
		{
			WriteLine("####" + item + "#");
		}

		private void item_Done(bool success, IScriptItem item)
		{
			WriteLine("#/####");
		}

		private void script_Done(bool success, IScriptItem item)
		{
			WriteLine(success ? "Script succeeded" : "Script failed");
			// WriteLine's Invoke waits, so the closing line is already in the text when the
			// foldings are found.
			Invoke(new MethodInvoker(updateFoldings));
		}

		private void updateFoldings()
		{
			log.Document.FoldingManager.UpdateFoldings(null, null);
		}

		private void WriteLine(string line)
		{
			// The runner thread writes here, and a TextBox may only be touched on the UI thread.
			// Invoke blocks until the line is appended, which keeps lines in order.
			if (InvokeRequired)
				Invoke(new OnOutputDelegate(WriteLine), line);
			else
				log.AppendText(line + Environment.NewLine);
		}
	}
}
