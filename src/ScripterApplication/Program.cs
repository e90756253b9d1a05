/*
 * Starts the Windows Forms application with visual styles, passing any command-line arguments to
 * the main form, and silently discards any exception that escapes it.
 */
using System;

namespace Scripter
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] arguments)
		{
			try
			{
				System.Windows.Forms.Application.EnableVisualStyles();
				System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
				if (arguments.Length > 0)
					System.Windows.Forms.Application.Run(new ScripterForm(arguments));
				else
					System.Windows.Forms.Application.Run(new ScripterForm());
			}
			catch (Exception)
			{
			}
		}
	}
}
