/*
 * Applies named material substitution policies to every renderer under this object, inactive ones
 * included, and restores the saved materials on request. ReplaceMaterials finds the named entry in
 * the policy asset, builds a substitute for each matching material slot and records each changed
 * renderer's previous shared materials under that name. ResetBackMaterials writes them back and
 * forgets the name, so the two calls pair up per name. When two policies touch one renderer,
 * resetting them in reverse order of application brings back the first materials. Resetting the
 * earlier one first writes its saved materials over the later policy's substitutes.
 */
using System.Collections.Generic;
using GalraLio.MyGym.CustomAssets;
using UnityEngine;

namespace GalraLio.MyGym.View
{
    /// <summary>
    /// Swaps the materials of the renderers under this object for the ones a named policy of a
    /// MaterialsReplacementPolicy gives (wrong placement, locked equipment, inactive rooms), and
    /// puts the original materials back later. Each policy name is applied at most once at a
    /// time.
    /// </summary>
    [DisallowMultipleComponent]
    public class MaterialsReplacement : MonoBehaviour
    {
        /// <summary>
        /// Original materials of each renderer, per applied policy name.
        /// </summary>
        private readonly Dictionary<string, Dictionary<Renderer, Material[]>> replaced =
            new Dictionary<string, Dictionary<Renderer, Material[]>>();

        public void ReplaceMaterials(string policyName, MaterialsReplacementPolicy policy)
        {
            // A null policy, an empty name or a name already applied returns with no change.
            if (policy == null || string.IsNullOrEmpty(policyName) || replaced.ContainsKey(policyName))
            {
                return;
            }

            // The first entry whose name matches wins, and any later entries with the same name
            // are ignored.
            MaterialsReplacementPolicy.PolicyData? found = null;
            if (policy.array != null)
            {
                foreach (var data in policy.array)
                {
                    if (data.name == policyName)
                    {
                        found = data;
                        break;
                    }
                }
            }

            if (!found.HasValue)
            {
                Debug.LogWarningFormat("MaterialsReplacement: policy '{0}' not found in {1}", policyName, policy.name);
                return;
            }

            var originals = new Dictionary<Renderer, Material[]>();
            // Passing true includes inactive children, so renderers that are hidden now are also
            // swapped and later restored.
            foreach (var renderer in GetComponentsInChildren<Renderer>(true))
            {
                // Reading sharedMaterials rather than materials avoids Unity creating per-renderer
                // material instances. The array read here is what gets recorded as the originals.
                var materials = renderer.sharedMaterials;
                var newMaterials = new Material[materials.Length];
                bool changed = false;
                for (int i = 0; i < materials.Length; i++)
                {
                    newMaterials[i] = materials[i];
                    var substitution = FindSubstitution(found.Value, materials[i]);
                    if (substitution.HasValue)
                    {
                        // Each matching slot gets a fresh Material, so two slots that share one
                        // original end up with two separate copies.
                        newMaterials[i] = MakeSubstitute(materials[i], substitution.Value);
                        changed = true;
                    }
                }

                // Only renderers with at least one substituted slot are recorded, so a reset
                // touches no other renderer.
                if (changed)
                {
                    originals[renderer] = materials;
                    renderer.sharedMaterials = newMaterials;
                }
            }

            // The entry is stored even when no renderer changed, so the name counts as applied
            // until ResetBackMaterials removes it.
            replaced[policyName] = originals;
        }

        public void ResetBackMaterials(string policyName)
        {
            if (policyName == null || !replaced.TryGetValue(policyName, out var originals))
            {
                return;
            }

            foreach (var pair in originals)
            {
                // Renderers destroyed since the swap compare equal to null under Unity's object
                // equality and are skipped.
                if (pair.Key != null)
                {
                    pair.Key.sharedMaterials = pair.Value;
                }
            }
            replaced.Remove(policyName);
        }

        /// <summary>
        /// A substitution applies to its original material, or to any material of its original
        /// shader.
        /// </summary>
        private static MaterialsReplacementPolicy.PolicyData.Substitution? FindSubstitution(
            MaterialsReplacementPolicy.PolicyData data, Material material)
        {
            if (material == null || data.substitutions == null)
            {
                return null;
            }

            foreach (var substitution in data.substitutions)
            {
                // Substitutions are tried in list order, and the first match by material or by
                // shader wins. An exact-material entry listed after a shader entry for the same
                // shader is therefore never reached.
                if (substitution.original != null && substitution.original == material)
                {
                    return substitution;
                }
                if (substitution.originalShader != null && substitution.originalShader == material.shader)
                {
                    return substitution;
                }
            }
            return null;
        }

        /// <summary>
        /// A copy of the original with the substitute's shader, the listed properties taken from
        /// the substitute and, when asked, its render queue.
        /// </summary>
        private static Material MakeSubstitute(Material original,
            MaterialsReplacementPolicy.PolicyData.Substitution substitution)
        {
            var source = substitution.substitute;
            // The Material copy constructor takes the original's properties, so any property not
            // listed below keeps the original's value.
            var result = new Material(original);

            // An explicit substitute shader takes precedence over the substitute material's
            // shader. With neither, the copy keeps the original shader.
            if (substitution.substituteShader != null)
            {
                result.shader = substitution.substituteShader;
            }
            else if (source != null)
            {
                result.shader = source.shader;
            }

            // Without a substitute material there is nothing to copy properties or a render queue
            // from.
            if (source == null)
            {
                return result;
            }

            if (substitution.propertiesFromSubstitute != null)
            {
                foreach (var property in substitution.propertiesFromSubstitute)
                {
                    CopyProperty(source, result, property);
                }
            }

            if (substitution.useRenderQueueFromSubstitute)
            {
                result.renderQueue = source.renderQueue;
            }
            return result;
        }

        private static void CopyProperty(Material from, Material to,
            MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode property)
        {
            switch (property.type)
            {
                case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.Color:
                    to.SetColor(property.name, from.GetColor(property.name));
                    break;
                case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.Float:
                // Int properties are read and written through the float accessors.
                case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.Int:
                    to.SetFloat(property.name, from.GetFloat(property.name));
                    break;
                case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.Texture:
                    to.SetTexture(property.name, from.GetTexture(property.name));
                    break;
                case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.Vector:
                    to.SetVector(property.name, from.GetVector(property.name));
                    break;
                default:
                    // Array, matrix and texture offset/scale properties are not copied by the
                    // engine stand-in.
                    Debug.LogWarningFormat("MaterialsReplacement: property '{0}' of kind {1} is not copied", property.name, property.type);
                    break;
            }
        }
    }
}
