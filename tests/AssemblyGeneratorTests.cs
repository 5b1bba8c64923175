/*
 * Checks that AssemblyGenerator builds a class library with no entry point by default, and that
 * with OutputType.exe and a file path it writes an executable whose Main runs under mono and
 * prints to standard output.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace DotNetScripting.Tests
{
	public class AssemblyGeneratorTests : TempFolder
	{
		private readonly string dnml = new DotNetScriptEngine().dnmlCode("public class Program { public static void Main() { System.Console.Write(\"ran\"); } }");

		[Fact]
		public void ExecutableHasEntryPointAndRunsUnderMono()
		{
			Assert.Null(new AssemblyGenerator(dnml, "").CreateAssembly().EntryPoint);

			string path = Path.Combine(folder, "Program.exe");
			AssemblyGenerator generator = new AssemblyGenerator(dnml, path);
			generator.OutputType = OutputType.exe;
			Assert.NotNull(generator.CreateAssembly().EntryPoint);

			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + path + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			// Standard output is read to the end before WaitForExit, so the child cannot stall on
			// a full pipe while the test waits for it.
			using (Process mono = Process.Start(start))
			{
				Assert.Equal("ran", mono.StandardOutput.ReadToEnd());
				mono.WaitForExit();
				Assert.Equal(0, mono.ExitCode);
			}
		}
	}
}
