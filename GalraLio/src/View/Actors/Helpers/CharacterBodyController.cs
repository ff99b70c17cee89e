/*
 * Builds and restyles a character's visible body out of per-part mesh prefabs. The first Customize
 * call creates child objects for every head, torso and legs variation and stores them in a jagged
 * array, indexed by part type and then by variation. Later calls reuse those objects: each
 * restyles only the selected variation and shows only that one. Head variations are selected by
 * visible mood, torso and legs by body type. A single MaterialPropertyBlock is cleared and
 * refilled for each part to carry the clothes texture. GetBodyPartBounds reads the objects that
 * Customize built.
 */
namespace View.Actors.Helpers
{
	using UnityEngine;

	using Data.Person;

	using View.Actors.Setup;

	/// <summary>
	/// View controller for a character composed of body part prefabs.
	/// </summary>
	public class CharacterBodyController : MonoBehaviour
	{
		#region Private Members

		/// <summary>
		/// Base setup per part: its baseMaterials are indexed by race, and it names the shader
		/// texture slot for clothes.
		/// </summary>
		private CharacterSetupData csd;

		/// <summary>
		/// Runtime setup per part: partSets[variation][meshIdx] holds the prefabs, and partTextures
		/// holds the clothes textures.
		/// </summary>
		private RuntimeCharacterSetupData rcsd;

		private PersonAppearance appearance;

		/// <summary>
		/// Null until the first Customize call. Only the Head, Torso and Legs slots are filled;
		/// inner arrays and their entries may be null.
		/// </summary>
		private GameObject[][] bodyParts;

		private MaterialPropertyBlock commonMaterialPropertyBlock;

		/// <summary>
		/// May be null when no Animator is attached, so every use is guarded.
		/// </summary>
		private Animator animator;


		#endregion

		#region Public Methods

		#region Lifetime

		/// <summary>
		/// Customize uses the property block created here, so it must not run before Awake.
		/// </summary>
		private void Awake()
		{
			commonMaterialPropertyBlock = new MaterialPropertyBlock();
			animator = GetComponent<Animator>();
		}

		#endregion // Lifetime.

		/// <summary>
		/// Mesh choice (meshIdx) is applied only on the first call; later calls change only
		/// materials, textures and which variation is active.
		/// </summary>
		public void Customize(CharacterSetupData csd, RuntimeCharacterSetupData rcsd, PersonAppearance appearance)
		{
			this.csd = csd;
			this.rcsd = rcsd;
			this.appearance = appearance;

			// The array is sized by the number of PartType values, so any of those values cast to
			// int can index it.
			var numBodyParts = System.Enum.GetValues(typeof(PersonAppearance.BodyPart.PartType)).Length;
			if (bodyParts == null)
			{
				bodyParts = new GameObject[numBodyParts][];
				// ---
				var headMoodNames = System.Enum.GetNames(typeof(PersonAppearance.VisibleMood));
				// There is one head variation per VisibleMood name; for example, a mood that casts
				// to 2 starts variation 2 active.
				bodyParts[(int)PersonAppearance.BodyPart.PartType.Head] = SetupCharacterBodyPartVariationsList(
					PersonAppearance.BodyPart.PartType.Head,
					commonMaterialPropertyBlock,
					headMoodNames,
					(int)appearance.visibleMood);
				// ---
				var bodyTypeNames = System.Enum.GetNames(typeof(PersonAppearance.BodyType));
				// Torso and legs share the BodyType names and are both selected by bodyType.
				bodyParts[(int)PersonAppearance.BodyPart.PartType.Torso] = SetupCharacterBodyPartVariationsList(
					PersonAppearance.BodyPart.PartType.Torso,
					commonMaterialPropertyBlock,
					bodyTypeNames,
					(int)appearance.bodyType);
				// ---
				bodyParts[(int)PersonAppearance.BodyPart.PartType.Legs] = SetupCharacterBodyPartVariationsList(
					PersonAppearance.BodyPart.PartType.Legs,
					commonMaterialPropertyBlock,
					bodyTypeNames,
					(int)appearance.bodyType);
			}
			else
			{
				// A null list from setup counts as no variations.
				var numHeadVariations = bodyParts[(int)PersonAppearance.BodyPart.PartType.Head] == null ? 0 : bodyParts[(int)PersonAppearance.BodyPart.PartType.Head].Length;
				for (int vidx = 0; vidx < numHeadVariations; ++vidx)
				{
					var variation = bodyParts[(int)PersonAppearance.BodyPart.PartType.Head][vidx];
					if (variation != null)
					{
						// The selected variation is restyled before it is shown; all others are
						// only hidden.
						if (vidx == (int)appearance.visibleMood)
						{
							UpdateBodyPartVariation(variation, PersonAppearance.BodyPart.PartType.Head);
						}
						variation.SetActive(vidx == (int)appearance.visibleMood);
					}
				}
				// ---
				var numBodyTypeVariations = bodyParts[(int)PersonAppearance.BodyPart.PartType.Torso] == null ? 0 : bodyParts[(int)PersonAppearance.BodyPart.PartType.Torso].Length;
				for (int vidx = 0; vidx < numBodyTypeVariations; ++vidx)
				{
					var variation = bodyParts[(int)PersonAppearance.BodyPart.PartType.Torso][vidx];
					if (variation != null)
					{
						if (vidx == (int)appearance.bodyType)
						{
							UpdateBodyPartVariation(variation, PersonAppearance.BodyPart.PartType.Torso);
						}
						variation.SetActive(vidx == (int)appearance.bodyType);
					}
				}
				// The counter is reused for the legs, which are also selected by bodyType.
				numBodyTypeVariations = bodyParts[(int)PersonAppearance.BodyPart.PartType.Legs] == null ? 0 : bodyParts[(int)PersonAppearance.BodyPart.PartType.Legs].Length;
				for (int vidx = 0; vidx < numBodyTypeVariations; ++vidx)
				{
					var variation = bodyParts[(int)PersonAppearance.BodyPart.PartType.Legs][vidx];
					if (variation != null)
					{
						if (vidx == (int)appearance.bodyType)
						{
							UpdateBodyPartVariation(variation, PersonAppearance.BodyPart.PartType.Legs);
						}
						variation.SetActive(vidx == (int)appearance.bodyType);
					}
				}
			}

			if (animator != null)
			{
				// Rebind makes the Animator re-resolve its bindings against the child renderers
				// that were just created or toggled.
				animator.Rebind();
			}
		}


		/// <summary>
		/// Needs a prior Customize call and a non-null variations array for the part. Returns
		/// default Bounds when the active variation or its Renderer is missing.
		/// </summary>
		public Bounds GetBodyPartBounds(PersonAppearance.BodyPart.PartType bodyPart)
		{
			int activeIdx = bodyPart == PersonAppearance.BodyPart.PartType.Head
				? (int)appearance.visibleMood
				: (int)appearance.bodyType;

			var bodyPartVariationGameObjects = bodyParts[(int)bodyPart];
			var activeVariationGo = bodyPartVariationGameObjects[activeIdx];
			if (activeVariationGo != null)
			{
				var meshRenderer = activeVariationGo.GetComponent<Renderer>();
				if (meshRenderer != null)
				{
					var bounds = meshRenderer.bounds;
					// Only the center is converted to this object's local space, taken from the
					// renderer's pivot rather than its bounds center; the size stays in world
					// space.
					bounds.center = this.gameObject.transform.InverseTransformPoint(meshRenderer.transform.position);
					return bounds;
				}
			}
			return default(Bounds);
		}

		#endregion // Public Methods.

		#region Private Methods

		private void UpdateBodyPartVariation(GameObject variation, PersonAppearance.BodyPart.PartType bodyPartType)
		{
			var runtimeBodyPartData = rcsd.bodyParts[(int)bodyPartType];
			var baseBodyPartData = csd.bodyParts[(int)bodyPartType];
			var bodyPartAppearance = appearance.bodyParts[(int)bodyPartType];

			var customMaterial = default(Material);
			// Unless both partTextures and baseMaterials are non-empty, the renderer's existing
			// material is left untouched.
			if (runtimeBodyPartData.partTextures != null
				&& runtimeBodyPartData.partTextures.Length > 0
				&& baseBodyPartData.baseMaterials != null
				&& baseBodyPartData.baseMaterials.Length > 0)
			{
				// Update property block with clothes texture.
				commonMaterialPropertyBlock.Clear();

				// The material is chosen by race; for example, a race that casts to 1 uses
				// baseMaterials[1].
				customMaterial = baseBodyPartData.baseMaterials[(int)appearance.race];

				// If clothesIdx is past the end, the base material is still applied, with a
				// cleared block and no clothes texture.
				if (runtimeBodyPartData.partTextures != null
					&& bodyPartAppearance.clothesIdx < runtimeBodyPartData.partTextures.Length)
				{
					var clothesTexture = runtimeBodyPartData.partTextures[bodyPartAppearance.clothesIdx];

					if (clothesTexture != null)
					{
						commonMaterialPropertyBlock.SetTexture(baseBodyPartData.clothMaterialParameterName, clothesTexture);
					}
				}
			}

			if (customMaterial != null)
			{
				var meshRenderer = variation.GetComponent<SkinnedMeshRenderer>();
				if (meshRenderer != null)
				{
					meshRenderer.sharedMaterial = customMaterial;
					// The block is applied even when it holds no texture, which replaces any
					// texture set earlier.
					meshRenderer.SetPropertyBlock(commonMaterialPropertyBlock);
				}
			}
		}

		/// <summary>
		/// Every variation uses the same meshIdx within its own set. Returns null when there are no
		/// sets or when meshIdx falls outside any set.
		/// </summary>
		private GameObject[] SetupCharacterBodyPartVariationsList(
			PersonAppearance.BodyPart.PartType partType,
			MaterialPropertyBlock commonMaterialPropertyBlock,
			string[] variationNames,
			int activeVariationIdx)
		{
			var runtimeBodyPartData = rcsd.bodyParts[(int)partType];
			var baseBodyPartData = csd.bodyParts[(int)partType];
			var bodyPartAppearance = appearance.bodyParts[(int)partType];

			// Create meshes.
			int numVariationGameObjects = runtimeBodyPartData.partSets.Length;
			if (numVariationGameObjects > 0)
			{
				var variationGameObjects = new GameObject[numVariationGameObjects];
				for (int vidx = 0; vidx < numVariationGameObjects; ++vidx)
				{
					// Each set can have a different length, so the check runs per variation;
					// meshIdx 3 with a set of size 3 logs the error and gives up on the whole
					// part.
					if (bodyPartAppearance.meshIdx < 0 || bodyPartAppearance.meshIdx >= runtimeBodyPartData.partSets[vidx].Length)
					{
						Debug.LogError(string.Format(
							"Mesh idx {0} is out of range (size: {1}).",
							bodyPartAppearance.meshIdx,
							runtimeBodyPartData.partSets[vidx].Length));
						return null;
					}
					var part = runtimeBodyPartData.partSets[vidx][bodyPartAppearance.meshIdx];
					// A null prefab leaves its slot null, and Customize skips null slots later.
					if (part != null)
					{
						// Update material property block with clothes texture.
						var customMaterial = default(Material);
						// Uses the same material and texture rule as UpdateBodyPartVariation.
						if (runtimeBodyPartData.partTextures != null
							&& runtimeBodyPartData.partTextures.Length > 0
							&& baseBodyPartData.baseMaterials != null
							&& baseBodyPartData.baseMaterials.Length > 0)
						{
							commonMaterialPropertyBlock.Clear();

							customMaterial = baseBodyPartData.baseMaterials[(int)appearance.race];

							if (runtimeBodyPartData.partTextures != null
								&& bodyPartAppearance.clothesIdx < runtimeBodyPartData.partTextures.Length)
							{
								var clothesTexture = runtimeBodyPartData.partTextures[bodyPartAppearance.clothesIdx];

								if (clothesTexture != null)
								{
									commonMaterialPropertyBlock.SetTexture(baseBodyPartData.clothMaterialParameterName, clothesTexture);
								}
							}
						}
						// Only the variation whose index equals activeVariationIdx starts active.
						var variation = SetupCharacterBodyPart(
							part,
							customMaterial,
							commonMaterialPropertyBlock,
							partType.ToString() + variationNames[vidx],
							vidx == activeVariationIdx);
						variationGameObjects[vidx] = variation;
					}
				}
				return variationGameObjects;
			}

			return null;
		}

		/// <summary>
		/// Copies the prefab's SkinnedMeshRenderer settings onto a new empty object instead of
		/// instantiating the prefab. Returns null when the prefab is null or has no
		/// SkinnedMeshRenderer.
		/// </summary>
		private GameObject SetupCharacterBodyPart(
			GameObject partPrefab,
			Material material,
			MaterialPropertyBlock customMaterialPropertyBlock,
			string partName,
			bool active)
		{
			if (partPrefab != null)
			{
				var partInstance = new GameObject();

				if (partInstance != null)
				{
					partInstance.name = partPrefab.name;
					// With SetParent(..., false) below, this zero local position places the part
					// at the parent's origin.
					partInstance.transform.localPosition = Vector3.zero;

					// Meshes setup.
					var sourceMeshRenderer = partPrefab.GetComponent<SkinnedMeshRenderer>();
					if (sourceMeshRenderer != null)
					{
						var mesh = sourceMeshRenderer.sharedMesh;
						// ---
						var targetMeshRenderer = partInstance.AddComponent<SkinnedMeshRenderer>();
						// Keeps the skinned mesh updating while it is off screen.
						targetMeshRenderer.updateWhenOffscreen = true;
						targetMeshRenderer.sharedMesh = mesh;
						// A null material falls back to the prefab's own shared material.
						targetMeshRenderer.sharedMaterial = material != null ? material : sourceMeshRenderer.sharedMaterial;
						targetMeshRenderer.localBounds = sourceMeshRenderer.localBounds;
						if (customMaterialPropertyBlock != null)
						{
							targetMeshRenderer.SetPropertyBlock(customMaterialPropertyBlock);
						}
						// ---
						partInstance.transform.SetParent(this.gameObject.transform, false);
						partInstance.SetActive(active);
						// ---
						return partInstance;
					}
					else
					{
						// The empty object has no renderer to show, so it is destroyed.
						Destroy(partInstance);
					}
				}
			}

			return null;
		}

		#endregion // Private Methods.
	}
}
