namespace DotNetScripting
{
	/// <summary>
	/// This enumeration gives the type of output binary required for the compiler
	/// </summary>
	public enum OutputType
	{
		/// <summary>
		/// exec/console application
		/// </summary>
		exe,
		/// <summary>
		/// windows application
		/// </summary>
		winexe,
		/// <summary>
		/// class library
		/// </summary>
		library

	};
}
