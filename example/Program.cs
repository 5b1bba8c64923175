using System;
using DotNetScripting;

namespace DotNetScripting.Example
{
	/// <summary>
	/// Evaluates each command-line argument as a C# expression and prints its value, or the
	/// engine's errors when it fails.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			foreach (string expression in args)
			{
				// a new engine clears the errors of the expression before
				DotNetScriptEngine engine = new DotNetScriptEngine();
				object value = engine.Eval(expression);

				if (DotNetScriptEngine.ErrMsg.Length > 0)
				{
					Console.WriteLine(DotNetScriptEngine.ErrMsg);
				}
				else
				{
					Console.WriteLine(value);
				}
			}
		}
	}
}
