/*
 * JSON model of a placed gift box: the id of the view it uses, plus its position and rotation as
 * Vector3 values.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
    public class GiftBox
    {
        [JsonProperty("view")]
        public int ViewId { get; set; }

        [JsonProperty("position")]
        public Vector3 Position { get; set; }

        [JsonProperty("rotation")]
        public Vector3 Rotation { get; set; }
    }
}
