/*
 * Screen-space effects layer for rewards. It pops a floating "+value" header at the cursor and
 * flies pooled icons along a randomised curve to the matching HUD target: coins, bucks,
 * experience, platinum, or storage for custom resources. Start must run first. It fills in missing
 * sprites, builds four headers by renaming and duplicating one template, and creates twenty hidden
 * icons per type. Each type has a time gate in timePermission: a request arriving before the gate
 * is dropped, and a started flight moves the gate to its end. AddFx with a callback waits animTime
 * before the icons launch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.OverheadUI.Components;
using UnityEngine;
using UnityEngine.UI;
using Logic = GalraLio.MyGym.Logic;

namespace GalraLio.MyGym.View.UI
{
    public class UiFx : UIGenericMonoBehaviour
    {
        /// <summary>
        /// Pool size per type, and also the cap on icon count after remapping. AddFxResource
        /// indexes the pool directly, so more than twenty resources throws inside its try block.
        /// </summary>
        private const int MAX_SPRITE_COUNT = 20;

        public Transform coinsTarget;
        public Transform bucksTarget;
        public Transform expTarget;
        public Transform platinumTarget;
        public Transform storageTarget;
        public Camera cam;
        public Sprite spriteCoins;
        public Sprite spriteBucks;
        public Sprite spriteExp;
        public Sprite spritePlatinum;
        public float agression = .3f;
        /// <summary>
        /// Icon objects are pooled per type and reused by every flight of that type. The time gate
        /// stops a new flight from taking over icons that are still in the air.
        /// </summary>
        private Dictionary<UiFxSprite, CanvasGroup[]> sprites = new Dictionary<UiFxSprite, CanvasGroup[]>();
        private Dictionary<UiFxSprite, CanvasGroup> headers = new Dictionary<UiFxSprite, CanvasGroup>();
        private Dictionary<UiFxSprite, Text> headerValues = new Dictionary<UiFxSprite, Text>();
        private Dictionary<UiFxSprite, Transform> targets = new Dictionary<UiFxSprite, Transform>();
        /// <summary>
        /// Time.time before which new effects of a type are ignored. Every type starts at 0.
        /// </summary>
        private Dictionary<UiFxSprite, float> timePermission = new Dictionary<UiFxSprite, float>();

        [Header("Animation with Numbers")]
        public LeanTweenType animType = LeanTweenType.easeInOutQuart;
        public float animTime = 0.5f;
        public float fadeDuration = 0.5f;
        public float scaleDuration = 0.5f;
        public float startScale = 1f;
        public float endScale = 2f;
        public bool startPosAtHeader = true;

        [Header("Flight animation")]
        public float delay = 0.05f;
        public float ANIM_TIME = 1f;
        public float sizeOfImage = 72f;

        private void Start()
        {
            if (spriteCoins == null)
                spriteCoins = GUICollections.instance.GetSpriteCoins();
            if (spriteBucks == null)
                spriteBucks = GUICollections.instance.GetSpriteBucks();
            if (spriteExp == null)
                spriteExp = GUICollections.instance.GetSpriteExp();
            if (spritePlatinum == null)
                spritePlatinum = Icons.Currencies.IconByType(Logic.Currencies.CurrencyType.Platinum);

            sprites.Add(UiFxSprite.Coins, CreateSprites(spriteCoins));
            sprites.Add(UiFxSprite.Bucks, CreateSprites(spriteBucks));
            sprites.Add(UiFxSprite.Exps, CreateSprites(spriteExp));
            sprites.Add(UiFxSprite.Platinum, CreateSprites(spritePlatinum));
            // Custom icons are created with the platinum sprite. AddFxResource sets the sprite of
            // each icon it uses before the flight.
            sprites.Add(UiFxSprite.Custom, CreateSprites(spritePlatinum));

            targets.Add(UiFxSprite.Coins, coinsTarget);
            targets.Add(UiFxSprite.Bucks, bucksTarget);
            targets.Add(UiFxSprite.Exps, expTarget);
            targets.Add(UiFxSprite.Platinum, platinumTarget);
            // Custom has a target but no header. ShowHeader, and the delayed AddFx overload when
            // startPosAtHeader is set, must not be called with Custom.
            targets.Add(UiFxSprite.Custom, storageTarget);

            timePermission.Add(UiFxSprite.Coins, 0);
            timePermission.Add(UiFxSprite.Bucks, 0);
            timePermission.Add(UiFxSprite.Exps, 0);
            timePermission.Add(UiFxSprite.Platinum, 0);
            timePermission.Add(UiFxSprite.Custom, 0);

            // Order matters. The template child "header" is renamed to "coins" first, so the three
            // duplicates copy it.
            genericView.Rename("header", "coins");
            genericView.Duplicate("coins", "bucks");
            genericView.Duplicate("coins", "exp");
            genericView.Duplicate("coins", "platinum");

            genericView.GetComponentInChildren<Image>("coins").sprite = spriteCoins;
            genericView.GetComponentInChildren<Image>("bucks").sprite = spriteBucks;
            genericView.GetComponentInChildren<Image>("exp").sprite = spriteExp;
            genericView.GetComponentInChildren<Image>("platinum").sprite = spritePlatinum;

            headers.Add(UiFxSprite.Coins, genericView.GetComponent<CanvasGroup>("coins"));
            headers.Add(UiFxSprite.Bucks, genericView.GetComponent<CanvasGroup>("bucks"));
            headers.Add(UiFxSprite.Exps, genericView.GetComponent<CanvasGroup>("exp"));
            headers.Add(UiFxSprite.Platinum, genericView.GetComponent<CanvasGroup>("platinum"));
            // Headers start fully transparent and appear only through ShowHeader.
            headers[UiFxSprite.Coins].alpha = 0;
            headers[UiFxSprite.Bucks].alpha = 0;
            headers[UiFxSprite.Exps].alpha = 0;
            headers[UiFxSprite.Platinum].alpha = 0;

            headerValues.Add(UiFxSprite.Coins, genericView.GetComponentInChildren<Text>("coins"));
            headerValues.Add(UiFxSprite.Bucks, genericView.GetComponentInChildren<Text>("bucks"));
            headerValues.Add(UiFxSprite.Exps, genericView.GetComponentInChildren<Text>("exp"));
            headerValues.Add(UiFxSprite.Platinum, genericView.GetComponentInChildren<Text>("platinum"));
        }

        /// <summary>
        /// Moves the header's parent to the cursor, brings it to the front, scales it from
        /// startScale to endScale, and fades it after animTime. With the defaults, it grows from
        /// scale 1 to 2 over 0.5 s, then fades from 0.5 s to 1.0 s.
        /// </summary>
        public void ShowHeader(UiFxSprite type, int value)
        {
            var header = headers[type];

            header.transform.parent.SetAsLastSibling();
            RectTransform rect = (RectTransform)header.transform;
            var mousePosition = GetMousePos();
            header.transform.parent.localPosition = mousePosition;
            header.transform.localScale = Vector3.one * startScale;
            header.alpha = 1;

            headerValues[type].text = "+" + value.ToString();

            LeanTween.delayedCall(header.gameObject, animTime, () => {
                LeanTween.alphaCanvas(header, 0f, fadeDuration).setEase(animType);
            });

            LeanTween.scale(rect, Vector3.one * endScale, scaleDuration).setEase(animType);

            // This header was just set to alpha 1, so it stays active. Others are deactivated only
            // if they have already faded fully; a header still fading stays active until a later
            // call.
            DisableHiddenHeaders();
        }

        private void DisableHiddenHeaders()
        {
            foreach (KeyValuePair<UiFxSprite, CanvasGroup> pair in headers)
            {
                CanvasGroup header = pair.Value;
                header.gameObject.SetActive(header.alpha != 0f);
            }
        }

        /// <summary>
        /// Flies one icon per listed resource from the cursor to the storage target, each showing
        /// its resource's icon. The Custom remap leaves the count unchanged. A list longer than the
        /// pool fails while indexing, and the error is logged.
        /// </summary>
        public void AddFxResource(Logic.Storables.StorableType[] list)
        {
            if(Time.time > timePermission[UiFxSprite.Custom])
            {
                try
                {
                    UiFxSprite type = UiFxSprite.Custom;
                    CanvasGroup[] prefabs = sprites[type];
                    for (int i = 0; i < list.Length; i++)
                    {
                        Logic.Storables.StorableType res = list[i];
                        var sprite = Logic.Storables.Storable.GetIcon(res);
                        prefabs[i].GetComponent<Image>().sprite = sprite;
                    }
                    var fxDuration = AddFx(type, list.Length, GetMousePos(), true);
                    timePermission[type] = Time.time + fxDuration;
                }
                catch(Exception e)
                {
                    Debug.LogError("IMPOSIBRU: AddFxResource " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Same as the list overload, but with count copies of one resource's icon. A count over
        /// twenty throws in the loop and is caught before any flight starts.
        /// </summary>
        public void AddFxResource(Logic.Storables.StorableType res, int count)
        {
            if (Time.time > timePermission[UiFxSprite.Custom])
            {
                try
                {
                    var sprite = Logic.Storables.Storable.GetIcon(res);
                    UiFxSprite type = UiFxSprite.Custom;
                    CanvasGroup[] prefabs = sprites[type];
                    for (int i = 0; i < count; i++)
                    {
                        prefabs[i].GetComponent<Image>().sprite = sprite;
                    }
                    var fxDuration = AddFx(type, count, GetMousePos(), true);
                    timePermission[type] = Time.time + fxDuration;
                }
                catch(Exception e)
                {
                    Debug.LogError("IMPOSIBRU: AddFxResource " + e.ToString());
                }
            }
        }

        /// <summary>
        /// The coroutine launches the icons after animTime. nextAnimStep fires at 1.75 × animTime,
        /// which is 0.875 s with the default of 0.5.
        /// </summary>
        public void AddFx(UiFxSprite type, int count, Action nextAnimStep)
        {
            if (Time.time > timePermission[type])
            {
                try { 
                    this.StartCoroutine(AddFxNextFrame(type, count, nextAnimStep));
                    if(nextAnimStep != null)
                    {
                        float delayTime = animTime * 1.75f;
                        LeanTween.delayedCall(delayTime, nextAnimStep);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("IMPOSIBRU: AddFx " + e.ToString());
                }
            }
        }

        private IEnumerator AddFxNextFrame(UiFxSprite type, int count, Action nextAnimStep)
        {
            // The gate is moved before waiting, so a second request for this type during the wait
            // is refused.
            timePermission[type] = Time.time + animTime;
            yield return new WaitForSeconds(animTime);
            yield return new WaitForEndOfFrame();
            Vector3 startPos;
            if (startPosAtHeader)
            {
                // Starts at the header icon's world position, which is why isMouse is passed as
                // false.
                startPos = headers[type].GetComponentInChildren<Image>().transform.position;
            }
            else
            {
                startPos = GetMousePos();
            }
            var fxDuration = AddFx(type, count, startPos, !startPosAtHeader);
            timePermission[type] = Time.time + fxDuration;
        }

        /// <summary>
        /// Converts an amount into an icon count before the cap. Custom is unchanged. Platinum is
        /// halved: 5 gives 2 and 1 gives 0. Bucks use log base 1.3: 10 gives 8 and 1 gives 0. Other
        /// types use 1.7 × count^0.3: 100 gives 6 and 1 gives 1.
        /// </summary>
        private int SpriteCountRemap(UiFxSprite type, int count)
        {
            if (type == UiFxSprite.Custom)
                return count;

            if (type == UiFxSprite.Platinum)
                return count / 2;

            if (type == UiFxSprite.Bucks)
                return (int)Mathf.Log(count, 1.3f);

            return (int)(1.7f*Mathf.Pow(count, .3f));
        }

        /// <summary>
        /// Returns the total effect duration for the gate: the last icon's start delay plus the
        /// flight time. Example: 10 icons with the defaults give 0.05 × 9 + 1 = 1.45 s.
        /// </summary>
        public float AddFx(UiFxSprite type, int count, Vector2 startPos, bool isMouse = false)
        {
            // Brought to the front so the flying icons draw over its siblings.
            transform.SetAsLastSibling();
            CanvasGroup[] prefabs = sprites[type];
            Transform target = targets[type];
            // With no target assigned, nothing flies and a zero duration leaves the gate where it
            // was.
            if (target == null) {
                Debug.LogErrorFormat("UiFx : {0} target == NULL", type);
                return 0;
            }

            count = SpriteCountRemap(type, count);
            if (count > MAX_SPRITE_COUNT)
            {
                count = MAX_SPRITE_COUNT;
            }
            for (int i = 0; i < count; i++)
            {
                CanvasGroup cg = prefabs[i];
                cg.gameObject.SetActive(true);
                RectTransform rect = cg.transform as RectTransform;
                if (isMouse)
                {
                    // Cursor positions come from GetMousePos in this object's local space. Other
                    // start positions are in world space.
                    rect.localPosition = startPos;
                }
                else
                {
                    rect.position = startPos;
                }

                var start = rect.position;
                var end = target.position;
                var dif = end - start;
                var dist = dif.magnitude;
                var norm = dif.normalized;
                var center = start + norm * dist / 2;
                // Random control points. pos0 lies between a point behind the start, pushed back
                // by agression times the span, and the midpoint. pos1 lies between the midpoint
                // and a point past the end. Both sit at the midpoint's height, so each icon takes
                // a different curve.
                Vector3 pos0 = new Vector3(UnityEngine.Random.Range(start.x - dif.x * agression, center.x), center.y);
                Vector3 pos1 = new Vector3(UnityEngine.Random.Range(center.x, end.x + dif.x * agression), center.y);
                Vector3[] path = new Vector3[] { start, pos1, pos0, end };

                // Each icon starts delay × i later, giving a 0.05 s stagger with the default
                // delay.
                LeanTween.move(cg.gameObject, path, ANIM_TIME).setEase(LeanTweenType.easeInCubic).delay += (delay * i);
                cg.alpha = 1;
                float animTimeMax = 0.9f;
                // The fade fills the last 10% of each flight. With ANIM_TIME 1 it starts at 0.9 s
                // plus the icon's stagger and lasts 0.1 s.
                LeanTween.alphaCanvas(cg, 0, ANIM_TIME * (1 - animTimeMax)).setEase(LeanTweenType.easeOutQuad).delay = ANIM_TIME * animTimeMax + (delay * i);
            }

            return delay * (count - 1) + ANIM_TIME;
        }

        /// <summary>
        /// Converts the cursor's screen position into this RectTransform's local coordinates, using
        /// cam.
        /// </summary>
        public Vector3 GetMousePos()
        {
            Vector2 movePos;
            var rect = this.transform as RectTransform;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, Input.mousePosition, cam, out movePos);
            return new Vector3(movePos.x, movePos.y, 0);
        }

        /// <summary>
        /// Creates MAX_SPRITE_COUNT hidden icons under this transform. CreateSpriteObject sizes
        /// each one and turns off raycasting so they do not block clicks.
        /// </summary>
        private CanvasGroup[] CreateSprites(Sprite sprite)
        {
            CanvasGroup[] sprites = new CanvasGroup[MAX_SPRITE_COUNT];
            for (int i = 0; i < MAX_SPRITE_COUNT; i++)
            {
                sprites[i] = CreateSpriteObject(sprite).GetComponent<CanvasGroup>();
            }
            return sprites;
        }

        private GameObject CreateSpriteObject(Sprite sprite)
        {
            // A null sprite is logged, but the object is still created.
            if(sprite == null)
            {
                Debug.LogError("Sprite is NULL");
            }
            GameObject spriteObject = new GameObject("spriteObject", typeof(Image), typeof(CanvasGroup));
            Image image = spriteObject.GetComponent<Image>();
            image.rectTransform.sizeDelta = new Vector2(sizeOfImage, sizeOfImage);
            image.raycastTarget = false;
            image.sprite = sprite;
            spriteObject.transform.SetParent(this.transform, false);
            spriteObject.transform.localPosition = Vector3.zero;
            spriteObject.SetActive(false);
            return spriteObject;
        }

        /// <summary>
        /// These setters ignore the assigned value and only activate the named child.
        /// </summary>
        private string coinsValue { set { genericView.SetActive("coinsValue", true); } }

        private string bucksValue { set { genericView.SetActive("bucksValue", true); } }

        private string expValue { set { genericView.SetActive("expValue", true); } }

        private string platinumValue { set { genericView.SetActive("platinumValue", true); } }
    }
}
