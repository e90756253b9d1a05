using Core;

namespace Example
{
	/// <summary>
	/// Class <c>RunProgram</c>. Runs the program named by its properties; succeeds when it exits with 0
	/// </summary>
	public class RunProgram : ILinkWorkItem
	{
		/// <summary>
		/// True if the program exited with 0
		/// </summary>
		/// <param name="exitCode">The program's exit code</param>
		public override bool ProcessExitCode(int exitCode)
		{
			return exitCode == 0;
		}

		/// <summary>
		/// Any output is accepted
		/// </summary>
		/// <param name="output">The program's output</param>
		public override bool ProcessOutput(string output)
		{
			return true;
		}

		/// <summary>
		/// The command line, which names the item's region in the log
		/// </summary>
		public override string ToString()
		{
			// Trim drops the separating space when there are no arguments, so a lone "false" names
			// its region "false", as the tests expect.
			return (ExecutablePath + " " + ExecutableArguments).Trim();
		}
	}
}
