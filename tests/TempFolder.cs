using System;
using System.IO;
using Xunit;

// The engine's error state is static, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DotNetScripting.Tests
{
	/// <summary>
	/// A folder of its own for each test, for the scripts, assemblies and resource files it writes.
	/// </summary>
	public abstract class TempFolder : IDisposable
	{
		protected readonly string folder = Path.Combine(Path.GetTempPath(), "DotNetScripting.Tests." + Guid.NewGuid().ToString("N"));

		protected TempFolder()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}
	}
}
