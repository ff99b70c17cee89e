/*
 * Save reader and writer backed by one file at the persistent save path. Read yields null when the
 * file is absent. Write logs the exception and returns false when writing fails, and returns true
 * otherwise.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using FileSystem;

namespace GalraLio.MyGym.Logic.Core.Saves
{
	public class LocalSaveWorker : ISaveIoWorker
	{
		public Task<byte[]> Read(string key)
		{
			string fullPath = ResourcePaths.Persistent.SaveFullPath;
			if (!File.Exists(fullPath))
			{
				return Task.FromResult<byte[]>(null);
			}
			return Task.FromResult(File.ReadAllBytes(fullPath));
		}

		public Task<bool> Write(string key, byte[] data)
		{
			try
			{
				FileHelpers.SafeWriteFile(data, ResourcePaths.Persistent.SaveFullPath);
				return Task.FromResult(true);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				return Task.FromResult(false);
			}
		}
	}
}
