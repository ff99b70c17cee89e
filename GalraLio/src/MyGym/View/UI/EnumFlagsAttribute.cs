/*
 * Empty PropertyAttribute that only tags serialized fields and carries no data.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI {
    public class EnumFlagsAttribute : PropertyAttribute {
        public EnumFlagsAttribute() {
        }
    }
}
