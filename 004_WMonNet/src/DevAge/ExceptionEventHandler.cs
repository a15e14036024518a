namespace DevAge
{
	/// <summary>
	/// Represents a method that will handle an internal exception event.
	/// </summary>
	public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);
}
