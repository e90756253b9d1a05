namespace Core
{
	/// <summary>
	/// Class <c>IExecutableWorkItem</c>. A work item that runs in process
	/// </summary>
	public abstract class IExecutableWorkItem : IWorkItem
	{
		/// <summary>
		/// Runs the item
		/// </summary>
		/// <param name="output">Handler for the item's output</param>
		/// <returns>True if the item ran successfully</returns>
		public abstract bool Run(OnOutputDelegate output);
	}
}
