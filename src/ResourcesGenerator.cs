using System;
using System.Collections;
using System.IO;
using System.Resources;

namespace DotNetScripting
{
	/// <summary>
	/// Methods for handling resources
	/// </summary>
	public class ResourcesGenerator
	{
		public ResourcesGenerator()
		{
		}
		/// <summary>
		/// This method generates binary resource file from a resX file
		/// </summary>
		/// <param name="resXFileName">Full path of the resX file</param>
		/// <param name="resourcesFileName">Full path of the binary resource file</param>
		public static void GenerateBinResFromResX(string resXFileName,string resourcesFileName)
		{
			try
			{
				// Create an IResourceWriter to write binary resources.
				ResXResourceReader resX = new ResXResourceReader(resXFileName);
				IResourceWriter writer=new ResourceWriter(resourcesFileName);
				resX.GetEnumerator();
				foreach (DictionaryEntry item in resX)
				{
					// Keys are stored as strings via ToString. Values are passed through as read
					// from the resX file.
					writer.AddResource(item.Key.ToString(),item.Value);
				}
				// Close open files.
				resX.Close();
				// Entries are only buffered by AddResource. Generate writes them all to the output
				// file, so Close must come after it.
				writer.Generate();
				writer.Close();
			}
			catch (Exception x)
			{
				// Only the message is logged. The caller gets no exception or status, so a failed
				// conversion looks the same as a successful one.
				DotNetScriptEngine.LogAllErrMsgs(x.Message);
			}
		}
		
		
		/// <summary>
		/// This method generates a resX file from a binary resource file
		/// </summary>
		/// <param name="resourcesFileName">Full path of the binary resource file</param>
		/// <param name="resXFileName">Full path of the resX file</param>
		public static void GenerateResXFromBinRes(string resourcesFileName,string resXFileName)
		{
			try
			{
				// Create a ResXResourceWriter to write resX resources.
				ResourceReader resBinReader = new ResourceReader(resourcesFileName);
				ResXResourceWriter writer=new ResXResourceWriter(resXFileName);
				resBinReader.GetEnumerator();
				foreach (DictionaryEntry item in resBinReader)
				{
					// Values read from the binary file are written unchanged under their string
					// key.
					writer.AddResource(item.Key.ToString(),item.Value);
				}
				// Close open files.
				resBinReader.Close();
				writer.Generate();
				writer.Close();
			}
			catch (Exception x)
			{
				DotNetScriptEngine.LogAllErrMsgs(x.Message);
			}
		}
		
		
		/// <summary>
		/// This method adds a Name and Value pair to  a resX file
		/// </summary>
		/// <param name="resXFileName">Full path of the resX file</param>
		/// <param name="name">Name of the item</param>
		/// <param name="value">Value to be added</param>
		public static void AddResXResource(string resXFileName,string name,Object value)
		{
			try
			{
				ResXResourceReader resXReader=new ResXResourceReader(resXFileName);
				// The new contents are written to memory and put in the file only once they are
				// complete, so a failure on the way leaves the file as it was.
				MemoryStream resXStream=new MemoryStream();
				ResXResourceWriter resXWriter=new ResXResourceWriter(resXStream);
				resXReader.GetEnumerator();
				foreach (DictionaryEntry item in resXReader)
				{
					resXWriter.AddResource(item.Key.ToString(),item.Value);
				}
				// All entries are read before Generate runs, so the old contents are already
				// copied over when the file is rewritten.
				resXReader.Close();
				// The new pair is written after all existing entries have been copied, so the file
				// keeps its old contents plus this one.
				resXWriter.AddResource(name,value); // Add only here.
				resXWriter.Generate();
				resXWriter.Close();
				File.WriteAllBytes(resXFileName,resXStream.ToArray());
			}
			catch (Exception x)
			{
				// A failure at any step, such as a missing file or an unreadable entry, ends here
				// with only the message logged.
				DotNetScriptEngine.LogAllErrMsgs(x.Message);
			}
		}
		
		
		/// <summary>
		/// This method adds a list of Name and Value pairs to  a resX file
		/// </summary>
		/// <param name="resXFileName">Full path of the resX file</param>
		/// <param name="resourceList">Name and Value pairs to be added</param>
		public static void AddResXResource(string resXFileName,Hashtable resourceList)
		{
			try
			{
				ResXResourceReader resXReader=new ResXResourceReader(resXFileName);
				// The new contents are written to memory and put in the file only once they are
				// complete, so a failure on the way leaves the file as it was.
				MemoryStream resXStream=new MemoryStream();
				ResXResourceWriter resXWriter=new ResXResourceWriter(resXStream);
				resXReader.GetEnumerator();
				foreach (DictionaryEntry item in resXReader)
				{
					resXWriter.AddResource(item.Key.ToString(),item.Value);
				}
				resXReader.Close();
				resourceList.GetEnumerator();
				// A null resourceList throws at this loop. The error is caught and logged like any
				// other failure.
				foreach (DictionaryEntry item in resourceList)
				{
					resXWriter.AddResource(item.Key.ToString(),item.Value); // Add only here.
				}
				resXWriter.Generate();
				resXWriter.Close();
				File.WriteAllBytes(resXFileName,resXStream.ToArray());
			}
			catch (Exception x)
			{
				DotNetScriptEngine.LogAllErrMsgs(x.Message);
			}
		}
		
		
		/// <summary>
		/// This method adds a Name and Value pair to  a Binary resource file
		/// </summary>
		/// <param name="resourcesFileName">Full path of the resource file</param>
		/// <param name="name">Name of the Resource item</param>
		/// <param name="value">Value to be added</param>
		public static void AddBinResResource(string resourcesFileName,string name,Object value)
		{
			try
			{
				// The reader and the writer work in memory, and the file is written only once the new
				// contents are complete, so a failure on the way leaves the file as it was.
				ResourceReader resBinReader=new ResourceReader(new MemoryStream(File.ReadAllBytes(resourcesFileName)));
				MemoryStream resBinStream=new MemoryStream();
				ResourceWriter resBinWriter=new ResourceWriter(resBinStream);
				resBinReader.GetEnumerator();
				foreach (DictionaryEntry item in resBinReader)
				{
					resBinWriter.AddResource(item.Key.ToString(),item.Value);
				}
				resBinReader.Close();
				// ResourceWriter rejects a name that already exists in the file with an
				// ArgumentException. That exception is caught and logged below instead of reaching
				// the caller.
				resBinWriter.AddResource(name,value); // Add only here.
				resBinWriter.Generate();
				resBinWriter.Close();
				File.WriteAllBytes(resourcesFileName,resBinStream.ToArray());
			}
			catch (Exception x)
			{
				// As above, a failure leaves the caller without any signal beyond the log entry.
				DotNetScriptEngine.LogAllErrMsgs(x.Message);
			}
		}
		
		
		/// <summary>
		/// This method adds a list of Name and Value pairs to  a Binary resource file
		/// </summary>
		/// <param name="resourcesFileName">Full path of the resource file</param>
		/// <param name="resourceList">Name and Value pairs to be added</param>
		public static void AddBinResResource(string resourcesFileName,Hashtable resourceList)
		{
			try
			{
				// The reader and the writer work in memory, and the file is written only once the new
				// contents are complete, so a failure on the way leaves the file as it was.
				ResourceReader resBinReader=new ResourceReader(new MemoryStream(File.ReadAllBytes(resourcesFileName)));
				MemoryStream resBinStream=new MemoryStream();
				ResourceWriter resBinWriter=new ResourceWriter(resBinStream);
				resBinReader.GetEnumerator();
				foreach (DictionaryEntry item in resBinReader)
				{
					resBinWriter.AddResource(item.Key.ToString(),item.Value);
				}
				resBinReader.Close();
				foreach (DictionaryEntry item in resourceList)
				{
					// The order of these added entries follows Hashtable enumeration, which is not
					// the order they were inserted. A key that is already in the file throws here
					// and is only logged.
					resBinWriter.AddResource(item.Key.ToString(),item.Value); // Add only here.
				}
				resBinWriter.Generate();
				resBinWriter.Close();
				File.WriteAllBytes(resourcesFileName,resBinStream.ToArray());
			}
			catch (Exception x)
			{
				DotNetScriptEngine.LogAllErrMsgs(x.Message);
			}
		}



	}
}
