/*
 * Turns the text of a hidden Text component into separate Text and Image children, placing icon
 * sprites where the text holds tags known to the icon library. Awake hides the template and
 * creates a container; Start fetches the library and calls FillText. FillText scans for '@' and
 * passes plain runs to PrintText and icons to PrintImage. Both advance a shared cursor and grow
 * curWidth and curHeight, and AlignTextContainer then uses these to place the container according
 * to the template's alignment. FillText can be called again to rebuild the output, but does
 * nothing while no library is loaded.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.CustomAssets.Serializable.Items;
using GalraLio.MyGym.CustomAssets.Lists;

namespace GalraLio.MyGym.View.UI
{
    [AddComponentMenu("Kingdom/View/UI/Text with Image")]
	public class TextWithImage : MonoBehaviour {
		
		/// <summary>
		/// Multiplier on fontSize for the vertical step of each new line.
		/// </summary>
		public float lineSpacing = 1;

        /// <summary>
        /// Layout cursor in the container's local units; X returns to 0 on each new line, and Y
        /// grows as lines are added and is applied negated, so content runs downward.
        /// </summary>
        private float curPositionX;
        private float curPositionY;
        /// <summary>
        /// Size of the laid-out content, used only for alignment; Reset starts curHeight at one
        /// fontSize.
        /// </summary>
        private float curWidth;
        private float curHeight;
        private float imageSize = 1;

        private TextIconsLibrary textIconsLibrary = null;
        /// <summary>
        /// Height of a text row and base edge of an icon, as a multiple of fontSize; for example
        /// fontSize 20 gives 25.
        /// </summary>
        private const float cTextHeightCoef = 1.25f;
        private const float cImageHeightCoef = 0.25f;
        
        private RectTransform rectBase = null;
        private RectTransform containerRect = null;
        private Text txtTemplate;

        void Awake() {
            txtTemplate = gameObject.GetComponent<Text>();
            // The template supplies only text, font, color, size and alignment; disabling it keeps
            // it from drawing under the generated children.
            txtTemplate.enabled = false;

            rectBase = gameObject.GetComponent<RectTransform>();

            // The container is created without a parent here and is attached under rectBase by
            // FillText.
            GameObject textContainerGO = new GameObject("Text_Container");
            containerRect = textContainerGO.AddComponent<RectTransform>();            
        }

		void Start () {
            textIconsLibrary = SingletonResource<GUICollections>.instance.textIconsLibrary;
            // With no library, FillText returns at once and nothing is drawn.
            if (textIconsLibrary == null)
            {
                Debug.Log("TextIconsLibrary not found");
            }

            FillText();
		}

        void Reset() {
            // Old runs and icons from a previous FillText are removed; Unity's Destroy takes
            // effect at the end of the frame.
            foreach (Transform child in containerRect)
            {
                Destroy(child.gameObject);
            }

            curPositionX = 0;
            curPositionY = 0;
            curWidth = 0;
            curHeight = txtTemplate.fontSize;
            imageSize = 1;
        }

        public void FillText() {
            if (textIconsLibrary == null)
                return;

            Reset();

            containerRect.SetParent(rectBase, false);

            containerRect.transform.position = new Vector3(0, 0, 0);

            containerRect.position = rectBase.position;
            containerRect.sizeDelta = rectBase.sizeDelta;

			// textCur marks the start of text not yet printed; textPointer is where the search for
			// the next '@' resumes.
			int textCur = 0;
            int textPointer = 0;

            int txtTemplateLength = txtTemplate.text.Length;

            while (textCur < txtTemplateLength)
            {
                textPointer = txtTemplate.text.IndexOf('@', textPointer);
                if (textPointer < 0)
                    break;

                string remainingText = txtTemplate.text.Substring(textPointer);

                // For an @iconSize tag, pending text before it is printed and the tag itself is
                // skipped; it only changes imageSize for the next icon. For example
                // "@iconSize150@" sets imageSize to 1.5 and skips 13 characters.
                int modifierSize = DefineIconSize(remainingText);
                if (modifierSize > 0) {
                    if (textPointer > textCur)
                        PrintText(txtTemplate.text.Substring(textCur, textPointer - textCur), containerRect);

                    textCur = textPointer + modifierSize;
                    textPointer = textCur;
                }
                else {
                    // Otherwise the library decides whether an icon tag starts here, and the
                    // length of that tag's text decides how far to skip.
                    int index = textIconsLibrary.GetIconIndex(remainingText);
                    if (index >= 0)
                    {
                        if (textPointer > textCur)
                            PrintText(txtTemplate.text.Substring(textCur, textPointer - textCur), containerRect);
                        PrintImage(curPositionX, textIconsLibrary.GetIcon(index), containerRect);

                        textCur = textPointer + textIconsLibrary.GetIconTextLength(index);
                        textPointer = textCur;
                    }
                    else
                    {
                        // An '@' that starts no known tag stays as literal text: only the search
                        // moves on by one character, while textCur stays put.
                        textPointer++;
                    }
                }
            }
            // Whatever follows the last tag is printed as one final run.
            if (textCur < txtTemplateLength)
                PrintText(txtTemplate.text.Substring(textCur), containerRect);

            AlignTextContainer();
		}

        void AlignTextContainer() {
            containerRect.position = new Vector3(0, 0, 0);
            containerRect.position = rectBase.position;
            containerRect.localPosition = new Vector3(0, 0, 0);
            // alignX centers the content horizontally; for example xMin -100, width 200 and
            // curWidth 80 give -40. alignY centers it vertically, corrected by half a fontSize.
            float alignX =  rectBase.rect.xMin + rectBase.rect.width / 2f - curWidth / 2f;
            float alignY = rectBase.rect.yMax - rectBase.rect.height / 2f + curHeight / 2f - txtTemplate.fontSize / 2f;
			// alignCenteredX puts the content's right edge at xMax, and alignCenteredY puts its
			// bottom at yMin.
			float alignCenteredX = rectBase.rect.xMax - curWidth;
			float alignCenteredY = rectBase.rect.yMin + curHeight;
			switch (txtTemplate.alignment) {
				case TextAnchor.UpperLeft:
					containerRect.localPosition = new Vector3(rectBase.rect.xMin, rectBase.rect.yMax, 0);
					break;
				case TextAnchor.UpperCenter:
					containerRect.localPosition = new Vector3(alignX, rectBase.rect.yMax, 0);
					break;
				case TextAnchor.UpperRight:
					containerRect.localPosition = new Vector3(alignCenteredX, rectBase.rect.yMax, 0);
					break;
				case TextAnchor.MiddleLeft:
					containerRect.localPosition = new Vector3(rectBase.rect.xMin, alignY, 0);
					break;
				case TextAnchor.MiddleCenter:
					containerRect.localPosition = new Vector3(alignX, alignY, 0);
					break;
				case TextAnchor.MiddleRight:
					containerRect.localPosition = new Vector3(alignCenteredX, alignY, 0);
					break;
				case TextAnchor.LowerLeft:
					containerRect.localPosition = new Vector3(rectBase.rect.xMin, alignCenteredY, 0);
					break;
				case TextAnchor.LowerCenter:
					containerRect.localPosition = new Vector3(alignX, alignCenteredY, 0);
					break;
				case TextAnchor.LowerRight:
					containerRect.localPosition = new Vector3(alignCenteredX, alignCenteredY, 0);
					break;
			}
        }

        int DefineIconSize(string subString)
        {
            Match match;
            if (subString.IndexOf("@iconSize") == 0) {
                // The tag is expected to end at the next '@', and that closing '@' counts toward
                // the returned length.
                int modifierEnd = subString.IndexOf('@', 1);

                string modifierString = subString.Substring(0, modifierEnd+1);
                match = Regex.Match(modifierString, @"\d+");

                string sizeString = match.Value;
                imageSize = int.Parse(sizeString)/100f;

                return modifierString.Length;
            }

            return 0;
        }

        /// <summary>
        /// Splits on '\n'. Each non-empty segment becomes one Text child, and each newline calls
        /// SetNewLine, so "a\n\nb" prints a, moves down two lines, then prints b.
        /// </summary>
        void PrintText(string text_, RectTransform containerTransform)
        {
            int textCur = 0;
            int textPointer = text_.IndexOf('\n');

            string textPart = text_;
            while(textPointer >= 0)
            {
                if (textPointer > textCur)
                {
                    textPart = text_.Substring(textCur, textPointer - textCur);
                    PrintTextPart(curPositionX, textPart, containerTransform);
                }
                SetNewLine();

                textCur = textPointer + 1;
                textPointer = text_.IndexOf('\n', textCur);
            }

            textPart = text_.Substring(textCur);
            PrintTextPart(curPositionX, textPart, containerTransform);
        }

        void SetNewLine()
        {
            curPositionX = 0;
            // For example fontSize 20 with lineSpacing 1.5 moves the cursor down 30 and adds 30 to
            // curHeight.
            curPositionY += txtTemplate.fontSize * lineSpacing;
            curHeight += txtTemplate.fontSize * lineSpacing;
        }

        void PrintTextPart(float posX, string text_, RectTransform containerTransform)
        {
            GameObject textObject = new GameObject("Text");
            textObject.AddComponent<RectTransform>();

            GameObject text_GO = Instantiate(textObject, Vector3.zero, Quaternion.identity);
            Destroy(textObject);

            RectTransform textRect = text_GO.GetComponent<RectTransform>();
            textRect.SetParent(containerTransform, false);
            textRect.pivot = new Vector2(0, 0.5f);

            Text txt = text_GO.AddComponent<Text>();

            txt.font = txtTemplate.font;
            txt.color = txtTemplate.color;
            txt.fontSize = txtTemplate.fontSize;

            txt.text = text_;

            // Width is the Text's preferred width for its string, so each run is sized to fit on
            // one row with no wrapping.
            float posXText = LayoutUtility.GetPreferredWidth(txt.rectTransform);
            float posYText = txtTemplate.fontSize * cTextHeightCoef;

            textRect.sizeDelta = new Vector2(posXText, posYText);

            txt.rectTransform.position = Vector3.zero;
            // With the left-middle pivot, the run's left edge sits at posX and its middle 0.75 ×
            // fontSize below the current line's top.
            txt.rectTransform.localPosition = new Vector3(posX, -curPositionY - txtTemplate.fontSize / 2f * 1.5f, 0);
            txt.rectTransform.localScale = Vector3.one;

            curPositionX += posXText;
            if (curPositionX > curWidth)
                curWidth = curPositionX;

            GalraLio.Debug.Log(text_ + " : " + curPositionX.ToString() + " / " + rectBase.rect.width);
            // A line breaks only after a run or icon brings the cursor to half the base rect's
            // width or more. The run itself is never split, so with width 400 a run starting at
            // 150 that is 120 wide ends at 270 before the break.
            if (curPositionX >= rectBase.rect.width / 2)
                SetNewLine();
        }

        void PrintImage(float posX, Sprite image_, RectTransform containerTransform)
        {
            // For example fontSize 20 with an @iconSize150@ tag before the icon gives 20 × 1.25 ×
            // 1.5 = 37.5 per side.
            float imageSizeXY = txtTemplate.fontSize * cTextHeightCoef * imageSize;

            GameObject imageObject = new GameObject("Image");
            imageObject.AddComponent<RectTransform>();

            GameObject image_GO = Instantiate(imageObject, new Vector3(posX, containerTransform.position.y, 0), Quaternion.identity);
            Destroy(imageObject);

            RectTransform imageRect = image_GO.GetComponent<RectTransform>();
            imageRect.SetParent(containerTransform, false);
            imageRect.pivot = new Vector2(0, 0.5f);

            Image img = image_GO.AddComponent<Image>();

            img.sprite = image_;

            image_GO.GetComponent<RectTransform>().sizeDelta = new Vector2(imageSizeXY, imageSizeXY);

            // The icon's middle sits 0.5 × fontSize below the line top, while text runs sit at
            // 0.75 × fontSize.
            img.rectTransform.localPosition = new Vector3(posX, -curPositionY - txtTemplate.fontSize / 2f, 0);

            imageSize = 1;

            curWidth += imageSizeXY;
            curPositionX += imageSizeXY;

            GalraLio.Debug.Log("@@ : " + curPositionX.ToString() + " / " + rectBase.rect.width);
            if (curPositionX >= rectBase.rect.width / 2)
                SetNewLine();
        }
	}
}
