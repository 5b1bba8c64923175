/*
 * Exercises DotNetScriptEngine end to end: wrapping script text in dnml, compiling it with
 * references and embedded resources, and calling methods and properties by name, either from
 * source or on an already compiled assembly or instance. Failures are checked through the static
 * ErrMsg text and the ErrorMessages list rather than through exceptions. Calculator is the script
 * most tests share.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Resources;
using Xunit;

namespace DotNetScripting.Tests
{
	public class DotNetScriptEngineTests : TempFolder
	{
		/// <summary>
		/// Add is overloaded on int and string so tests can see which overload the argument types
		/// pick, Fail throws so the error path can be checked, and the static name field lets a
		/// static property write be seen by a later read on the same assembly.
		/// </summary>
		private const string Calculator = @"using System;
public class Calculator
{
	private int start;
	private static string name = ""none"";
	public Calculator() { }
	public Calculator(int start) { this.start = start; }
	public int Add(int x) { return start + x; }
	public string Add(string x) { return start + x; }
	public void Reset() { start = 0; }
	public int Fail() { throw new InvalidOperationException(""script failed""); }
	public static int Twice(int x) { return 2 * x; }
	public int Total { get { return start; } set { start = value; } }
	public static string Name { get { return name; } set { name = value; } }
}";

		// A new engine clears the static error state that an earlier test left.
		private readonly DotNetScriptEngine engine = new DotNetScriptEngine();

		/// <summary>
		/// Reads the Message of the newest entry in ErrorMessages, so it is only meaningful after a
		/// call has logged at least one error.
		/// </summary>
		private static string LastError()
		{
			return ((DotNetScriptEngineError)DotNetScriptEngine.ErrorMessages[DotNetScriptEngine.ErrorMessages.Count - 1]).Message;
		}

		[Fact]
		public void DnmlCodeWrapsReferencesLanguageAndScript()
		{
			// The script goes into a CDATA section unescaped, so "a < b" stays as written; with no
			// references the elements start at language, and CSharp is the language when none is
			// given. In the second call each reference becomes its own element, in list order,
			// before the language.
			Assert.Equal("<dnml><language name=\"CSharp\" /><scriptCode><![CDATA[a < b]]></scriptCode></dnml>", engine.dnmlCode("a < b"));
			Assert.Equal("<dnml><reference assembly=\"One.dll\" /><reference assembly=\"Two.dll\" /><language name=\"VisualBasic\" /><scriptCode><![CDATA[x]]></scriptCode></dnml>",
				engine.dnmlCode("x", new ArrayList { "One.dll", "Two.dll" }, LanguageType.VisualBasic));
		}

		[Fact]
		public void CompileLoadsAssemblyWritesNamedFileAndPassesReferences()
		{
			// The dnml-only Compile compiles in memory and leaves the result in GeneratedAssembly.
			Assert.True(engine.Compile(engine.dnmlCode(Calculator)));
			Assert.NotNull(engine.GeneratedAssembly.GetType("Calculator"));

			string path = Path.Combine(folder, "Reader.dll");
			string script = "public class Reader { public static string Root() { System.Xml.XmlDocument document = new System.Xml.XmlDocument(); document.LoadXml(\"<root/>\"); return document.DocumentElement.Name; } }";
			// This overload writes the assembly to path, and System.Xml.dll is passed as a
			// reference so XmlDocument resolves; GeneratedAssembly is then the Reader assembly,
			// not the Calculator one.
			Assert.True(engine.Compile(path, script, new ArrayList { "System.Xml.dll" }, LanguageType.CSharp));
			Assert.True(File.Exists(path));
			Assert.Equal("root", DotNetScriptEngine.ExecStaticMethod(engine.GeneratedAssembly, "Reader", "Root", null));
		}

		[Fact]
		public void CompileEmbedsResourcesThatTheScriptReads()
		{
			string resX = Path.Combine(folder, "Texts.resx");
			using (ResXResourceWriter writer = new ResXResourceWriter(resX))
			{
				writer.AddResource("greeting", "hello");
			}
			string resources = Path.Combine(folder, "Texts.resources");
			// The .resx is turned into binary .resources first because that file is what gets
			// embedded; its name Texts.resources matches the base name "Texts" the script asks
			// ResourceManager for.
			ResourcesGenerator.GenerateBinResFromResX(resX, resources);

			string script = "public class Texts { public static string Greeting() { return new System.Resources.ResourceManager(\"Texts\", typeof(Texts).Assembly).GetString(\"greeting\"); } }";
			// An empty assembly name compiles in memory, and the fifth argument lists the files to
			// embed.
			Assert.True(engine.Compile("", script, null, LanguageType.CSharp, new string[] { resources }));
			Assert.Equal("hello", DotNetScriptEngine.ExecStaticMethod(engine.GeneratedAssembly, "Texts", "Greeting", null));
		}

		[Fact]
		public void CompileErrorIsLoggedKeepsLastAssemblyAndBlocksCompilingUntilNewEngine()
		{
			Assert.True(engine.Compile(engine.dnmlCode(Calculator)));
			Assembly good = engine.GeneratedAssembly;

			Assert.False(engine.Compile(engine.dnmlCode("public class Broken { int }")));
			Assert.StartsWith("Error:  Line 1: ", LastError());
			Assert.Contains(LastError(), DotNetScriptEngine.ErrMsg.ToString());
			Assert.Same(good, engine.GeneratedAssembly);

			// refused while ErrMsg holds text, without logging anything more
			int logged = DotNetScriptEngine.ErrorMessages.Count;
			// A valid script is refused while ErrMsg holds text, and nothing more is logged.
			Assert.False(engine.Compile(engine.dnmlCode(Calculator)));
			Assert.Equal(logged, DotNetScriptEngine.ErrorMessages.Count);

			// Constructing any engine clears the shared static state, which is why the engine in
			// the field can compile again.
			new DotNetScriptEngine();
			Assert.Equal(0, DotNetScriptEngine.ErrMsg.Length);
			Assert.Empty(DotNetScriptEngine.ErrorMessages);
			Assert.True(engine.Compile(engine.dnmlCode(Calculator)));
		}

		[Fact]
		public void EvalReturnsValueOrNullWithErrorLogged()
		{
			Assert.Equal(5, engine.Eval("2 + 3"));
			Assert.Equal(0, DotNetScriptEngine.ErrMsg.Length);

			// "2 +" does not compile, so Eval returns null and the compiler error is logged.
			Assert.Null(engine.Eval("2 +"));
			Assert.StartsWith("Error:  Line ", LastError());
		}

		[Fact]
		public void ExecMethodFromSourcePicksOverloadsAndHandsOutTheInstance()
		{
			// Constructor arguments { 10 } pick Calculator(int), then Add(5) picks the int
			// overload: 10 + 5 = 15. With null constructor arguments the parameterless constructor
			// leaves start at 0, and Add("x") picks the string overload: 0 + "x" = "0x".
			Assert.Equal(15, engine.ExecMethod(Calculator, null, LanguageType.CSharp, "Calculator", new object[] { 10 }, "Add", new object[] { 5 }));
			Assert.Equal("0x", engine.ExecMethod(Calculator, null, LanguageType.CSharp, "Calculator", null, "Add", new object[] { "x" }));

			object instance;
			// Reset returns void, so the result is null; the out overload hands out the instance
			// it built, whose Total now reads 0 rather than 10.
			Assert.Null(engine.ExecMethod(Calculator, null, LanguageType.CSharp, "Calculator", new object[] { 10 }, "Reset", null, out instance));
			Assert.Equal(0, DotNetScriptEngine.GetProperty(instance, "Total"));

			Assert.Equal(14, engine.ExecStaticMethod(Calculator, null, LanguageType.CSharp, "Calculator", "Twice", new object[] { 7 }));
			Assert.Equal(0, DotNetScriptEngine.ErrMsg.Length);
		}

		[Fact]
		public void ExecMethodOnCompiledAssemblyAndObject()
		{
			Assert.True(engine.Compile(engine.dnmlCode(Calculator)));
			Assembly assembly = engine.GeneratedAssembly;

			// The static overloads work on an assembly compiled earlier, without compiling again.
			Assert.Equal(15, DotNetScriptEngine.ExecMethod(assembly, "Calculator", new object[] { 10 }, "Add", new object[] { 5 }));
			object instance;
			Assert.Null(DotNetScriptEngine.ExecMethod(assembly, "Calculator", new object[] { 10 }, "Reset", null, out instance));
			Assert.Equal(0, DotNetScriptEngine.GetProperty(instance, "Total"));
			Assert.Equal(14, DotNetScriptEngine.ExecStaticMethod(assembly, "Calculator", "Twice", new object[] { 7 }));

			// CreateInstance builds Calculator(3), and ExecMethod on that object gives 3 + 5 = 8.
			object created = DotNetScriptEngine.CreateInstance(assembly, "Calculator", new object[] { 3 });
			Assert.Equal(8, DotNetScriptEngine.ExecMethod(created, "Add", new object[] { 5 }));
			Assert.Equal(0, DotNetScriptEngine.ErrMsg.Length);
		}

		[Fact]
		public void UnknownMethodAndScriptExceptionReturnMinusOneAndAreLogged()
		{
			Assert.True(engine.Compile(engine.dnmlCode(Calculator)));
			Assembly assembly = engine.GeneratedAssembly;

			// An unknown method name gives -1 rather than an exception, with the logged message
			// naming the method.
			Assert.Equal(-1, DotNetScriptEngine.ExecStaticMethod(assembly, "Calculator", "Missing", null));
			Assert.Equal("Dot Net Script Engine could not find the public static Missing entry function to execute", LastError());

			// When the script itself throws, the result is also -1 and the logged message is the
			// text the script threw; in ErrMsg that text follows a tab and ends with CRLF.
			Assert.Equal(-1, DotNetScriptEngine.ExecMethod(assembly, "Calculator", null, "Fail", null));
			Assert.Equal("script failed", LastError());
			Assert.EndsWith("\tscript failed\r\n", DotNetScriptEngine.ErrMsg.ToString());
		}

		[Fact]
		public void InstancePropertiesAreReadAndSetOnTheReturnedInstance()
		{
			// Constructor arguments { 4 } set start, so Total reads 4; SetProperty returns the
			// instance it wrote to, so holder reads back 9.
			Assert.Equal(4, engine.GetProperty(Calculator, null, LanguageType.CSharp, "Calculator", new object[] { 4 }, "Total"));
			object holder = engine.SetProperty(Calculator, null, LanguageType.CSharp, "Calculator", null, "Total", 9);
			Assert.Equal(9, DotNetScriptEngine.GetProperty(holder, "Total"));

			Assembly assembly = engine.GeneratedAssembly;
			Assert.Equal(4, DotNetScriptEngine.GetProperty(assembly, "Calculator", new object[] { 4 }, "Total"));
			holder = DotNetScriptEngine.SetProperty(assembly, "Calculator", null, "Total", 6);
			Assert.Equal(6, DotNetScriptEngine.GetProperty(holder, "Total"));

			// Called on an instance, SetProperty returns that same object.
			Assert.Same(holder, DotNetScriptEngine.SetProperty(holder, "Total", 7));
			Assert.Equal(7, DotNetScriptEngine.GetProperty(holder, "Total"));
			Assert.Equal(0, DotNetScriptEngine.ErrMsg.Length);
		}

		[Fact]
		public void StaticPropertiesKeepTheirValueOnOneAssembly()
		{
			// The script starts name at "none". After the set from source, reading through
			// engine.GeneratedAssembly sees "set", because the set ran on the assembly that
			// GeneratedAssembly still holds.
			Assert.Equal("none", engine.GetStaticProperty(Calculator, null, LanguageType.CSharp, "Calculator", "Name"));
			engine.SetStaticProperty(Calculator, null, LanguageType.CSharp, "Calculator", "Name", "set");
			Assembly assembly = engine.GeneratedAssembly;
			Assert.Equal("set", DotNetScriptEngine.GetStaticProperty(assembly, "Calculator", "Name"));

			DotNetScriptEngine.SetStaticProperty(assembly, "Calculator", "Name", "again");
			Assert.Equal("again", DotNetScriptEngine.GetStaticProperty(assembly, "Calculator", "Name"));
			Assert.Equal(0, DotNetScriptEngine.ErrMsg.Length);

			// An unknown property gives null and logs a message ending in a space.
			Assert.Null(DotNetScriptEngine.GetStaticProperty(assembly, "Calculator", "Missing"));
			Assert.Equal("Dot Net Script Engine could not find the public property Missing ", LastError());
		}

		[Fact]
		public void VisualBasicSharedFunctionRuns()
		{
			// Shared is Visual Basic's static, so Twice is called on the class: 2 * 21 = 42.
			string script = "Public Class Calc\n\tPublic Shared Function Twice(ByVal x As Integer) As Integer\n\t\tReturn 2 * x\n\tEnd Function\nEnd Class\n";
			Assert.Equal(42, engine.ExecStaticMethod(script, null, LanguageType.VisualBasic, "Calc", "Twice", new object[] { 21 }));
		}

		[Fact]
		public void LanguagesWithoutCompilerFailAndAreLogged()
		{
			// A new engine in each pass clears the previous pass's error; without it ErrMsg would
			// hold text, Compile would refuse without logging, and LastError would show the old
			// message. Creating a provider for these languages throws, and Compile logs that
			// message and returns false.
			foreach (LanguageType language in new LanguageType[] { LanguageType.JScript, LanguageType.VJSharp, LanguageType.VisualC })
			{
				new DotNetScriptEngine();
				Assert.False(engine.Compile(engine.dnmlCode("x", null, language)));
				Assert.Equal("There is no CodeDom provider defined for the language.", LastError());
			}
		}
	}
}
