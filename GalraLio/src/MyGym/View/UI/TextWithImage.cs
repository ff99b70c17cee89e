/*
 * Renders a Text component's string as generated Text and Image children, so inline icon tags can
 * sit between words. Awake hides the template Text and creates a container. Start fetches the icon
 * library and calls FillText, which clears the container and scans for '@' tags. It emits text
 * runs and icons while advancing a cursor and the measured block size, then places the container
 * by the template's alignment. FillText does nothing while the library is missing, so calling it
 * before Start has no effect.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Text.RegularExpressions;

using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Assets;

using Assets = GalraLio.MyGym.CustomAssets.Lists;

namespace GalraLio.MyGym.View.UI
{
	[AddComponentMenu("Kingdom/View/UI/Text with Image")]
	public class TextWithImage : MonoBehaviour
	{
		/// <summary>
		/// Multiplier on fontSize for each line advance.
		/// </summary>
		public float lineSpacing = 1f;

		private float curPositionX; 
		private float curPositionY; 
		private float curWidth;
		private float curHeight;

		private Text txtTemplate;

		/// <summary>
		/// Text rows and unscaled icons are fontSize × 1.25 tall. For example, font size 40 gives
		/// 50-unit rows and icons.
		/// </summary>
		private const float cTextHeightCoef = 1.25f;
		private const float cImageHeightCoef = 0.25f;
		/// <summary>
		/// Icon scale from an iconSize tag, where 1 means 100%. It is reset to 1 after each icon,
		/// so a tag affects only the next icon.
		/// </summary>
		private float imageSize = 1;

		private Assets.TextIconsLibrary textIconsLibrary;

		private RectTransform rectBase;
		private RectTransform containerRect;

        #region Unity methods
        // --------------------------------------------------------------------------- Awake
        void Awake()
		{
			txtTemplate = gameObject.GetComponent<Text>();
			txtTemplate.enabled = false;
			rectBase = gameObject.GetComponent<RectTransform>();

			// Created unparented here. FillText parents it under this object.
			GameObject container = new GameObject("Text_Container");
			containerRect = container.AddComponent<RectTransform>();
		}

		void Start()
		{
			textIconsLibrary = SingletonResource<GUICollections>.instance.textIconsLibrary;

			if(textIconsLibrary == null) Debug.Log("TextIconsLibrary not found");

			FillText();
		}

		/// <summary>
		/// Destroys previously generated children and rewinds the cursor. curHeight starts at one
		/// font size, so a single line counts its own height.
		/// </summary>
		void Reset()
		{
			foreach(Transform child in containerRect)
			{
				GameObject.Destroy(child.gameObject);
			}
			curPositionX = 0;
			curPositionY = 0;
			curWidth = 0;
			curHeight = txtTemplate.fontSize;
			imageSize = 1;
		}
        #endregion

        // --------------------------------------------------------------------------- FillText()
        public void FillText()
		{
			if(textIconsLibrary == null) return;

			Reset();

			containerRect.SetParent(rectBase, false);
			containerRect.transform.position = new Vector3(0,0,0);
			containerRect.position = rectBase.position;
			containerRect.sizeDelta = rectBase.sizeDelta; 

			int lastIndex = 0;
			int startIndex = 0;

			// Example with 'a@iconSize150@b': the '@' at index 1 matches a size tag of 13
			// characters, so 'a' is printed, imageSize becomes 1.5 and scanning resumes at index
			// 14. The trailing 'b' is printed after the loop.
			while(lastIndex < txtTemplate.text.Length)
			{
				int foundIndex = txtTemplate.text.IndexOf('@', startIndex);
				if(foundIndex < 0)
				{
					break;
				}
				else
				{
					startIndex = foundIndex;

					string subStr = txtTemplate.text.Substring(foundIndex);
					int sizeChangedLength = DefineIconSize(subStr);
					if(sizeChangedLength > 0) // присутствует замена размера иконки
					{
						if(foundIndex > lastIndex)
						{
							PrintText(txtTemplate.text.Substring(lastIndex, foundIndex - lastIndex), containerRect);
						}
						lastIndex = foundIndex + sizeChangedLength;
						startIndex = lastIndex;
						continue;
					}
					else
					{
						// The library decides whether the text from this '@' starts a known icon
						// and how many characters it consumes. An unknown '@' only moves
						// startIndex, keeping lastIndex, so it is printed as plain text with the
						// next run.
						int iconIndex = textIconsLibrary.GetIconIndex(subStr);
						if(iconIndex >= 0) // присутствует иконка
						{
							if(foundIndex > lastIndex)
							{
								PrintText(txtTemplate.text.Substring(lastIndex, foundIndex - lastIndex), containerRect);
							}

							PrintImage(curPositionX, textIconsLibrary.GetIcon(iconIndex), containerRect);
							lastIndex = foundIndex + textIconsLibrary.GetIconTextLength(iconIndex);
							startIndex = lastIndex;
							continue;
						}
						else
						{
							startIndex++;
						}
					}
				}
			}

			if(lastIndex < txtTemplate.text.Length)
			{
				PrintText(txtTemplate.text.Substring(lastIndex), containerRect);
			}

			AlignTextContainer();
		}

		void AlignTextContainer()
		{
			containerRect.position = new Vector3(0,0,0);
			containerRect.position = rectBase.position;

			containerRect.localPosition = new Vector3(0,0,0);
			// Centred placement subtracts half of curWidth. The vertical centre adds half of
			// curHeight minus half a font size, because curHeight already includes the first line.
			float alignX = rectBase.rect.xMin + rectBase.rect.width / 2 - curWidth / 2;
			float alignY = rectBase.rect.yMax - rectBase.rect.height / 2 + curHeight / 2 - txtTemplate.fontSize / 2f;

			float alignRightX = rectBase.rect.xMax - curWidth;
			float alignBottomY = rectBase.rect.yMin + curHeight;
			
			switch(txtTemplate.alignment)
			{
				case TextAnchor.UpperLeft:
					containerRect.localPosition = new Vector3(rectBase.rect.xMin, rectBase.rect.yMax, 0);
					break;
				case TextAnchor.UpperCenter:
					containerRect.localPosition = new Vector3(alignX, rectBase.rect.yMax, 0);
					break;
				case TextAnchor.UpperRight:
					containerRect.localPosition = new Vector3(alignRightX, rectBase.rect.yMax, 0);
					break;
				case TextAnchor.MiddleLeft:
					containerRect.localPosition = new Vector3(rectBase.rect.xMin, alignY, 0);
					break;
				case TextAnchor.MiddleCenter:
					containerRect.localPosition = new Vector3(alignX, alignY, 0);
					break;
				case TextAnchor.MiddleRight:
					containerRect.localPosition = new Vector3(alignRightX, alignY, 0);
					break;
				case TextAnchor.LowerLeft:
					containerRect.localPosition = new Vector3(rectBase.rect.xMin, alignBottomY, 0);
					break;
				case TextAnchor.LowerCenter:
					containerRect.localPosition = new Vector3(alignX, alignBottomY, 0);
					break;
				case TextAnchor.LowerRight:
					containerRect.localPosition = new Vector3(alignRightX, alignBottomY, 0);
					break;
			}
		}


		int DefineIconSize(string subString)
		{
			if(subString.IndexOf("@iconSize") == 0)
			{
				// @iconSize100@
				int firstTagEnd = subString.IndexOf('@', 1);
				string iconSizeTag = subString.Substring(0, firstTagEnd + 1);
				string sizeDigits = Regex.Match(iconSizeTag, @"\d+").Value;
				imageSize = (int.Parse(sizeDigits)) / 100f;

				return iconSizeTag.Length;
			}
			return 0;
		}

		/// <summary>
		/// Splits at '\n' and calls SetNewLine for each one. Consecutive newlines still advance a
		/// line even though nothing is printed between them.
		/// </summary>
		void PrintText(string text_, RectTransform containerTransform)
		{
			int lastIndex = 0;
			int foundIndex = text_.IndexOf('\n');

			string subStr = text_;

			while(foundIndex >= 0)
			{
				if(foundIndex > lastIndex)
				{
					subStr = text_.Substring(lastIndex, foundIndex - lastIndex);
					PrintTextPart(curPositionX, subStr, containerTransform);
				}
				SetNewLine();
				lastIndex = foundIndex + 1;
				foundIndex = text_.IndexOf('\n', lastIndex);
			}

			subStr = text_.Substring(lastIndex);
			PrintTextPart(curPositionX, subStr, containerTransform);
		}

		void SetNewLine()
		{
			curPositionX = 0;
			curPositionY += txtTemplate.fontSize * lineSpacing;
			curHeight += txtTemplate.fontSize * lineSpacing;
		}

		void PrintTextPart(float posX, string text_, RectTransform containerTransform)
		{
			GameObject textObj = new GameObject("Text");
			textObj.AddComponent<RectTransform>();
			GameObject text = Instantiate(textObj, Vector3.zero, Quaternion.identity);
			GameObject.Destroy(textObj);

			RectTransform rect = text.GetComponent<RectTransform>();
			rect.SetParent(containerTransform, false);
			rect.pivot = new Vector2(0,0.5f);

			Text textComponent = text.AddComponent<Text>();
			textComponent.font = txtTemplate.font;
			textComponent.color = txtTemplate.color;
			textComponent.fontSize = txtTemplate.fontSize;
			textComponent.text = text_;

			float width = LayoutUtility.GetPreferredWidth(textComponent.rectTransform);
			float height = txtTemplate.fontSize * cTextHeightCoef;
			rect.sizeDelta = new Vector2(width, height);

			textComponent.rectTransform.position = Vector3.zero;
			// Text rows sit 0.75 font size below the cursor line. Icons use 0.5.
			textComponent.rectTransform.localPosition = new Vector3(posX, -curPositionY - txtTemplate.fontSize / 2f * 1.5f, 0);
			textComponent.rectTransform.localScale = Vector3.one;

			curPositionX += width;

			if(curPositionX > curWidth) curWidth = curPositionX;

			Debug.Log(text_ + " : " + curPositionX+ " / " + rectBase.rect.width);

			// A line break is taken only after a whole run once the cursor reaches half of the
			// base rect width. Runs are never split, so a long run can extend past that point.
			if(curPositionX >= rectBase.rect.width / 2)
			{
				SetNewLine();
			}
		}

		void PrintImage(float posX, Sprite image_, RectTransform containerTransform)
		{
			// Example: font size 40 with iconSize50 gives 40 × 1.25 × 0.5 = 25 units.
			float imgSize = txtTemplate.fontSize * cTextHeightCoef * imageSize;

			GameObject imageObj = new GameObject("Image");
			imageObj.AddComponent<RectTransform>();
			GameObject image = Instantiate(imageObj, new Vector3(posX, containerTransform.position.y, 0), Quaternion.identity);
			GameObject.Destroy(imageObj);

			RectTransform rect = image.GetComponent<RectTransform>();
			rect.SetParent(containerTransform, false);
			rect.pivot = new Vector2(0, 0.5f);

			Image imageComponent = image.AddComponent<Image>();
			
			imageComponent.sprite = image_;
			
			image.GetComponent<RectTransform>().sizeDelta = new Vector2(imgSize, imgSize);
			imageComponent.rectTransform.localPosition = new Vector3(posX, -curPositionY - txtTemplate.fontSize / 2f, 0);

			imageSize = 1;

			curWidth += imgSize;
			curPositionX += imgSize;

			Debug.Log("@@ : " + curPositionX+ " / " + rectBase.rect.width);

			if(curPositionX >= rectBase.rect.width / 2)
			{
				SetNewLine();
			}
		}
	}
}
