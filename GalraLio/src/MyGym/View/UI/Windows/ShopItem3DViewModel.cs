/*
 * Adds a 3D preview prefab to a shop card; setting Mesh loads the prefab from Resources and
 * assigns it, which raises the PreviewPrefab change.
 */
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class ShopItem3DViewModel : ShopItemViewModel
    {
        private GameObject _PreviewPrefab;

        [Binding] public GameObject PreviewPrefab
        {
            get { return _PreviewPrefab; }
            set
            {
                if (Equals(_PreviewPrefab, value))
                    return;
                _PreviewPrefab = value;
                OnPropertyChanged("PreviewPrefab");
            }
        }

        /// <summary>
        /// Getter-only with no body, so it stays false unless a subclass overrides it.
        /// </summary>
        [Binding] public virtual bool PreviewActive { get; }

        public string Mesh
        {
            set { PreviewPrefab = Resources.Load<GameObject>("UI/EquipmentUI3dPrefabs/" + value); }
        }
    }
}
