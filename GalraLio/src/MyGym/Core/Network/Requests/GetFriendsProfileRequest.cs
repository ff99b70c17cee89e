/*
 * Downloads a friend's profile as raw bytes and writes them to a local file. The friend id goes
 * into the path, and the reply is read as an octet stream.
 */
using System;
using System.IO;
using UnityEngine;

namespace GalraLio.MyGym.Core.Network.Requests
{
	public class GetFriendsProfileRequest: ApiRequest<GenericResponseStatus, byte[]>
	{
		readonly string friendId;

		readonly FileInfo fileInfo;

		public GetFriendsProfileRequest(string friendId, FileInfo fileInfo)
		{
			this.friendId = friendId;
			this.fileInfo = fileInfo;
		}

		public override string Uri { get { return string.Format("/api/profile/friend/{0}", friendId); } }

		public override BestHTTP.HTTPMethods Method { get { return BestHTTP.HTTPMethods.Get; } }
		
		public override ContentType ContentType { get { return ContentType.OctetStream; } }

		protected override void HandleResponse ()
		{
			// With no Result nothing is written and Status is left as it was.
			if (Result != null) 
			{
				var file = Result;
				try
				{
					// Create makes the file or truncates it, so an earlier copy is replaced
					// completely.
					using (var stream = fileInfo.Create())
					{
						stream.Write(file, 0, file.Length);
					}
					Status = GenericResponseStatus.Ok;
				}
				catch (Exception e)
				{
					Debug.LogErrorFormat("REST request {0}. Failed to write file '{1}'. Exception:\n{2}",
						Request,
						fileInfo.FullName,
						e 
						);
					// Any write failure, such as a missing directory, is logged and reported as
					// Error rather than thrown.
					Status = GenericResponseStatus.Error;
				}
			}
        }
    }
}
