namespace Core
{
	/// <summary>
	/// Class <c>IWorkItem</c>. Base of the work items that a script runs
	/// </summary>
	public abstract class IWorkItem : IScriptItem
	{
	}
}
