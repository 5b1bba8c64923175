using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Xml.XPath;

namespace DotNetScripting
{
	/// <summary>
	/// Compiles the script held in dnml code into an assembly, with the framework's CodeDom
	/// compiler for the language that the dnml names.
	/// </summary>
	public class AssemblyGenerator
	{
		// the dnml code to compile
		private string dnmlCode;

		// the file the assembly is written to, empty to compile in memory
		private string assemblyName;

		private OutputType outputType = OutputType.library;
		/// <summary>
		/// The type of binary the compiler builds. A class library unless the caller sets it; exe
		/// and winexe are generated as executables.
		/// </summary>
		public OutputType OutputType
		{
			get
			{
				return outputType;
			}
			set
			{
				outputType = value;
			}
		}

		// Constructor
		public AssemblyGenerator(string dnmlCode, string assemblyName)
		{
			this.dnmlCode = dnmlCode;
			this.assemblyName = assemblyName;
		}

		public Assembly CreateAssembly()
		{
			return CreateAssembly(null);
		}

		/// <summary>
		/// Compiles the script and embeds the given resource files in the assembly. Returns null,
		/// with each compiler error logged, when the script does not compile. A language that the
		/// framework has no CodeDom provider for throws.
		/// </summary>
		public Assembly CreateAssembly(string[] resourcesFiles)
		{
			// read the dnml code
			XPathNavigator dnml = new XPathDocument(new StringReader(dnmlCode)).CreateNavigator();
			string language = dnml.SelectSingleNode("/dnml/language/@name").Value;

			// the framework's compiler for the language
			CodeDomProvider provider = CodeDomProvider.CreateProvider(language);

			CompilerParameters parameters = new CompilerParameters();
			// each reference of the dnml is an assembly reference for the compiler
			foreach (XPathNavigator reference in dnml.Select("/dnml/reference/@assembly"))
			{
				parameters.ReferencedAssemblies.Add(reference.Value);
			}

			// An empty assembly name compiles in memory. Otherwise the assembly is written to a
			// file of that name and loaded from it.
			parameters.GenerateInMemory = String.IsNullOrEmpty(assemblyName);
			if (!parameters.GenerateInMemory)
			{
				parameters.OutputAssembly = assemblyName;
			}

			// The names of OutputType are the compiler's /target: values.
			parameters.GenerateExecutable = outputType != OutputType.library;
			parameters.CompilerOptions = "/target:" + outputType;

			if (resourcesFiles != null)
			{
				parameters.EmbeddedResources.AddRange(resourcesFiles);
			}

			// compile the script code
			string scriptCode = dnml.SelectSingleNode("/dnml/scriptCode").Value;
			CompilerResults results = provider.CompileAssemblyFromSource(parameters, scriptCode);

			if (results.Errors.HasErrors)
			{
				// Warnings are not logged: any text in ErrMsg stops the engine from compiling
				// again.
				foreach (CompilerError compilerError in results.Errors)
				{
					if (!compilerError.IsWarning)
					{
						string message = "Error:  Line " + compilerError.Line + ": " + compilerError.ErrorText;
						DotNetScriptEngine.LogAllErrMsgs(message);
						DotNetScriptEngineError error = new DotNetScriptEngineError(message);
						DotNetScriptEngine.LogAllErrMsgs(error);
					}
				}
				return null;
			}

			return results.CompiledAssembly;
		}
	}
}
