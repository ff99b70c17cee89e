/*
 * Plain holder of a network user's id, display name and optional picture texture, created by the
 * network classes.
 */
using UnityEngine;

namespace GalraLio.MyGym.Core.Social.Networks
{
    public class UserData
    {
        /// <summary>
        /// The name defaults to an empty string rather than null, as when a Facebook reply has no
        /// name.
        /// </summary>
        public UserData(string userID)
        {
            userId = userID;
            name = string.Empty;
        }

        public UserData(string userID, string name)
        {
            this.userId = userID;
            this.name = name;
        }

        public UserData(string userID, string name, string email, Texture2D picture)
        {
            this.userId = userID;
            this.name = name;
            this.picture = picture;
        }

        public string userId;
        public string name;
        public Texture2D picture;

        public override string ToString()
        {
            return
                $"UserID: {userId}, Name: '{name}', E-mail: '{string.Empty}'";
        }
    }
}
