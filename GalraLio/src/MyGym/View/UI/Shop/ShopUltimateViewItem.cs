/*
 * Drives one shop list entry: setter-only properties push item data (title, icon, cost, stock,
 * storage, interior preview, 3D model) into named child elements reached through genericView, and
 * SetLockType switches the lock badges, buy button and model tint together. Awake must run first,
 * because it hides the optional badges, caches the time label, the exercise component and the main
 * buy button, creates the property block used to dim the model, and wires the skip and restore
 * buttons. The 3D model and the wall/floor preview are created on demand and reused. The type
 * setter only stores its value, and the storage and lock setters branch on it, so set type before
 * them.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using Data = GalraLio.MyGym.Data;
using Debug = UnityEngine.Debug;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.Core.Assets;
#pragma warning disable CS0612 // Type or member is obsolete
namespace GalraLio.MyGym.View.UI.Shop
{
    public class ShopUltimateViewItem : Base.UIBaseViewListItem
    {
        /// <summary>
        /// Order matters: SetLockType treats every value from GymExpandSeparator upward as a room
        /// lock, so room-expansion values must stay after the separator and all other kinds before
        /// it.
        /// </summary>
        public enum LockType
        {
            None,
            Level,
            Time,
            GymSize,
            GymExpandSeparator,
            GymExpand1,
            GymExpand2,
            GymExpand3,
            GymExpand4,
            GymExpand5,
            GymExpand6
        };

        /// <summary>
        /// Instantiated once under interiorRoot, the first time a non-negative interiorId is set.
        /// </summary>
        public GameObject interiorPrefab;
        [HideInInspector]
        public ShopScrollViewItemExersise exercise;
        /// <summary>
        /// Found in Awake. btnBuyOn toggles its interactable flag, so this button is disabled
        /// rather than hidden.
        /// </summary>
        [HideInInspector] public Button btnBuyMain;

        private MyGym.Data.ShopItemType _type;
        //parent callbacks
        public Action<ShopUltimateViewItem> onSkip;

        #region GUI objects

        private Text txtTime;
        private GameObject item3d;
        private MeshRenderer item3dRenderer;
        /// <summary>
        /// A per-renderer override, so tinting the model does not modify its material. Only the
        /// _Color property is ever set.
        /// </summary>
        private MaterialPropertyBlock item3dMaterialPropBlock;
        private int item3dShaderPropertyId;
        private ShopScrollViewItemWallFloor interiorView;
        /// <summary>
        /// Holds the pending forceShow coroutine so a newer call can stop an older one that is
        /// still waiting. The coroutine clears it when it runs.
        /// </summary>
        private IEnumerator forceShowCoroutine;
        #endregion

        #region parameters

        public MyGym.Data.ShopItemType type
        {
            get => _type;
            set => SetType(value);
        }

        public string title
        {
            set => genericView.SetText("txtTitle", value);
        }

        /// <summary>
        /// Takes the name of a prefab under Resources/UI/EquipmentUI3dPrefabs. The same name as the
        /// current model keeps that model, and null or empty leaves no model shown.
        /// </summary>
        public string meshPrefab
        {
            set => SetMeshPrefab(value);
        }

        /// <summary>
        /// Only the empty string hides the stock badge.
        /// </summary>
        public string inStock
        {
            set => SetInStock(value);
        }

        public string inStorage
        {
            set => SetInStorage(value);
        }

        public Sprite icon
        {
            set => SetIcon(value);
        }

        public bool btnInfoOn
        {
            set => genericView.SetActive("btnInfo", value);
        }

        public MyGym.Data.Cost cost
        {
            set => SetCost(value);
        }

        /// <summary>
        /// Setting true disables buying and dims the model. Setting false only hides the badge and
        /// leaves buy and tint state as they were.
        /// </summary>
        public bool outOfStock
        {
            set => SetOutOfStock(value);
        }

        public int interiorId
        {
            set => SetInteriorId(value);
        }

        /// <summary>
        /// Setting true shows restore and hides btnBuy2. Setting false only hides restore and does
        /// not bring buy back.
        /// </summary>
        public bool owned
        {
            set
            {
                btnRestoreOn = value;
                if (value)
                {
                    genericView.SetActive("btnBuy2", false);
                }
            }
        }

        /// <summary>
        /// Uses the label cached in Awake, so accessing it before Awake throws.
        /// </summary>
        public string time
        {
            get => txtTime.text;
            set => txtTime.text = value;
        }

        public int skipPrice
        {
            set => SetSkipPrice(value);
        }

        public int style
        {
            set => SetStyle(value);
        }

        /// <summary>
        /// Only positive values update the text. Zero or less leaves the previous number.
        /// </summary>
        public int lockGymSize
        {
            set => SetLockGymSize(value);
        }

        public bool exerciseOn
        {
            set => genericView.SetActive("exercise", value);
        }

        public bool newOn
        {
            set => genericView.SetActive("new", value);
        }

        #endregion

        #region GUI

        private bool imgOn
        {
            set => genericView.SetActive("imgIcon", value);
        }

        private bool lockerOn
        {
            set => genericView.SetActive("lock", value);
        }

        private bool interiorOn
        {
            set => genericView.SetActive("interiorRoot", value);
        }

        private bool inStorageOn
        {
            set => genericView.SetActive("inStorage", value);
        }

        private bool inStockOn
        {
            set => genericView.SetActive("inStock", value);
        }

        private bool btnBuyOn
        {
            set
            {
                genericView.SetActive("btnBuy2", value);
                if (btnBuyMain != null)
                {
                    btnBuyMain.interactable = value;
                }
            }
        }

        private bool btnRestoreOn
        {
            set => genericView.SetActive("btnRestore", value);
        }
        #endregion

        #region methods

        private Transform interiorRoot => genericView.GetTransform("interiorRoot", false);

        private bool item3dLocked
        {
            set => SetItem3dLocked(value);
        }

        private Transform item3dRoot => genericView.GetTransform("3dRoot", false);

        /// <summary>
        /// buyButtonAlias is assigned before base.Awake runs, so any use of it there sees this
        /// value.
        /// </summary>
        private void Awake()
        {
            buyButtonAlias = "btnBuy";
            base.Awake();

            btnBuyOn = true;
            btnRestoreOn = false;

            btnInfoOn = false;
            inStorageOn = false;
            inStockOn = false;
            exerciseOn = false;

            item3dMaterialPropBlock = new MaterialPropertyBlock();
            item3dShaderPropertyId = Shader.PropertyToID("_Color");

            txtTime = genericView.GetComponent<Text>("txtTime");
            exercise = genericView.GetComponent<ShopScrollViewItemExersise>("exercise");
            genericView.SetButtonCallback("btnSkip", OnSkip);
            genericView.SetButtonCallback("btnRestore", OnRestore);

            btnBuyMain = genericView.GetComponent<Button>("btnBuy");
        }

        /// <summary>
        /// Without a subscriber the click only logs an error.
        /// </summary>
        private void OnSkip()
        {
            if (onSkip != null)
            {
                onSkip(this);
            }
            else
            {
                Debug.LogError("No skip callback");
            }
        }

        /// <summary>
        /// Restore is reported through the inherited OnClickCallback. Without one, the click is
        /// ignored.
        /// </summary>
        private void OnRestore()
        {
            if (OnClickCallback != null)
            {
                OnClickCallback(this);
            }
        }

        private void SetIcon(Sprite value)
        {
            if (value == null)
            {
                imgOn = false;
                return;
            }

            imgOn = true;
            genericView.SetSprite("imgIcon", value);
        }

        /// <summary>
        /// Example: if the current model is named "A", setting "A" returns early and keeps it.
        /// Setting "B" destroys A, loads prefab B, parents it under 3dRoot keeping its local
        /// transform, and renames it "B" so the next comparison can match.
        /// </summary>
        private void SetMeshPrefab(string value)
        {
            if (value != null || value != string.Empty)
            {
                if (item3d != null)
                {
                    item3d.SetActive(true);
                }
            }

            if (item3d != null)
            {
                if (item3d.name == value)
                {
                    return;
                }
                Destroy(item3d);
            }

            if (value == null || value == string.Empty)
            {
                if (item3d != null)
                {
                    item3d.SetActive(false);
                }
                return;
            }

            GameObject prefab = Resources.Load<GameObject>("UI/EquipmentUI3dPrefabs/" + value);
            if (prefab == null)
            {
                Debug.LogError("ShopUltimateViewItem: can't load prefab " + value);
                return;
            }

            item3d = Instantiate(prefab);
            item3d.SetActive(true);
            item3d.transform.SetParent(item3dRoot, false);
            // A newly created model has no property block on its renderer, so it is untinted until
            // a lock state is applied again.
            item3dRenderer = item3d.GetComponentInChildren<MeshRenderer>();
            item3d.name = value;
        }

        /// <summary>
        /// Only CoinsOnly and BucksOnly are handled. Any other type logs an error and leaves the
        /// icon and both texts unchanged.
        /// </summary>
        private void SetCost(MyGym.Data.Cost cost)
        {
            if (cost.type == MyGym.Data.Cost.CostType.CoinsOnly)
            {
                genericView.SetSprite("btnBuyIcon", SingletonResource<GUICollections>.instance.GetSpriteCoins());
            }
            else if (cost.type == MyGym.Data.Cost.CostType.BucksOnly)
            {
                genericView.SetSprite("btnBuyIcon", SingletonResource<GUICollections>.instance.GetSpriteBucks());
            }
            else
            {
                Debug.LogError("ShopUltimateViewItem : wrong Cost type " + cost.type);
                return;
            }

            genericView.SetText("btnBuyText", cost.value.ToString());
            genericView.SetText("txtUnlockLevel", cost.level.ToString());
        }

        private void SetItem3dLocked(bool value)
        {
            if (item3dRenderer != null)
            {
                // Locked dims the model to 20% grey, unlocked resets it to white. With no
                // renderer, nothing happens.
                Color color = !value ? Color.white : new Color(0.2f, 0.2f, 0.2f, 1.0f);
                item3dMaterialPropBlock.SetColor(item3dShaderPropertyId, color);
                item3dRenderer.SetPropertyBlock(item3dMaterialPropBlock);
            }
        }

        private void SetOutOfStock(bool value)
        {
            genericView.SetActive("outOfStock", value);
            if (value)
            {
                btnBuyOn = false;
                item3dLocked = value;
            }
        }

        private void InitInterior() 
        {
            var root = UIBaseView.InstantiatePrefab(interiorPrefab, interiorRoot, "WallFloor", 0.9f);
            interiorView = root.GetComponent<ShopScrollViewItemWallFloor>();
        }

        /// <summary>
        /// A negative id hides the preview. The preview is created on the first non-negative id and
        /// only updated afterwards.
        /// </summary>
        private void SetInteriorId(int id)
        {
            if (id < 0)
            {
                interiorOn = false;
                return;
            }

            interiorOn = true;

            if (interiorView == null) 
            {
                InitInterior();
            }

            interiorView.SetId(id);
        }

        private void SetInStock(string value)
        {
            if (value == string.Empty)
            {
                inStockOn = false;
                return;
            }

            inStockOn = true;
            genericView.SetText("txtInStock", value);
        }

        private void SetInStorage(string value)
        {
            if (value == string.Empty)
            {
                inStorageOn = false;
                return;
            }

            inStorageOn = true;
            genericView.SetText("txtInStorage", value);

            // Resources also copy the storage text into the locked variant of the badge that
            // SetLocked swaps in.
            if (type == Data.ShopItemType.SportResources)
            {
                genericView.SetActive("inStorageLock", value != string.Empty);
                genericView.SetText("txtInStorageLock", value);
            }
        }

        private void SetType(MyGym.Data.ShopItemType type)
        {
            _type = type;
        }

        /// <summary>
        /// For resources, the time lock shows while the time text is non-empty, otherwise the level
        /// lock shows. Other types show the level lock, except SportEquip, which shows the room
        /// lock.
        /// </summary>
        private void UpdateLocks()
        {
            if (type == Data.ShopItemType.SportResources)
            {
                genericView.SetActive("lockTime", time != string.Empty);
                genericView.SetActive("lockLevel", time == string.Empty);
                genericView.SetActive("lockRoom", false);
            }
            else
            {
                genericView.SetActive("lockTime", false);
                genericView.SetActive("lockLevel", type != Data.ShopItemType.SportEquip);
                genericView.SetActive("lockRoom", type == Data.ShopItemType.SportEquip);
            }
        }

        private void SetSkipPrice(int value)
        {
            if (value == 0)
            {
                genericView.SetText("txtSkipPrice", "FREE");
            }
            else
            {
                genericView.SetText("txtSkipPrice", value.ToString());
            }
        }

        private void SetStyle(int value)
        {
            genericView.SetActive("style", value > 0);
            if (value > 0)
            {
                genericView.SetText("txtStyle", "+" + value.ToString());
            }
        }

        private void SetLockGymSize(int value)
        {
            if (value > 0)
            {
                genericView.SetText("txtUnlockGymSize", value.ToString());
            }
        }

        /// <summary>
        /// Locking hides buy and dims the model in one step. For resources it also swaps the
        /// storage badge for its locked variant.
        /// </summary>
        private void SetLocked(bool value)
        {
            lockerOn = value;
            btnBuyOn = !value;
            item3dLocked = value;

            if (type == Data.ShopItemType.SportResources)
            {
                genericView.SetActive("inStorageLock", value);
                genericView.SetActive("inStorage", !value);
            }
        }

        /// <summary>
        /// Example: GymExpand3 locks the item, turns on lockRoom only, and fills lockRoomText from
        /// the "shopUnlockRequired" string with needeRoomName. None unlocks the item but leaves
        /// each individual badge in its previous state.
        /// </summary>
        public void SetLockType(LockType value, string needeRoomName = "")
        {
            bool locked = value != LockType.None;
            SetLocked(locked);
            if (locked)
            {
                genericView.SetActive("lockTime", value == LockType.Time);
                genericView.SetActive("lockLevel", value == LockType.Level);
                genericView.SetActive("lockRoom", value >= LockType.GymExpandSeparator);
                genericView.SetActive("lockGymSize", value == LockType.GymSize);

                if (value >= LockType.GymExpandSeparator)
                    genericView.SetText("lockRoomText", MyGym.Data.Loc.Get("shopUnlockRequired", needeRoomName));
            }
        }

        /// <summary>
        /// Coroutines cannot start on an inactive object, so an inactive item does nothing here.
        /// Otherwise the trigger fires once the animator is initialised.
        /// </summary>
        public void ActivateDelayedSkipShowing()
        {
            var anim = genericView.GetComponent<Animator>("btnSkip");
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            StartCoroutine(WaitForAnimInited(anim, () =>
            {
                anim.SetTrigger("animateShowing");
            }));
        }

        /// <summary>
        /// Any earlier call that is still waiting is cancelled, so only the latest isShown value
        /// reaches the animator.
        /// </summary>
        public void SetForceShowSkipAnimationState(bool isShown)
        {
            var anim = genericView.GetComponent<Animator>("btnSkip");
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (forceShowCoroutine != null)
            {
                StopCoroutine(forceShowCoroutine);
            }

            forceShowCoroutine = WaitForAnimInited(anim, () =>
            {
                anim.SetBool("forceShow", isShown);
                forceShowCoroutine = null;
            });

            StartCoroutine(forceShowCoroutine);
        }

        /// <summary>
        /// Polls once per frame until the animator reports it is initialised, then runs the action.
        /// </summary>
        private IEnumerator WaitForAnimInited(Animator anim, Action action)
        {
            while (!anim.isInitialized)
            {
                yield return null;
            }
            action();
        }

        #endregion
    }
}
#pragma warning restore CS0612 // Type or member is obsolete
