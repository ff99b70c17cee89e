/*
 * Save reader whose key is itself the Base64 save data; it decodes the key and throws on null.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace GalraLio.MyGym.Logic.Core.Saves
{
	public class StringSaveReader : ISaveIoReader
	{
		public Task<byte[]> Read(string key = null)
		{
			if (key == null)
			{
				throw new ArgumentNullException();
			}

			return Task.FromResult(Convert.FromBase64String(key));
		}
	}
}
