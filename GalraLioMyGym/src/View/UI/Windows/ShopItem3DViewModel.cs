/*
 * Adds a 3D preview to a shop item model: setting Mesh loads a prefab by name from Resources and
 * publishes it through PreviewPrefab.
 */
using UnityWeld.Binding;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class ShopItem3DViewModel : ShopItemViewModel
    {
        [Binding]
        public GameObject PreviewPrefab
        {
            get
            {
                return _previewPrefab;
            }
            set
            {
                if (Equals(_previewPrefab, value))
                {
                    return;
                }

                _previewPrefab = value;
                OnPropertyChanged("PreviewPrefab");
            }
        }

        /// <summary>
        /// Has no setter, so it reads false unless a subclass overrides it.
        /// </summary>
        [Binding]
        public virtual bool PreviewActive {get;}

        /// <summary>
        /// Write-only. The name is appended to "UI/EquipmentUI3dPrefabs/", so "Bench" loads
        /// "UI/EquipmentUI3dPrefabs/Bench". When nothing loads, an error is logged and a newly
        /// created cube primitive is used in its place.
        /// </summary>
        public string Mesh
        {
            set
            {
                var path = "UI/EquipmentUI3dPrefabs/" + value;
                PreviewPrefab = Resources.Load<GameObject>(path);
                if (PreviewPrefab == null)
                {
                    Debug.LogError(
                        $"Can't load mesh for ShopItem3DViewModel. No object with path '{path}' exists. I will show cube instead.");
                    PreviewPrefab = GameObject.CreatePrimitive(PrimitiveType.Cube);
                }
            }
        }

        GameObject _previewPrefab;

    }
}
