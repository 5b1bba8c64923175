/*
 * Compiles script source into an in-memory assembly, then uses reflection to run its methods and
 * to read or write its properties. Script text is wrapped into a dnml markup string by dnmlCode
 * and handed to AssemblyGenerator by Compile. The resulting Assembly is kept in generatedAssembly.
 * The instance convenience methods chain these three steps on every call, while the static
 * overloads work on an Assembly or object the caller already holds. Failures inside the reflection
 * steps are caught and written to two static logs shared by every engine, the text buffer ErrMsg
 * and the list ErrorMessages, and the helper then returns null, false or -1. Compile refuses to
 * run while ErrMsg holds text, so after an error the logs must be cleared, as the constructor
 * does, before anything compiles again.
 */
using System;
using System.Collections;
using System.Xml.XPath;
using System.Text;
using System.IO;
using System.Reflection;

namespace DotNetScripting
{
	/// <summary>
	/// This is a .Net Script Engine that
	/// provides the ability to run code (for now
	/// C#) to be run inside any app. This make the
	/// creation of simple scripts related to applications
	/// very easy.
	/// </summary>
	public class DotNetScriptEngine
	{
		/// <summary>
		/// Boxed as an int and returned by the static ExecMethod overloads and by
		/// ExecStaticMethod(Assembly, ...) when the assembly or instance is null, when no matching
		/// type and method is found, or when an exception is caught. A script method that itself
		/// returns -1 looks the same as a failure, so the logs are the way to tell the two apart.
		/// </summary>
		private const int NoOrErrorRetValue = -1;

        //holds generated assembly - to be availible for running functions later on
		private Assembly generatedAssembly = null;
		/// <summary>
		/// Null until a Compile call succeeds. Each later successful Compile replaces it, and a
		/// failed Compile leaves the previous assembly in place. Passing it to the static Assembly
		/// overloads lets a caller work repeatedly with one compiled assembly instead of compiling
		/// the script again on each call.
		/// </summary>
		public Assembly GeneratedAssembly
		{
			get
			{
				return generatedAssembly;
			}
		}
		 
		// variable to hold all the error messages
		// in case code is wrong
		// this could be in the compiling or in the
		// execution phase
		public static StringBuilder ErrMsg = new StringBuilder();

		/// <summary>
		/// Structured counterpart of ErrMsg. Each LogAllErrMsgs(DotNetScriptEngineError, ...) call
		/// adds the given error plus one entry per exception in the InnerException chain. Being
		/// static, it is shared by every engine instance and emptied whenever any engine is
		/// constructed.
		/// </summary>
		public static ArrayList ErrorMessages = new ArrayList();

		// Constructor
		public DotNetScriptEngine()
		{
			// clear all the error messages
			if (ErrMsg.Length > 0)
			{
				// Both logs are static, so constructing any engine wipes the errors recorded by
				// every other engine. This reset is also what lets Compile run again, because
				// Compile does nothing while ErrMsg is non-empty.
				ErrMsg.Remove(0, ErrMsg.Length);
			}
			
			// ErrorMessages is a public static field that a caller could have set to null; in that
			// case the clear is skipped instead of throwing.
			if (ErrorMessages != null && ErrorMessages.Count > 0)
			{
				ErrorMessages.Clear();
			}
		}

		// This is the funtion that will compile the dnml Code 
		// ready to be executed after that by the different 
		// functions provided
		public bool Compile(string dnmlCode, string assemblyName)
		{
			// the code generator object generator
			AssemblyGenerator generator = null;

			// Returns true only when the generator produces a non-null Assembly, which is then
			// stored in generatedAssembly. Nothing is compiled, and false is returned without
			// logging, when dnmlCode is empty or when ErrMsg already holds text from an earlier
			// error on any engine. A null dnmlCode throws on the length test and lands in the
			// outer catch, which logs it as a script-file error.
			try
			{
				// check for (dnmlCode) emptiness
				if (dnmlCode.Length > 0 && ErrMsg.Length == 0)
				{
					try
					{
						// The generator receives the whole dnml string and the assembly name. Any
						// exception from its constructor or from CreateAssembly is caught by the
						// inner handler and logged as a compile error.
						generator = new AssemblyGenerator(dnmlCode, assemblyName);
						
						if (generator != null || ErrMsg.Length == 0 )
						{
							Assembly assembly = generator.CreateAssembly();

							// A null assembly returns false without adding anything to the logs
							// here.
							if (assembly == null)
							{
								return false;
							}

							// Only a successful compile replaces the stored assembly. The instance
							// convenience methods read it right after calling Compile, so they
							// always work on the assembly they just built.
							this.generatedAssembly = assembly;
							return true;
						}
					}
					catch (Exception e)
					{
						// The same text goes to both logs. ErrMsg gets it followed by every
						// message in the exception chain, and ErrorMessages gets a
						// DotNetScriptEngineError followed by one entry per exception.
						LogAllErrMsgs("Error:  An exception occurred while compiling the script", e);
						DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while compiling the script");
						LogAllErrMsgs(error, e);
						return false;
					}
				}
				// Reached for an empty script, or when an earlier error is still held in ErrMsg.
				return false;
			}
			catch (Exception e)
			{
				// Catches what escapes the inner block, chiefly a null dnmlCode failing the length
				// test before the generator is ever built.
				LogAllErrMsgs("Error:  An exception occurred while running the script file", e);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while running the script file");
				LogAllErrMsgs(error, e);
				return false;
			}
		}


		/// <summary>
		/// Same flow and return values as Compile(dnmlCode, assemblyName), except that the resource
		/// file paths are passed unchanged to CreateAssembly. The same ErrMsg gate applies, so
		/// resources do not help a compile that is blocked by an earlier error.
		/// </summary>
		public bool Compile(string dnmlCode, string assemblyName, string[] resourcesFiles)
		{
			// the code generator object generator
			AssemblyGenerator generator = null;
			try
			{
				// check for (dnmlCode) emptiness
				if (dnmlCode.Length > 0 && ErrMsg.Length == 0)
				{
					try
					{
						generator = new AssemblyGenerator(dnmlCode, assemblyName);
						
						if (generator != null || ErrMsg.Length == 0 )
						{
							Assembly assembly = generator.CreateAssembly(resourcesFiles);

							if (assembly == null)
							{
								return false;
							}

							this.generatedAssembly = assembly;
							return true;
						}
					}
					catch (Exception e)
					{
						LogAllErrMsgs("Error:  An exception occurred while compiling the script", e);
						DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while compiling the script");
						LogAllErrMsgs(error, e);
						return false;
					}
				}
				return false;
			}
			catch (Exception e)
			{
				LogAllErrMsgs("Error:  An exception occurred while running the script file", e);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while running the script file");
				LogAllErrMsgs(error, e);
				return false;
			}
		}

		/// <summary>
		/// Compiles with an empty assembly name, which is passed through unchanged to the
		/// generator. Every instance convenience method that takes scriptCode compiles through this
		/// overload.
		/// </summary>
		public bool Compile(string dnmlCode)
		{
			return Compile(dnmlCode, "");
		}
		
		/// <summary>
		/// Note the parameter order: the assembly name comes first and the raw script second, the
		/// reverse of Compile(dnmlCode, assemblyName). The script is first wrapped by dnmlCode with
		/// the given references and language, so plain source can be passed here rather than dnml.
		/// </summary>
		public bool Compile(string assemblyName, string scriptCode, ArrayList assemblies, LanguageType languageType)
		{
			string dnml = dnmlCode(scriptCode, assemblies, languageType);
			return Compile(dnml, assemblyName);
		}

		/// <summary>
		/// Same as the overload above, with the resource files forwarded to the three-argument
		/// Compile.
		/// </summary>
		public bool Compile(string assemblyName, string scriptCode, ArrayList assemblies, LanguageType languageType, string[] resourcesFiles)
		{
			string dnml = dnmlCode(scriptCode, assemblies, languageType);
			return Compile(dnml, assemblyName, resourcesFiles);
		}

		// This function takes a normal script and add the DNML to it. Useful when the user needs to add
		// specific namespaces, types, resources, etc to the scripts.
		public string dnmlCode(string scriptCode, ArrayList assemblies, LanguageType languageType)
		{
			// Builds the dnml document as one string: an opening dnml tag, one reference element
			// per entry in assemblies, a language element holding the enum member name, and the
			// script inside a CDATA section. The extra 1000 characters of capacity leave room for
			// the markup around the script. A null scriptCode throws here, since its length sizes
			// the builder.
			StringBuilder builder = new StringBuilder("<dnml>", scriptCode.Length+1000);
			// append the reference code
			if (assemblies != null)
			{
				// Each entry must be a string, because the foreach casts it; a non-string element
				// throws InvalidCastException. The name is placed verbatim between the attribute
				// quotes.
				foreach (string assembly in assemblies)
				{
					builder.Append("<reference assembly=\"" + assembly + "\" />");
				}
			}
			// append the language type
			builder.Append("<language name=\"" + languageType + "\" />");
			// append the script code
			builder.Append("<scriptCode>" + "<![CDATA[");
			// Worked example: a script of return 1; with one reference System.dll and
			// LanguageType.CSharp yields <dnml><reference assembly="System.dll" /><language
			// name="CSharp" /><scriptCode><![CDATA[return 1;]]></scriptCode></dnml> on a single
			// line.
			builder.Append(scriptCode);
			builder.Append("]]>" + "</scriptCode>");

			// append closing tags
			builder.Append("</dnml>");

			return builder.ToString();
		}

		// Overloaded dnmlCode with the default DNML parameters (Language Type = CSharp & no assemblies), this is
		// the usual way of "using" the executer while perserving to allow customizing the dnml with more
		// control from the user.
		public string dnmlCode(string scriptCode)
		{
			// Writes no reference elements and a language element naming CSharp. The result can
			// still be edited by the caller before it is passed to Compile(dnmlCode).
			return dnmlCode(scriptCode, null, LanguageType.CSharp);
		}
		
		/// <summary>
		/// Reads a whole script file and returns its trimmed text, or an empty string on any
		/// failure. Every failure path is reported to both logs, so it also blocks later Compile
		/// calls until the logs are cleared.
		/// </summary>
		private static string GetFileContent(string fileName)
		{
			StreamReader sr = null;
			string allCode = string.Empty;
			// An empty name, or a path that does not exist, skips reading and falls through to the
			// does-not-exist message below.
			if (fileName.Length > 0 && File.Exists(fileName))
			{
				try
				{
					sr = new StreamReader(fileName);
					// Because of the Trim, a file holding only whitespace counts as empty below.
					allCode = sr.ReadToEnd().Trim();
				}
				catch (Exception ex)
				{
					LogAllErrMsgs("Error:  An exception occurred while reading the code from the script file", ex);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while reading the code from the script file");
					LogAllErrMsgs(error, ex);
				}
				finally
				{
					// sr stays null when the StreamReader constructor itself throws, so the close
					// is guarded.
					if (sr != null)
					{
						sr.Close();
					}
				}

				// Also reached after a read exception, since allCode is still empty then. In that
				// case both the exception and the empty-file message are recorded.
				if (allCode.Length == 0)
				{
					// Appends to ErrMsg directly instead of through LogAllErrMsgs(string), so this
					// message carries no leading line breaks.
					ErrMsg.Append("Error:  The dnml Script file is empty\r\n");
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  The dnml Script file is empty\r\n");
					LogAllErrMsgs(error);
				}

				return allCode;
			}

			ErrMsg.Append("Error:  The dnml Script file does not exist\r\n");
			DotNetScriptEngineError err = new DotNetScriptEngineError("Error:  The dnml Script file does not exist\r\n");
			LogAllErrMsgs(err);
			return string.Empty;
		}

		/// <summary>
		/// Evaluates a single C# expression by wrapping it in a generated class Class1 whose public
		/// Run method returns it as object, then compiling it and calling Run through the instance
		/// ExecMethod. For example, "2 + 3" generates the line return 2 + 3; and comes back as the
		/// boxed int 5. Any failure, including a compile error, gives null, and each successful
		/// call replaces GeneratedAssembly.
		/// </summary>
		public object Eval(string Expression)
		{
			// build the expression code
			try
			{
				// The 500 extra characters of capacity cover the fixed class scaffolding around
				// the expression.
				StringBuilder methodCode = new StringBuilder(Expression.Length+500);
				methodCode.Append("using System;" + Environment.NewLine);
				methodCode.Append("public class Class1" + Environment.NewLine);
				methodCode.Append("{" + Environment.NewLine);
				methodCode.Append("public Class1()" + Environment.NewLine);
				methodCode.Append("{" + Environment.NewLine);
				methodCode.Append("}" + Environment.NewLine);
				methodCode.Append("" + Environment.NewLine);
				methodCode.Append("public object Run()" + Environment.NewLine);
				methodCode.Append("{" + Environment.NewLine);
				// The expression becomes the operand of a return statement, so it must produce a
				// value. A statement, or a call to a void method, does not compile in that
				// position.
				methodCode.Append("\treturn " + Expression + ";" + Environment.NewLine);
				methodCode.Append("}" + Environment.NewLine);
				// Closes the class. The generated source declares no namespace, and the lookup by
				// simple name Class1 finds it.
				methodCode.Append("\t}" + Environment.NewLine);
			
				// Null ctorArgs selects the parameterless constructor, and null args selects a Run
				// that takes no parameters.
				return ExecMethod(methodCode.ToString(), null, LanguageType.CSharp, "Class1", null, "Run", null);
			}
			catch (Exception e)
			{
				LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, e);
				return null;
			}
		}

		// This function will run the compiled assembly code
		// and return the result of running it, most used
		// when the code you compile and executted is a function
        public static object ExecMethod(Assembly assembly, string classPoint, object[] ctorArgs, string entryPoint, object[] args)
		{
			// Finds the type named classPoint, constructs it, then invokes the public method
			// entryPoint, instance or static, and returns its result; a void method yields null.
			// Construction and lookup both use the runtime types of the supplied arguments, so
			// ctorArgs and args must not contain null elements. Returns NoOrErrorRetValue (-1)
			// when assembly is null, when nothing matches, or when an exception is caught.
			try
			{
				// check for code run
				if (assembly != null)
				{
					// get only the public modules in 
					// the assembly
					Module[] asmModules = assembly.GetModules(false);
					
					// loop on all the elements that
					// are public
					Type[] types = asmModules[0].GetTypes();
					
					// Maps each constructor argument to its runtime type. For example, { 5, "a" }
					// becomes { Int32, String }, and GetConstructor below looks for a public
					// constructor of that shape. A null element throws NullReferenceException
					// here, which the final catch logs.
					Type[] paramsTypes;
					if (ctorArgs != null)
					{
						paramsTypes = new Type[ctorArgs.Length];
						for (int i = 0; i < ctorArgs.Length; i++)
						{
							paramsTypes[i] = ctorArgs[i].GetType();
						}
					}
					else // if no ctor arguments then EmptyTypes List
					{
						paramsTypes = Type.EmptyTypes;
					}

					// Matches on the simple Name, without namespace, and only among the types of
					// the first module returned by GetModules(false). With duplicate simple names,
					// each matching type is tried in turn until one has the method.
					foreach (Type type in types)
					{
                        if (type.Name == classPoint)
						{
							// create the instance method
                            ConstructorInfo constructorInfo = type.GetConstructor(paramsTypes);
                            // GetConstructor returns null when no public constructor fits. Invoke
                            // on that null then throws NullReferenceException, which the final
                            // catch logs before -1 is returned. The constructor runs before the
                            // method is looked up, so it executes even when the method turns out
                            // to be missing.
                            object objInstance = constructorInfo.Invoke(ctorArgs);
							
							Type[] paramsType;
							// The method signature is built from args the same way; null args
							// means a parameterless overload.
							if (args != null)
							{
								paramsType = new Type[args.Length];
								for (int i = 0; i < args.Length; i++)
								{
									paramsType[i] = args[i].GetType();
								}
							}
							else // if no arguments then EmptyTypes List
							{
								paramsType = Type.EmptyTypes;
							}
							
							// Public instance and static methods are both accepted. For a static
							// method, reflection ignores the instance passed to Invoke.
							MethodInfo methodInfo = type.GetMethod(entryPoint,
								BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static,
								null,
								paramsType,
								null);

							if (methodInfo != null)
							{
								// The Name of System.Void lowercases to void, so this test picks
								// out methods without a return value. They are still invoked, and
								// null is returned in their place.
								if (methodInfo.ReturnType.Name.ToLower() == "void")
								{
									methodInfo.Invoke(objInstance, args);
									return null;
								}

								// run the method and return
								// its result
								return methodInfo.Invoke(objInstance, args);
							}
						}
					}
					// if no type with a public function entryPoint exists
					LogAllErrMsgs("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
					// Reached when no type named classPoint exists or none has a matching method.
					// After logging, execution falls through to return -1.
					DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
					LogAllErrMsgs(error);
				}
			}
			catch (MethodAccessException mae)
			{
				// Every handler below writes the same text to both logs and differs only in the
				// exception type caught, so the method still returns -1 afterwards.
				LogAllErrMsgs("Error:  An exception occurred while executing the script", mae);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, mae);
			}
			catch (ArgumentException aex)
			{
				LogAllErrMsgs("Error:  An exception occurred while executing the script", aex);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, aex);
			}
			catch (TargetInvocationException tie)
			{
				// Invoke wraps any exception thrown inside the script method in
				// TargetInvocationException. Walking the InnerException chain in the logging calls
				// is what records the script's own message.
				LogAllErrMsgs("Error:  An exception occurred while executing the script", tie);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, tie);
			}
			catch (TargetParameterCountException tpcex)
			{
				LogAllErrMsgs("Error:  An exception occurred while executing the script", tpcex);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, tpcex);
			}
			catch (Exception e)
			{
				LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, e);
			}
			
			// Shared exit for every failure path, including a null assembly, which returns here
			// without any log entry.
			return NoOrErrorRetValue;
		}

		// This function will run the compiled assembly code
		// and return the result of running it, most used
		// when the code you compile and executted is a function
		// This function here returns the instance object that was called
		// within the assembly
        public static object ExecMethod(Assembly assembly, string classPoint, object[] ctorArgs, string entryPoint, object[] args, out object objectInstance)
        {
            // Assigned first, so the out parameter is null on every path that fails before
            // construction. Otherwise the steps and return values match the overload without the
            // out parameter.
            objectInstance = null;
            try
            {
                // check for code run
                if (assembly != null)
                {
                    // get only the public modules in 
                    // the assembly
                    Module[] asmModules = assembly.GetModules(false);

                    // loop on all the elements that
                    // are public
                    Type[] types = asmModules[0].GetTypes();

                    Type[] paramsTypes;
                    if (ctorArgs != null)
                    {
                        paramsTypes = new Type[ctorArgs.Length];
                        for (int i = 0; i < ctorArgs.Length; i++)
                        {
                            paramsTypes[i] = ctorArgs[i].GetType();
                        }
                    }
                    else // if no ctor arguments then EmptyTypes List
                    {
                        paramsTypes = Type.EmptyTypes;
                    }

                    foreach (Type type in types)
                    {
                        if (type.Name == classPoint)
                        {
                            // create the instance method
                            ConstructorInfo constructorInfo = type.GetConstructor(paramsTypes);
                            object objInstance = constructorInfo.Invoke(ctorArgs);
                            // Set right after construction, so the caller can keep calling methods
                            // or reading properties on this same object through the object
                            // overloads. If several types share the name and an earlier one lacks
                            // the method, this ends up holding the last instance constructed.
                            objectInstance = objInstance;

                            Type[] paramsType;
                            if (args != null)
                            {
                                paramsType = new Type[args.Length];
                                for (int i = 0; i < args.Length; i++)
                                {
                                    paramsType[i] = args[i].GetType();
                                }
                            }
                            else // if no arguments then EmptyTypes List
                            {
                                paramsType = Type.EmptyTypes;
                            }

                            MethodInfo methodInfo = type.GetMethod(entryPoint,
                                BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static,
                                null,
                                paramsType,
                                null);

                            if (methodInfo != null)
                            {
                                if (methodInfo.ReturnType.Name.ToLower() == "void")
                                {
                                    methodInfo.Invoke(objInstance, args);
                                    return null;
                                }

                                // run the method and return
                                // its result
                                return methodInfo.Invoke(objInstance, args);
                            }
                        }
                    }
                    // if no type with a public function entryPoint exists
                    LogAllErrMsgs("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
                    DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
                    LogAllErrMsgs(error);
                }
            }
            catch (MethodAccessException mae)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", mae);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, mae);
            }
            catch (ArgumentException aex)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", aex);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, aex);
            }
            catch (TargetInvocationException tie)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", tie);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, tie);
            }
            catch (TargetParameterCountException tpcex)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", tpcex);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, tpcex);
            }
            catch (Exception e)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, e);
            }

            // On failure the out value may still hold a constructed instance. Errors are therefore
            // detected from the return value and the logs, not from objectInstance.
            return NoOrErrorRetValue;
        }

        /// <summary>
        /// Calls a public method on an object the caller already holds, such as one from the out
        /// overloads or from CreateInstance, so state set by earlier calls is kept. The method is
        /// looked up on the object's runtime type using the runtime types of args. Returns the
        /// result, null for a void method, or -1 for a null object, a missing method or a caught
        /// exception; a null object is not logged.
        /// </summary>
        public static object ExecMethod(object objInstance, string entryPoint, object[] args)
        {
            try
            {
                // check for code run
                if (objInstance != null)
                {
                    Type[] paramsType;
                    if (args != null)
                    {
                        paramsType = new Type[args.Length];
                        for (int i = 0; i < args.Length; i++)
                        {
                            // A null element in args throws here and is logged by the final catch.
                            paramsType[i] = args[i].GetType();
                        }
                    }
                    else // if no arguments then EmptyTypes List
                    {
                        paramsType = Type.EmptyTypes;
                    }

                    // Static methods also match; Invoke then ignores objInstance.
                    MethodInfo methodInfo = objInstance.GetType().GetMethod(entryPoint,
                        BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static,
                        null,
                        paramsType,
                        null);

                    if (methodInfo != null)
                    {
                        if (methodInfo.ReturnType.Name.ToLower() == "void")
                        {
                            methodInfo.Invoke(objInstance, args);
                            return null;
                        }

                        // run the method and return
                        // its result
                        return methodInfo.Invoke(objInstance, args);
                    }

                    // if no type with a public function entryPoint exists
                    LogAllErrMsgs("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
                    DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
                    LogAllErrMsgs(error);
                }
            }
            catch (MethodAccessException mae)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", mae);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, mae);
            }
            catch (ArgumentException aex)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", aex);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, aex);
            }
            catch (TargetInvocationException tie)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", tie);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, tie);
            }
            catch (TargetParameterCountException tpcex)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", tpcex);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, tpcex);
            }
            catch (Exception e)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, e);
            }

            return NoOrErrorRetValue;
        }

        /// <summary>
        /// Like the static ExecMethod, but nothing is constructed. Only public static methods are
        /// looked up, and they are invoked with a null target, so the class needs no constructor
        /// that fits any arguments. Returns the result, null for void, or -1 on failure.
        /// </summary>
        public static object ExecStaticMethod(Assembly assembly, string classPoint, string entryPoint, object[] args)
        {
            try
            {
                // check for code run
                if (assembly != null)
                {
                    // get only the public modules in 
                    // the assembly
                    Module[] asmModules = assembly.GetModules(false);
                    
                    // loop on all the elements that
                    // are public
                    Type[] types = asmModules[0].GetTypes();
                    
                    // Each type with the simple name classPoint in the first module is tried in
                    // turn.
                    foreach (Type type in types)
                    {
                        if (type.Name == classPoint)
                        {
                            
                            Type[] paramsType;
                            if (args != null)
                            {
                                paramsType = new Type[args.Length];
                                for (int i = 0; i < args.Length; i++)
                                {
                                    paramsType[i] = args[i].GetType();
                                }
                            }
                            else // if no arguments then EmptyTypes List
                            {
                                paramsType = Type.EmptyTypes;
                            }
							
							// Public and Static only, so an instance method with the same name and
							// signature is not matched and produces the not-found log.
							MethodInfo methodInfo = type.GetMethod(entryPoint,
                                BindingFlags.Public | BindingFlags.Static,
                                null,
                                paramsType,
                                null);

							if (methodInfo != null)
							{
								if (methodInfo.ReturnType.Name.ToLower() == "void")
								{
									methodInfo.Invoke(null, args);
									return null;
								}

								// run the method and return
								// its result
                                return methodInfo.Invoke(null, args);
							}
						}
					}
				    // if no type with a public function entryPoint exists
					LogAllErrMsgs("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
					DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
					LogAllErrMsgs(error);
                }
			}
			catch (MethodAccessException mae)
			{
				LogAllErrMsgs("Error:  An exception occurred while executing the script", mae);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, mae);
			}
			catch (ArgumentException aex)
			{
				LogAllErrMsgs("Error:  An exception occurred while executing the script", aex);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, aex);
			}
			catch (TargetInvocationException tie)
			{
				LogAllErrMsgs("Error:  An exception occurred while executing the script", tie);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, tie);
			}
			catch (TargetParameterCountException tpcex)
			{
				LogAllErrMsgs("Error:  An exception occurred while executing the script", tpcex);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, tpcex);
			}
			catch (Exception e)
			{
				LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, e);
			}
			
			return NoOrErrorRetValue;
		}

		// This function will run the compiled assembly code
		// and return the result of running it, most used
		// when the code you compile and executted is a function
		public object ExecMethod(string scriptCode, ArrayList assemblies, LanguageType languageType, string classPoint, object[] ctorArgs, string entryPoint, object[] args)
		{
			// Compiles scriptCode with the given references and language, then constructs
			// classPoint and calls entryPoint on the fresh instance. Unlike the static overload,
			// only public instance methods are looked up. Every failure, including a failed
			// compile, returns null rather than -1, which is the same value a void method returns.
			string dnml = dnmlCode(scriptCode, assemblies, languageType);
			
			// If ErrMsg still holds text from an earlier error, Compile returns false at once, and
			// this method returns null without logging anything new.
			bool compiled = Compile(dnml);

			if (compiled)
			{
				try
				{
					// check for code run
					if (this.generatedAssembly != null)
					{
						// get only the public modules in 
						// the assembly
						Module[] asmModules = this.generatedAssembly.GetModules(false);
					
						// loop on all the elements that
						// are public
						Type[] types = asmModules[0].GetTypes();
						
						// Constructor selection works as in the static overload: the runtime types
						// of ctorArgs, or the parameterless constructor when ctorArgs is null.
						Type[] paramsTypes;
						if (ctorArgs != null)
						{
							paramsTypes = new Type[ctorArgs.Length];
							for (int i = 0; i < ctorArgs.Length; i++)
							{
								paramsTypes[i] = ctorArgs[i].GetType();
							}
						}
						else // if no ctor arguments then EmptyTypes List
						{
							paramsTypes = Type.EmptyTypes;
						}

						foreach (Type type in types)
						{
							if (type.Name == classPoint)
							{
								// create the instance method
                                ConstructorInfo constructorInfo = type.GetConstructor(paramsTypes);
                                object objInstance = constructorInfo.Invoke(ctorArgs);
                                
                                Type[] paramsType;
                                if (args != null)
                                {
                                    paramsType = new Type[args.Length];
                                    for (int i = 0; i < args.Length; i++)
                                    {
                                        paramsType[i] = args[i].GetType();
                                    }
                                }
                                else // if no arguments then EmptyTypes List
                                {
                                    paramsType = Type.EmptyTypes;
                                }

                                // Public and Instance only: a static entryPoint is not found here
                                // and produces the not-found log, while ExecStaticMethod handles
                                // those.
                                MethodInfo methodInfo = type.GetMethod(entryPoint,
                                    BindingFlags.Public | BindingFlags.Instance,
                                    null,
                                    paramsType,
                                    null);

                                if (methodInfo != null)
                                {
                                    if (methodInfo.ReturnType.Name.ToLower() == "void")
                                    {
                                        methodInfo.Invoke(objInstance, args);
                                        return null;
                                    }

                                    // run the method and return
                                    // its result
                                    return methodInfo.Invoke(objInstance, args);
                                }
							}

						}
						// if no type with a public function entryPoint exists
						LogAllErrMsgs("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
						DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
						LogAllErrMsgs(error);
						
					}
				}
				catch (MethodAccessException mae)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", mae);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, mae);
				}
				catch (ArgumentException aex)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", aex);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, aex);
				}
				catch (TargetInvocationException tie)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", tie);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, tie);
				}
				catch (TargetParameterCountException tpcex)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", tpcex);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, tpcex);
				}
				catch (Exception e)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, e);
				}
			}

			// Reached after a failed compile, a logged not-found, or a caught exception.
			return null;
		}

		// This function will run the compiled assembly code
		// and return the result of running it, most used
		// when the code you compile and executted is a function
		// This function here returns the instance object that was called
		// within the assembly
		public object ExecMethod(string scriptCode, ArrayList assemblies, LanguageType languageType, string classPoint, object[] ctorArgs, string entryPoint, object[] args, out object objectInstance)
		{
			// Combines the compile step of the overload above with the out instance of the static
			// out overload, so the object built from the freshly compiled assembly can be reused
			// afterwards.
			string dnml = dnmlCode(scriptCode, assemblies, languageType);
			
			bool compiled = Compile(dnml);

			// Assigned after compiling but before the result is tested, so the out value is null
			// whenever compiling fails.
			objectInstance = null;
			
			if (compiled)
			{
				try
				{
					// check for code run
					if (this.generatedAssembly != null)
					{
						// get only the public modules in 
						// the assembly
						Module[] asmModules = this.generatedAssembly.GetModules(false);
					
						// loop on all the elements that
						// are public
						Type[] types = asmModules[0].GetTypes();
						
						Type[] paramsTypes;
						if (ctorArgs != null)
						{
							paramsTypes = new Type[ctorArgs.Length];
							for (int i = 0; i < ctorArgs.Length; i++)
							{
								paramsTypes[i] = ctorArgs[i].GetType();
							}
						}
						else // if no ctor arguments then EmptyTypes List
						{
							paramsTypes = Type.EmptyTypes;
						}

						foreach (Type type in types)
						{
							if (type.Name == classPoint)
							{
								// create the instance method
                                ConstructorInfo constructorInfo = type.GetConstructor(paramsTypes);
                                object objInstance = constructorInfo.Invoke(ctorArgs);
                                // Handed out as soon as it exists, so the caller receives it even
                                // when entryPoint is missing or throws.
                                objectInstance = objInstance;

                                Type[] paramsType;
                                if (args != null)
                                {
                                    paramsType = new Type[args.Length];
                                    for (int i = 0; i < args.Length; i++)
                                    {
                                        paramsType[i] = args[i].GetType();
                                    }
                                }
                                else // if no arguments then EmptyTypes List
                                {
                                    paramsType = Type.EmptyTypes;
                                }

                                MethodInfo methodInfo = type.GetMethod(entryPoint,
                                    BindingFlags.Public | BindingFlags.Instance,
                                    null,
                                    paramsType,
                                    null);

                                if (methodInfo != null)
                                {
                                    if (methodInfo.ReturnType.Name.ToLower() == "void")
                                    {
                                        methodInfo.Invoke(objInstance, args);
                                        return null;
                                    }

                                    // run the method and return
                                    // its result
                                    return methodInfo.Invoke(objInstance, args);
                                }
							}

						}
						// if no type with a public function entryPoint exists
						LogAllErrMsgs("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
						DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
						LogAllErrMsgs(error);
						
					}
				}
				catch (MethodAccessException mae)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", mae);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, mae);
				}
				catch (ArgumentException aex)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", aex);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, aex);
				}
				catch (TargetInvocationException tie)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", tie);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, tie);
				}
				catch (TargetParameterCountException tpcex)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", tpcex);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, tpcex);
				}
				catch (Exception e)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, e);
				}
			}

			return null;
		}

		// This function will run the compiled assembly code
		// and return the result of running it, most used
		// when the code you compile and executted is a function
		public object ExecStaticMethod(string scriptCode, 
			ArrayList assemblies, 
			LanguageType languageType, 
			string classPoint,
			string entryPoint, 
			object[] args)
		{
			// Compiles the script and then invokes a public static method of classPoint with a
			// null target. No instance is created, so the class needs no usable constructor.
			// Returns null on any failure and for void methods.
			string dnml = dnmlCode(scriptCode, assemblies, languageType);
			
			bool compiled = Compile(dnml);

			if (compiled)
			{
				try
				{
					// check for code run
					if (this.generatedAssembly != null)
					{
						// get only the public modules in 
						// the assembly
						Module[] asmModules = this.generatedAssembly.GetModules(false);
					
						// loop on all the elements that
						// are public
						Type[] types = asmModules[0].GetTypes();
					
						foreach (Type type in types)
						{
							if (type.Name == classPoint)
							{

                                Type[] paramsType;
                                if (args != null)
                                {
                                    paramsType = new Type[args.Length];
                                    for (int i = 0; i < args.Length; i++)
                                    {
                                        paramsType[i] = args[i].GetType();
                                    }
                                }
                                else // if no arguments then EmptyTypes List
                                {
                                    paramsType = Type.EmptyTypes;
                                }

                                // Static methods only; an instance method with the same name is
                                // not matched.
                                MethodInfo methodInfo = type.GetMethod(entryPoint,
                                    BindingFlags.Public | BindingFlags.Static,
                                    null,
                                    paramsType,
                                    null);

                                if (methodInfo != null)
                                {
                                    if (methodInfo.ReturnType.Name.ToLower() == "void")
                                    {
                                        methodInfo.Invoke(null, args);
                                        return null;
                                    }

                                    // run the method and return
                                    // its result
                                    return methodInfo.Invoke(null, args);
                                }
                            }

						}
						// if no type with a public function entryPoint exists
						LogAllErrMsgs("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
						DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public static " + entryPoint + " entry function to execute");
						LogAllErrMsgs(error);
						
					}
				}
				catch (MethodAccessException mae)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", mae);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, mae);
				}
				catch (ArgumentException aex)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", aex);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, aex);
				}
				catch (TargetInvocationException tie)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", tie);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, tie);
				}
				catch (TargetParameterCountException tpcex)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", tpcex);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, tpcex);
				}
				catch (Exception e)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, e);
				}
			}

			return null;
		}

		/// <summary>
		/// Compiles the script, constructs classPoint and returns the value of its public instance
		/// property propertyName. Returns null when the compile fails, when nothing matches, or
		/// when an exception is caught. A fresh instance is created on each call, so the value is
		/// whatever the constructor and the getter produce.
		/// </summary>
		public object GetProperty(string scriptCode, ArrayList assemblies, LanguageType languageType, string classPoint, object[] ctorArgs, string propertyName)
		{
			string dnml = dnmlCode(scriptCode, assemblies, languageType);
			
			bool compiled = Compile(dnml);

			if (compiled)
			{
				try
				{
					// check for code run
					if (this.generatedAssembly != null)
					{
						// get only the public modules in 
						// the assembly
						Module[] asmModules = this.generatedAssembly.GetModules(false);
					
						// loop on all the elements that
						// are public
						Type[] types = asmModules[0].GetTypes();
						
						Type[] paramsTypes;
						if (ctorArgs != null)
						{
							paramsTypes = new Type[ctorArgs.Length];
							for (int i = 0; i < ctorArgs.Length; i++)
							{
								paramsTypes[i] = ctorArgs[i].GetType();
							}
						}
						else // if no ctor arguments then EmptyTypes List
						{
							paramsTypes = Type.EmptyTypes;
						}

						foreach (Type type in types)
						{
							if (type.Name == classPoint)
							{
								// create the instance method
                                ConstructorInfo constructorInfo = type.GetConstructor(paramsTypes);
                                object objInstance = constructorInfo.Invoke(ctorArgs);
                                
                                // Type.GetProperty throws AmbiguousMatchException when more than
                                // one public instance property has this name, for example a
                                // property declared with new that hides one from a base class.
                                PropertyInfo propertyInfo = type.GetProperty(
									propertyName, 
									BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance);

								// The null index argument fits only a non-indexed property. An
								// indexer would fail in GetValue, and the general handler would
								// log it.
								if (propertyInfo != null)
								{

									// get the value of the property
									// and return
									return propertyInfo.GetValue(objInstance, null);
								}
							}

						}
						// if no type with a public function entryPoint exists
						LogAllErrMsgs("Dot Net Script Engine could not find the public property " + propertyName + " ");
						DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public property " + propertyName + " ");
						LogAllErrMsgs(error);
						
					}
				}
				catch (AmbiguousMatchException ame)
				{
					// An ArgumentNullException here would come from a null propertyName reaching
					// GetProperty.
					LogAllErrMsgs("Error:  An exception occurred while executing the script", ame);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, ame);
				}
				catch (ArgumentNullException ane)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", ane);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, ane);
				}
				catch (Exception e)
				{
					LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
					DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
					LogAllErrMsgs(error, e);
				}
			}

			return null;
		}

		/// <summary>
		/// Works on an existing assembly instead of compiling: it constructs classPoint with
		/// ctorArgs and reads propertyName from that new instance. Returns null on failure, which
		/// cannot be told apart from a property whose value is null without checking the logs.
		/// </summary>
		public static object GetProperty(Assembly assembly, string classPoint, object[] ctorArgs, string propertyName)
		{
			try
			{
				// check for code run
				if (assembly != null)
				{
					// get only the public modules in 
					// the assembly
					Module[] asmModules = assembly.GetModules(false);
					
					// loop on all the elements that
					// are public
					Type[] types = asmModules[0].GetTypes();
					
					Type[] paramsTypes;
					if (ctorArgs != null)
					{
						paramsTypes = new Type[ctorArgs.Length];
						for (int i = 0; i < ctorArgs.Length; i++)
						{
							paramsTypes[i] = ctorArgs[i].GetType();
						}
					}
					else // if no ctor arguments then EmptyTypes List
					{
						paramsTypes = Type.EmptyTypes;
					}

					foreach (Type type in types)
					{
						if (type.Name == classPoint)
						{
							// create the instance method
                            ConstructorInfo constructorInfo = type.GetConstructor(paramsTypes);
                            object objInstance = constructorInfo.Invoke(ctorArgs);
                            
                            // Only public instance properties are searched, so a static property
                            // of the same name is not returned here; GetStaticProperty covers
                            // that.
                            PropertyInfo propertyInfo = type.GetProperty(
                                propertyName, 
                                BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance);

							if (propertyInfo != null)
							{

								// get the value of the property
								// and return
								return propertyInfo.GetValue(objInstance, null);
							}
						}

					}
					// if no type with a public function entryPoint exists
					LogAllErrMsgs("Dot Net Script Engine could not find the public property " + propertyName + " ");
					DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public property " + propertyName + " ");
					LogAllErrMsgs(error);
					
				}
			}
			catch (AmbiguousMatchException ame)
			{
				LogAllErrMsgs("Error:  An exception occurred while executing the script", ame);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, ame);
			}
			catch (ArgumentNullException ane)
			{
				LogAllErrMsgs("Error:  An exception occurred while executing the script", ane);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, ane);
			}
			catch (Exception e)
			{
				LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
				DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
				LogAllErrMsgs(error, e);
			}
			
			return null;
		}

        /// <summary>
        /// Reads a public instance property from an object the caller already holds, so the value
        /// reflects changes made through SetProperty or ExecMethod on that object. A null
        /// objInstance returns null without logging.
        /// </summary>
        public static object GetProperty(object objInstance, string propertyName)
        {
            try
            {
                // check for code run
                if (objInstance != null)
                {
                    PropertyInfo propertyInfo = objInstance.GetType().GetProperty(
                        propertyName,
                        BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Instance);

                    if (propertyInfo != null)
                    {
                        // get the value of the property
                        // and return
                        return propertyInfo.GetValue(objInstance, null);
                    }

                    // if no type with a public function entryPoint exists
                    LogAllErrMsgs("Dot Net Script Engine could not find the public property " + propertyName + " ");
                    DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public property " + propertyName + " ");
                    LogAllErrMsgs(error);

                }
            }
            catch (AmbiguousMatchException ame)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", ame);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, ame);
            }
            catch (ArgumentNullException ane)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", ane);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, ane);
            }
            catch (Exception e)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, e);
            }

            return null;
        }

        /// <summary>
        /// Compiles the script, constructs classPoint, assigns value to its public instance
        /// property and returns that instance; null means failure. value must be assignable to the
        /// property type, otherwise SetValue throws ArgumentException and null is returned.
        /// </summary>
        public object SetProperty(string scriptCode, ArrayList assemblies, LanguageType languageType, string classPoint, object[] ctorArgs, string propertyName, object value)
        {
            string dnml = dnmlCode(scriptCode, assemblies, languageType);

            bool compiled = Compile(dnml);

            if (compiled)
            {
                try
                {
                    // check for code run
                    if (this.generatedAssembly != null)
                    {
                        // get only the public modules in 
                        // the assembly
                        Module[] asmModules = this.generatedAssembly.GetModules(false);

                        // loop on all the elements that
                        // are public
                        Type[] types = asmModules[0].GetTypes();

                        Type[] paramsTypes;
                        if (ctorArgs != null)
                        {
                            paramsTypes = new Type[ctorArgs.Length];
                            for (int i = 0; i < ctorArgs.Length; i++)
                            {
                                paramsTypes[i] = ctorArgs[i].GetType();
                            }
                        }
                        else // if no ctor arguments then EmptyTypes List
                        {
                            paramsTypes = Type.EmptyTypes;
                        }

                        foreach (Type type in types)
                        {
                            if (type.Name == classPoint)
                            {
                                // create the instance method
                                ConstructorInfo constructorInfo = type.GetConstructor(paramsTypes);
                                object objInstance = constructorInfo.Invoke(ctorArgs);

                                PropertyInfo propertyInfo = type.GetProperty(
                                    propertyName,
                                    BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.Instance);

                                // SetValue on a property without a public setter throws, and the
                                // catch below logs it.
                                if (propertyInfo != null)
                                {
                                    propertyInfo.SetValue(objInstance, value, null);
                                    // Returning the instance is the only way to reach the object
                                    // that now holds the new value, since every call starts from a
                                    // newly constructed one.
                                    return objInstance;
                                }
                            }

                        }
                        // if no type with a public function entryPoint exists
                        LogAllErrMsgs("Dot Net Script Engine could not find the public property " + propertyName + " ");
                        DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public property " + propertyName + " ");
                        LogAllErrMsgs(error);

                    }
                }
                catch (Exception e)
                {
                    // Only a general handler here, so every exception is logged the same way and
                    // null is returned.
                    LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
                    DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                    LogAllErrMsgs(error, e);
                }
            }

            return null;
        }

        /// <summary>
        /// Same steps on an assembly already held. For example, with a class Counter that has a
        /// public int property Count, calling it with GeneratedAssembly, "Counter", null, "Count"
        /// and 3 builds a Counter through its parameterless constructor, sets Count to 3 and
        /// returns that object.
        /// </summary>
        public static object SetProperty(Assembly assembly, string classPoint, object[] ctorArgs, string propertyName, object value)
        {
            try
            {
                // check for code run
                if (assembly != null)
                {
                    // get only the public modules in 
                    // the assembly
                    Module[] asmModules = assembly.GetModules(false);

                    // loop on all the elements that
                    // are public
                    Type[] types = asmModules[0].GetTypes();

                    Type[] paramsTypes;
                    if (ctorArgs != null)
                    {
                        paramsTypes = new Type[ctorArgs.Length];
                        for (int i = 0; i < ctorArgs.Length; i++)
                        {
                            paramsTypes[i] = ctorArgs[i].GetType();
                        }
                    }
                    else // if no ctor arguments then EmptyTypes List
                    {
                        paramsTypes = Type.EmptyTypes;
                    }

                    foreach (Type type in types)
                    {
                        if (type.Name == classPoint)
                        {
                            // create the instance method
                            ConstructorInfo constructorInfo = type.GetConstructor(paramsTypes);
                            object objInstance = constructorInfo.Invoke(ctorArgs);

                            PropertyInfo propertyInfo = type.GetProperty(
                                propertyName,
                                BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.Instance);

                            if (propertyInfo != null)
                            {
                                propertyInfo.SetValue(objInstance, value, null);
                                return objInstance;
                            }
                        }

                    }
                    // if no type with a public function entryPoint exists
                    LogAllErrMsgs("Dot Net Script Engine could not find the public property " + propertyName + " ");
                    DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public property " + propertyName + " ");
                    LogAllErrMsgs(error);

                }
            }
            catch (Exception e)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, e);
            }

            return null;
        }

        /// <summary>
        /// Sets a property on an existing object and returns the same object. A null object returns
        /// null without logging.
        /// </summary>
        public static object SetProperty(object objInstance, string propertyName, object value)
        {
            try
            {
                // check for code run
                if (objInstance != null)
                {
                    PropertyInfo propertyInfo = objInstance.GetType().GetProperty(
                        propertyName,
                        BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.Instance);

                    if (propertyInfo != null)
                    {
                        propertyInfo.SetValue(objInstance, value, null);
                        return objInstance;
                    }

                    // if no type with a public function entryPoint exists
                    LogAllErrMsgs("Dot Net Script Engine could not find the public property " + propertyName + " ");
                    DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public property " + propertyName + " ");
                    LogAllErrMsgs(error);

                }
            }
            catch (Exception e)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, e);
            }

            return null;
        }

        /// <summary>
        /// Compiles the script and reads a public static property of classPoint with a null target;
        /// no instance is constructed.
        /// </summary>
        public object GetStaticProperty(string scriptCode, ArrayList assemblies, LanguageType languageType, string classPoint, string propertyName)
        {
            string dnml = dnmlCode(scriptCode, assemblies, languageType);

            bool compiled = Compile(dnml);

            if (compiled)
            {
                try
                {
                    // check for code run
                    if (this.generatedAssembly != null)
                    {
                        // get only the public modules in 
                        // the assembly
                        Module[] asmModules = this.generatedAssembly.GetModules(false);

                        // loop on all the elements that
                        // are public
                        Type[] types = asmModules[0].GetTypes();

                        foreach (Type type in types)
                        {
                            if (type.Name == classPoint)
                            {
                                // Public and Static only, so an instance property with this name
                                // is not returned.
                                PropertyInfo propertyInfo = type.GetProperty(
                                    propertyName,
                                    BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Static);

                                if (propertyInfo != null)
                                {
                                    // get the value of the property
                                    // and return
                                    return propertyInfo.GetValue(null, null);
                                }
                            }

                        }
                        // if no type with a public function entryPoint exists
                        LogAllErrMsgs("Dot Net Script Engine could not find the public property " + propertyName + " ");
                        DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public property " + propertyName + " ");
                        LogAllErrMsgs(error);

                    }
                }
                catch (AmbiguousMatchException ame)
                {
                    LogAllErrMsgs("Error:  An exception occurred while executing the script", ame);
                    DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                    LogAllErrMsgs(error, ame);
                }
                catch (ArgumentNullException ane)
                {
                    LogAllErrMsgs("Error:  An exception occurred while executing the script", ane);
                    DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                    LogAllErrMsgs(error, ane);
                }
                catch (Exception e)
                {
                    LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
                    DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                    LogAllErrMsgs(error, e);
                }
            }

            return null;
        }

        /// <summary>
        /// Reads a static property from an assembly already held, so a value written earlier by
        /// SetStaticProperty on that same assembly can be read back.
        /// </summary>
        public static object GetStaticProperty(Assembly assembly, string classPoint, string propertyName)
        {
            try
            {
                // check for code run
                if (assembly != null)
                {
                    // get only the public modules in 
                    // the assembly
                    Module[] asmModules = assembly.GetModules(false);

                    // loop on all the elements that
                    // are public
                    Type[] types = asmModules[0].GetTypes();

                    foreach (Type type in types)
                    {
                        if (type.Name == classPoint)
                        {
                            PropertyInfo propertyInfo = type.GetProperty(
                                propertyName,
                                BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.Static);

                            if (propertyInfo != null)
                            {
                                // get the value of the property
                                // and return
                                return propertyInfo.GetValue(null, null);
                            }
                        }

                    }
                    // if no type with a public function entryPoint exists
                    LogAllErrMsgs("Dot Net Script Engine could not find the public property " + propertyName + " ");
                    DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public property " + propertyName + " ");
                    LogAllErrMsgs(error);

                }
            }
            catch (AmbiguousMatchException ame)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", ame);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, ame);
            }
            catch (ArgumentNullException ane)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", ane);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, ane);
            }
            catch (Exception e)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, e);
            }

            return null;
        }

        /// <summary>
        /// Compiles the script and assigns a public static property. The method returns nothing, so
        /// success can only be judged from the logs. The value is stored in the types of the
        /// assembly now held in GeneratedAssembly, where the Assembly overloads can reach it.
        /// </summary>
        public void SetStaticProperty(string scriptCode, ArrayList assemblies, LanguageType languageType, string classPoint, string propertyName, object value)
        {
            string dnml = dnmlCode(scriptCode, assemblies, languageType);

            bool compiled = Compile(dnml);

            if (compiled)
            {
                try
                {
                    // check for code run
                    if (this.generatedAssembly != null)
                    {
                        // get only the public modules in 
                        // the assembly
                        Module[] asmModules = this.generatedAssembly.GetModules(false);

                        // loop on all the elements that
                        // are public
                        Type[] types = asmModules[0].GetTypes();

                        foreach (Type type in types)
                        {
                            if (type.Name == classPoint)
                            {
                                PropertyInfo propertyInfo = type.GetProperty(
                                    propertyName,
                                    BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.Static);

                                if (propertyInfo != null)
                                {
                                    // The null target applies because the property is static;
                                    // nothing is constructed.
                                    propertyInfo.SetValue(null, value, null);
                                    return;
                                }
                            }

                        }
                        // if no type with a public function entryPoint exists
                        LogAllErrMsgs("Dot Net Script Engine could not find the public property " + propertyName + " ");
                        DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public property " + propertyName + " ");
                        LogAllErrMsgs(error);

                    }
                }
                catch (Exception e)
                {
                    LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
                    DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                    LogAllErrMsgs(error, e);
                }
            }
        }

        /// <summary>
        /// Works on an existing assembly. A missing type or property is logged, while a null
        /// assembly is ignored without any log entry.
        /// </summary>
        public static void SetStaticProperty(Assembly assembly, string classPoint, string propertyName, object value)
        {
            try
            {
                // check for code run
                if (assembly != null)
                {
                    // get only the public modules in 
                    // the assembly
                    Module[] asmModules = assembly.GetModules(false);

                    // loop on all the elements that
                    // are public
                    Type[] types = asmModules[0].GetTypes();

                    foreach (Type type in types)
                    {
                        if (type.Name == classPoint)
                        {
                            PropertyInfo propertyInfo = type.GetProperty(
                                propertyName,
                                BindingFlags.SetProperty | BindingFlags.Public | BindingFlags.Static);

                            if (propertyInfo != null)
                            {
                                propertyInfo.SetValue(null, value, null);
                                return;
                            }
                        }

                    }
                    // if no type with a public function entryPoint exists
                    LogAllErrMsgs("Dot Net Script Engine could not find the public property " + propertyName + " ");
                    DotNetScriptEngineError error = new DotNetScriptEngineError("Dot Net Script Engine could not find the public property " + propertyName + " ");
                    LogAllErrMsgs(error);

                }
            }
            catch (Exception e)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, e);
            }
        }

        /// <summary>
        /// Constructs classPoint with ctorArgs and returns the instance for use with the object
        /// overloads of ExecMethod, GetProperty and SetProperty. It logs nothing when assembly is
        /// null or no type matches, and simply returns null. A missing constructor fails in Invoke,
        /// and that exception is logged.
        /// </summary>
        public static object CreateInstance(Assembly assembly, string classPoint, object[] ctorArgs)
        {
            try
            {
                // check for code run
                if (assembly != null)
                {
                    // get only the public modules in 
                    // the assembly
                    Module[] asmModules = assembly.GetModules(false);

                    // loop on all the elements that
                    // are public
                    Type[] types = asmModules[0].GetTypes();

                    Type[] paramsTypes;
                    if (ctorArgs != null)
                    {
                        paramsTypes = new Type[ctorArgs.Length];
                        for (int i = 0; i < ctorArgs.Length; i++)
                        {
                            paramsTypes[i] = ctorArgs[i].GetType();
                        }
                    }
                    else // if no ctor arguments then EmptyTypes List
                    {
                        paramsTypes = Type.EmptyTypes;
                    }

                    foreach (Type type in types)
                    {
                        // The first type in the first module whose simple name matches is used,
                        // with no further search.
                        if (type.Name == classPoint)
                        {
                            // create the instance method
                            ConstructorInfo constructorInfo = type.GetConstructor(paramsTypes);
                            object objInstance = constructorInfo.Invoke(ctorArgs);

                            return objInstance;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogAllErrMsgs("Error:  An exception occurred while executing the script", e);
                DotNetScriptEngineError error = new DotNetScriptEngineError("Error:  An exception occurred while executing the script");
                LogAllErrMsgs(error, e);
            }

            return null;
        }

		/// <summary>
		/// Writes only to ErrMsg, with no exception chain; ErrorMessages is untouched.
		/// </summary>
		public static void LogAllErrMsgs(string customMsg)
		{
			LogAllErrMsgs(customMsg, null);
		}
		
		/// <summary>
		/// Appends two line breaks, the message, then one tab-indented line per exception, from the
		/// outermost inward. For a TargetInvocationException wrapping a DivideByZeroException, two
		/// indented lines follow the message: the wrapper's text, then the division error's text.
		/// </summary>
		public static void LogAllErrMsgs(string customMsg, Exception ex)
		{
			ErrMsg.Append("\r\n").Append("\r\n").Append(customMsg).Append("\r\n");
			
			// Walking InnerException surfaces the script's own error, because reflection wraps
			// exceptions thrown inside invoked code.
			while (ex != null)
			{
				ErrMsg.Append("\t").Append(ex.Message).Append("\r\n");
				ex = ex.InnerException;
			}
		}

		/// <summary>
		/// Adds only err to ErrorMessages. ErrMsg is left untouched, so this call alone does not
		/// block Compile.
		/// </summary>
		public static void LogAllErrMsgs(DotNetScriptEngineError err)
		{
			LogAllErrMsgs(err, null);
		}

		/// <summary>
		/// Adds err and then one new DotNetScriptEngineError per exception in the InnerException
		/// chain, outermost first. A wrapper with one inner exception therefore adds three entries
		/// in all.
		/// </summary>
		public static void LogAllErrMsgs(DotNetScriptEngineError err, Exception ex)
		{
			ErrorMessages.Add(err);
			
			while (ex != null)
			{
				// Only the exception message is kept; the exception type and stack trace are not
				// carried into the list.
				DotNetScriptEngineError error = new DotNetScriptEngineError(ex.Message);
				ErrorMessages.Add(error);
				ex = ex.InnerException;
			}
		}		
	}
}
