namespace DotNetScripting
{
	/// <summary>
	/// One error logged by the script engine. DotNetScriptEngine.ErrorMessages holds one of these
	/// per logged message.
	/// </summary>
	public class DotNetScriptEngineError
	{
		// the text of the error
		private string message;

		// Constructor
		public DotNetScriptEngineError(string message)
		{
			this.message = message;
		}

		/// <summary>
		/// The text of the error, as it was logged.
		/// </summary>
		public string Message
		{
			get
			{
				return message;
			}
		}
	}
}
