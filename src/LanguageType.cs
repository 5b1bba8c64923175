namespace DotNetScripting
{
	/// <summary>
	/// This enumeration gives the language type used
	/// </summary>
	public enum LanguageType
	{
		/// <summary>
		/// C# code
		/// </summary>
		CSharp,
		/// <summary>
		/// VB code
		/// </summary>
		VisualBasic,
		/// <summary>
		/// VJ# code
		/// 
		/// </summary>
		VJSharp,
		/// <summary>
		/// JScript code
		/// </summary>
		JScript,
		/// <summary>
		/// Managed VC code
		/// </summary>
		VisualC
			
	};
}
