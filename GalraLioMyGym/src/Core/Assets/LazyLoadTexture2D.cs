/*
 * Serializable Texture2D form of LazyLoadResource that adds nothing to the base loading code.
 */
using System;
using UnityEngine;

namespace GalraLio.MyGym.Core.Assets
{
	[Serializable]
	public sealed class LazyLoadTexture2D : LazyLoadResource<Texture2D>
	{
	}
}
