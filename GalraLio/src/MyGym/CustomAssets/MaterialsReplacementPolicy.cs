/*
 * Editor-created asset holding named replacement policies. Each policy lists substitutions that
 * pair an original material and shader with a substitute. A substitution also names the shader
 * properties, each with its kind, to take from the substitute, and says whether the substitute's
 * render queue is used.
 */
using System;
using UnityEngine;

namespace GalraLio.MyGym.CustomAssets
{
	[CreateAssetMenu(menuName = "Kingdom/Materials Replacement Policy")]
	public sealed class MaterialsReplacementPolicy : ScriptableObject
	{
		[InspectorHelpers.ReorderableList] public PolicyData[] array;

		[Serializable]
		public struct PolicyData
		{
			public string name;
			[InspectorHelpers.ReorderableList] public Substitution[] substitutions;
			
			[Serializable]
			public struct Substitution
			{
				public Material original;
				public Material substitute;
				public Shader originalShader;
				public Shader substituteShader;
				public PropertyMode[] propertiesFromSubstitute;
				public bool useRenderQueueFromSubstitute;
					
				[Serializable]
				public struct PropertyMode {	
					public string name;
					public Type type;

					public enum Type {
						Color,
						ColorArray,
						Float,
						FloatArray,
						Int,
						Matrix,
						MatrixArray,
						Texture,
						TextureOffset,
						TextureScale,
						Vector,
						VectorArray
					}
				}
			}
		}
	}
}
