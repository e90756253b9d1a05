namespace Core
{
	/// <summary>
	/// Handles a piece of output
	/// </summary>
	/// <param name="data">The output</param>
	public delegate void OnOutputDelegate(string data);

	/// <summary>
	/// Handles the start of a script item
	/// </summary>
	/// <param name="item">The item that starts</param>
	public delegate void OnStartDelegate(IScriptItem item);

	/// <summary>
	/// Handles the end of a script item
	/// </summary>
	/// <param name="success">True if the item ran successfully</param>
	/// <param name="item">The item that is done</param>
	public delegate void OnDoneDelegate(bool success, IScriptItem item);

	/// <summary>
	/// Class <c>IScriptItem</c>. Base of scripts and work items. The engine copies an item through its public properties
	/// </summary>
	public abstract class IScriptItem
	{
		/// <summary>
		/// Raised when the item starts
		/// </summary>
		public event OnStartDelegate Started;

		/// <summary>
		/// Raised when the item is done
		/// </summary>
		public event OnDoneDelegate Done;

		/// <summary>
		/// Raises Started
		/// </summary>
		/// <param name="item">The item that starts</param>
		public void OnStart(IScriptItem item)
		{
			// An event with no handlers is null, and invoking it would throw. The handler gets the
			// item passed in, which need not be this.
			if (Started != null)
				Started(item);
		}

		/// <summary>
		/// Raises Done
		/// </summary>
		/// <param name="success">True if the item ran successfully</param>
		/// <param name="item">The item that is done</param>
		public void OnDone(bool success, IScriptItem item)
		{
			if (Done != null)
				Done(success, item);
		}
	}
}
