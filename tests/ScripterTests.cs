/*
 * Tests the script engine, the work item loader, the log folding strategy and the main window by
 * running small scripts and comparing the whole ordered record they leave. WriteItem runs in
 * process and hands its text to the output handler, while OutputItem runs an external program and
 * keeps the output it is given. Handlers added by Watch and the engine's standard output both go
 * through Add into the shared events list, so entries interleave in the order they happen. Error
 * output goes to the errors list instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Core;
using Example;
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Document;
using Xunit;

namespace Scripter.Tests
{
	public class WriteItem : IExecutableWorkItem
	{
		private string text = "";
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		/// <summary>
		/// Always succeeds, so only a failing item before it can stop a script.
		/// </summary>
		public override bool Run(OnOutputDelegate output)
		{
			output(Text);
			return true;
		}
	}

	public class OutputItem : RunProgram
	{
		private string output;
		public string Output
		{
			get { return output; }
			set { output = value; }
		}

		/// <summary>
		/// Keeps the whole output, so a test can check it once the run is over.
		/// </summary>
		public override bool ProcessOutput(string output)
		{
			Output = output;
			return true;
		}
	}

	public class ScripterTests
	{
		private List<string> events = new List<string>();
		private List<string> errors = new List<string>();

		/// <summary>
		/// The lock makes each append whole even if handlers fire from another thread.
		/// </summary>
		private void Add(string entry)
		{
			lock (events)
				events.Add(entry);
		}

		private void Watch(IScriptItem item)
		{
			item.Started += delegate(IScriptItem started) { Add("start " + started); };
			item.Done += delegate(bool success, IScriptItem done) { Add("done " + success); };
		}

		/// <summary>
		/// Every script defines the single macro $(WHO) as Scripter, and the engine's result is
		/// returned so tests can check overall success.
		/// </summary>
		private bool RunScript(params IWorkItem[] items)
		{
			Script script = new Script();
			script.Macros["$(WHO)"] = "Scripter";
			script.Items.AddRange(items);
			foreach (IWorkItem item in items)
				Watch(item);
			script.Done += delegate(bool success, IScriptItem done) { Add("script " + success); };
			return new ScriptEngine().Run(script, new OnOutputDelegate(Add), new OnOutputDelegate(errors.Add));
		}

		private static OutputItem Program(string path, string arguments)
		{
			OutputItem item = new OutputItem();
			item.ExecutablePath = path;
			item.ExecutableArguments = arguments;
			return item;
		}

		private static WriteItem Write(string text)
		{
			WriteItem item = new WriteItem();
			item.Text = text;
			return item;
		}

		[Fact]
		public void ScriptRunsItemsInOrderWithMacrosApplied()
		{
			OutputItem last = Program("echo", "two");
			Assert.True(RunScript(Program("echo", "link $(WHO)"), Write("write $(WHO)"), last));
			// Start entries are expected to name the item as written, with $(WHO) unreplaced,
			// while its output shows the replacement. Each item is expected to finish before the
			// next starts.
			Assert.Equal(new string[] { "start echo link $(WHO)", "link Scripter", "done True",
				"start Scripter.Tests.WriteItem", "write Scripter", "done True", "start echo two", "two", "done True", "script True" }, events);
			// The program's trailing line end is expected to be kept.
			Assert.Equal("two" + Environment.NewLine, last.Output);
			Assert.Empty(errors);
		}

		[Theory]
		[InlineData("false", 0)]
		[InlineData("no-such-program", 1)]
		public void FailingItemStopsScript(string program, int errorCount)
		{
			// "false" is expected to fail through its exit code with no error text, while a
			// missing program gives one error. Either way the following item never starts.
			Assert.False(RunScript(Program(program, ""), Write("never")));
			Assert.Equal(new string[] { "start " + program, "done False", "script False" }, events);
			Assert.Equal(errorCount, errors.Count);
		}

		[Fact]
		public void RunsOneWorkItemWithoutMacros()
		{
			WriteItem item = Write("$(WHO)");
			Watch(item);
			// With no script there are no macros, so $(WHO) is expected to pass through unchanged.
			ScriptEngine.StandardOutput = new OnOutputDelegate(Add);
			Assert.True(new ScriptEngine().Run(item));
			Assert.Equal(new string[] { "start Scripter.Tests.WriteItem", "$(WHO)", "done True" }, events);
		}

		[Fact]
		public void FoldsEachRegionUnderItsName()
		{
			LogFoldingStrategy strategy = new LogFoldingStrategy();
			strategy.Delimiter = "#";
			strategy.StartMarker = "###";
			strategy.EndMarker = "/###";
			TextEditorControl log = new TextEditorControl();
			log.Text = "####first#\none\n#/####\n####second#\ntwo\nthree\n#/####\ndone\n";
			List<FoldMarker> markers = ((IFoldingStrategy)strategy).GenerateFoldMarkers(log.Document, null, null);
			Assert.Equal("first 0 2, second 3 6", string.Join(", ", markers.ConvertAll(delegate(FoldMarker marker) { return marker.FoldText + " " + marker.StartLine + " " + marker.EndLine; })));
		}

		[Fact]
		public void LoadsWorkItemAndSupportTypes()
		{
			// LoadFile is expected to replace the loaded types, and LoadFileNoClear to add to
			// them. The later LoadFile call is expected to drop WriteItem.
			WorkItemLoader.LoadFile(typeof(Script).Assembly.Location);
			WorkItemLoader.LoadFileNoClear(typeof(WriteItem).Assembly.Location);
			Assert.Contains(typeof(ILinkWorkItem), WorkItemLoader.WorkItemTypes);
			Assert.Contains(typeof(WriteItem), WorkItemLoader.WorkItemTypes);
			Assert.Contains(typeof(Script), WorkItemLoader.SupportTypes);

			string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(directory);
			File.Copy(typeof(RunProgram).Assembly.Location, Path.Combine(directory, "Example.dll"));
			File.WriteAllText(Path.Combine(directory, "Example.pdb"), "");
			WorkItemLoader.LoadFile(typeof(Script).Assembly.Location);
			WorkItemLoader.LoadDirectory(directory);
			Assert.DoesNotContain(typeof(WriteItem), WorkItemLoader.WorkItemTypes);
			// The type loaded from the copied file is matched by its full name rather than by the
			// Type object.
			Assert.Contains(WorkItemLoader.WorkItemTypes, delegate(Type type) { return type.FullName == "Example.RunProgram"; });
		}

		[Fact]
		public void WindowRunsScriptFileIntoFoldingLog()
		{
			WorkItemLoader.LoadFile(typeof(RunProgram).Assembly.Location);
			using (ScripterForm form = new ScripterForm(new string[] { "Example.xml" }))
			{
				form.Show();
				// The script runs on a background thread and writes through Invoke, so messages
				// are pumped until script_Done fills the foldings or 30 seconds pass.
				DateTime end = DateTime.Now.AddSeconds(30);
				while (form.Log.Document.FoldingManager.FoldMarker.Count == 0 && DateTime.Now < end)
					Application.DoEvents();
				// Carriage returns are removed so the check holds whatever Environment.NewLine is.
				Assert.Contains("####echo Hello from $(WHO)#\nHello from Scripter\n#/####\n####pwd#\n/tmp\n#/####\nScript succeeded", form.Log.Text.Replace("\r", ""));
				List<FoldMarker> markers = form.Log.Document.FoldingManager.FoldMarker;
				Assert.Equal(new string[] { "echo Hello from $(WHO)", "pwd" }, markers.ConvertAll(delegate(FoldMarker marker) { return marker.FoldText; }));
			}
		}
	}
}
