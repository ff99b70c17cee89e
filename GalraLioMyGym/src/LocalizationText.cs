/*
 * A Text component that stores a localization key rather than display text. Setting text stores
 * the key and renders Loc.Get of it; reading text returns the localized string. CopyFrom and
 * CopyTo move the key and the styling fields between this component and a plain Text, treating the
 * plain Text's text as the key.
 */
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.Data;

[AddComponentMenu("UI/Localization Text", 10)]
public class LocalizationText : Text
{
    [SerializeField]
    protected string m_LocKey = string.Empty;

    public override string text
    {
        get
        {
            // Looked up again on every read, so the getter never returns the stored key itself.
            return GetLocalized();
        }

        set
        {
            m_LocKey = value;
            base.text = GetLocalized();
        }
    }

    protected virtual string GetLocalized()
    {
        return Loc.Get(m_LocKey);
    }

    public void CopyFrom(Text source)
    {
        // The source's text is taken as the key, not as display text.
        m_LocKey = source.text;
        color = source.color;
        raycastTarget = source.raycastTarget;
        material = source.material;
        font = source.font;
        supportRichText = source.supportRichText;
        resizeTextForBestFit = source.resizeTextForBestFit;
        resizeTextMinSize = source.resizeTextMinSize;
        resizeTextMaxSize = source.resizeTextMaxSize;
        alignment = source.alignment;
        alignByGeometry = source.alignByGeometry;
        fontSize = source.fontSize;
        horizontalOverflow = source.horizontalOverflow;
        verticalOverflow = source.verticalOverflow;
        lineSpacing = source.lineSpacing;
        fontStyle = source.fontStyle;
    }

    public void CopyTo(Text target)
    {
        // Writes the raw key, not the localized string, so CopyFrom on a LocalizationText undoes
        // this.
        target.text = m_LocKey;
        target.color = color;
        target.raycastTarget = raycastTarget;
        target.material = material;
        target.font = font;
        target.supportRichText = supportRichText;
        target.resizeTextForBestFit = resizeTextForBestFit;
        target.resizeTextMinSize = resizeTextMinSize;
        target.resizeTextMaxSize = resizeTextMaxSize;
        target.alignment = alignment;
        target.alignByGeometry = alignByGeometry;
        target.fontSize = fontSize;
        target.horizontalOverflow = horizontalOverflow;
        target.verticalOverflow = verticalOverflow;
        target.lineSpacing = lineSpacing;
        target.fontStyle = fontStyle;
    }
}
