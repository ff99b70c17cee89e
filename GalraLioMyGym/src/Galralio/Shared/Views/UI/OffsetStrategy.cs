/*
 * Maps a position along the scroll axis to a local offset.
 */
using UnityEngine;

namespace GalraLio.Shared.Views.UI
{
  public abstract class OffsetStrategy
  {
    public abstract Vector3 GetOffsetAt(float myY);
  }
}
