/*
 * Holds the header stored with a save file: the time of the save and a serialization version
 * number. Both can be set through the constructor or written directly as public fields.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Logic.Serialization.Converters;
using System;


namespace GalraLio.MyGym.Logic.Serialization
{	
	public static class K
	{		
		public static readonly byte[] sgs = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
	}
	
	/// <summary>
	/// The Save Game File data header.
	/// </summary>
	public struct SaveGameDataHeader
	{
		#region Public Data

		public DateTime saveDate;
		public int serializationVersion;

		#endregion

		#region Constructor

		public SaveGameDataHeader(DateTime saveDate, int serializationVersion)
		{
			this.saveDate = saveDate;
			this.serializationVersion = serializationVersion;
		}

		#endregion
	}
}
