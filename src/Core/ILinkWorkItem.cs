namespace Core
{
	/// <summary>
	/// Class <c>ILinkWorkItem</c>. A work item run as an external program, whose exit code and output it judges
	/// </summary>
	public abstract class ILinkWorkItem : IWorkItem
	{
		/// <summary>
		/// Defaults are empty, not null. RunProgram.ToString joins path and arguments with one
		/// space, so a path of "echo" and arguments of "two" give "echo two".
		/// </summary>
		private string executablePath = "";
		/// <summary>
		/// Path of the program to run
		/// </summary>
		public string ExecutablePath
		{
			get { return executablePath; }
			set { executablePath = value; }
		}

		private string executableArguments = "";
		/// <summary>
		/// Arguments given to the program
		/// </summary>
		public string ExecutableArguments
		{
			get { return executableArguments; }
			set { executableArguments = value; }
		}

		private string workingDir = "";
		/// <summary>
		/// Folder the program runs in; empty for the current one
		/// </summary>
		public string WorkingDir
		{
			get { return workingDir; }
			set { workingDir = value; }
		}

		/// <summary>
		/// Called before the program starts. Does nothing by default
		/// </summary>
		public virtual void Prepare()
		{
		}

		/// <summary>
		/// Judges the program's exit code
		/// </summary>
		/// <param name="exitCode">The program's exit code</param>
		/// <returns>True if the code means success</returns>
		public abstract bool ProcessExitCode(int exitCode);

		/// <summary>
		/// Judges the program's output
		/// </summary>
		/// <param name="output">All the program's output</param>
		/// <returns>True if the output means success</returns>
		public abstract bool ProcessOutput(string output);
	}
}
