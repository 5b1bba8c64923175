/*
 * Tests ResourcesGenerator's conversion between .resx and binary .resources files and its adding
 * of entries to either kind, checking failures through ErrMsg rather than exceptions. The
 * constructor clears the engine's error state and writes a fresh .resx holding a string and an int
 * into the test's own folder, so each test starts from the same two entries.
 */
using System.Collections;
using System.IO;
using System.Resources;
using Xunit;

namespace DotNetScripting.Tests
{
	public class ResourcesGeneratorTests : TempFolder
	{
		private readonly string resX;
		private readonly string resources;

		public ResourcesGeneratorTests()
		{
			new DotNetScriptEngine();
			resX = Path.Combine(folder, "Strings.resx");
			resources = Path.Combine(folder, "Strings.resources");
			using (ResXResourceWriter writer = new ResXResourceWriter(resX))
			{
				writer.AddResource("greeting", "hello");
				writer.AddResource("count", 3);
			}
		}

		/// <summary>
		/// Reads every entry of the reader into a Hashtable and disposes the reader afterwards, so
		/// the file is free for the next write; a duplicate key would make Add throw.
		/// </summary>
		private static Hashtable Entries(IResourceReader reader)
		{
			Hashtable entries = new Hashtable();
			using (reader)
			{
				foreach (DictionaryEntry entry in reader)
				{
					entries.Add(entry.Key, entry.Value);
				}
			}
			return entries;
		}

		[Fact]
		public void ResXSurvivesConversionToBinaryAndBack()
		{
			string back = Path.Combine(folder, "Back.resx");
			ResourcesGenerator.GenerateBinResFromResX(resX, resources);
			// Round trip .resx to binary and back; both entries survive with their values, the int
			// 3 included.
			ResourcesGenerator.GenerateResXFromBinRes(resources, back);

			Hashtable entries = Entries(new ResXResourceReader(back));
			Assert.Equal(2, entries.Count);
			Assert.Equal(Entries(new ResXResourceReader(resX)), entries);
			Assert.Equal(0, DotNetScriptEngine.ErrMsg.Length);
		}

		[Fact]
		public void MissingFileIsLogged()
		{
			// A missing source file does not throw; the logged text names the file.
			ResourcesGenerator.GenerateBinResFromResX(Path.Combine(folder, "Missing.resx"), resources);
			Assert.Contains("Missing.resx", DotNetScriptEngine.ErrMsg.ToString());
		}

		[Fact]
		public void AddResXResourceKeepsOldEntries()
		{
			// One single entry and then a table of two are added to the two already there: 2 + 1 +
			// 2 = 5.
			ResourcesGenerator.AddResXResource(resX, "one", "1");
			ResourcesGenerator.AddResXResource(resX, new Hashtable { { "two", "2" }, { "three", "3" } });

			Hashtable entries = Entries(new ResXResourceReader(resX));
			Assert.Equal(5, entries.Count);
			Assert.Equal("hello", entries["greeting"]);
			Assert.Equal("1", entries["one"]);
			Assert.Equal("3", entries["three"]);

			// a value that cannot be written is logged and leaves the file as it was
			ResourcesGenerator.AddResXResource(resX, "object", new System.Threading.ManualResetEvent(false));
			// The Hashtable overload is checked the same way as the single-entry one.
			ResourcesGenerator.AddResXResource(resX, new Hashtable { { "object", new System.Threading.ManualResetEvent(false) } });
			Assert.Contains("ManualResetEvent", DotNetScriptEngine.ErrMsg.ToString());
			Assert.Equal(entries, Entries(new ResXResourceReader(resX)));
		}

		[Fact]
		public void AddBinResResourceKeepsOldEntriesAndLogsNameInFile()
		{
			// AddBinResResource adds to an existing .resources file, so the binary file is built
			// from the .resx first.
			ResourcesGenerator.GenerateBinResFromResX(resX, resources);
			ResourcesGenerator.AddBinResResource(resources, "one", "1");
			ResourcesGenerator.AddBinResResource(resources, new Hashtable { { "two", "2" }, { "three", "3" } });
			Assert.Equal(0, DotNetScriptEngine.ErrMsg.Length);

			Hashtable entries = Entries(new ResourceReader(resources));
			Assert.Equal(5, entries.Count);
			Assert.Equal("hello", entries["greeting"]);
			Assert.Equal("1", entries["one"]);
			Assert.Equal("3", entries["three"]);

			// Adding a key that is already present, alone or in a table, is logged as "Key: name"
			// and leaves the file unchanged, so "one" still reads "1".
			ResourcesGenerator.AddBinResResource(resources, "one", "again");
			ResourcesGenerator.AddBinResResource(resources, new Hashtable { { "two", "again" } });
			Assert.Contains("Key: one", DotNetScriptEngine.ErrMsg.ToString());
			Assert.Contains("Key: two", DotNetScriptEngine.ErrMsg.ToString());
			Assert.Equal(entries, Entries(new ResourceReader(resources)));
		}
	}
}
