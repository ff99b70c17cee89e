/*
 * Shows a legal title and text over a canvas group. Awake makes it invisible and non-clickable,
 * ShowText fades it in and enables raycasts, and Ok fades it out and disables them again. Bindings
 * observe Title, Text and ScrollPos through PropertyChanged, which each setter raises only when
 * the value actually changes.
 */
using System.ComponentModel;
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Core.Legal.Views
{
    [Binding]
    [RequireComponent(typeof(CanvasGroup))]
    public class LegalTextPopUpViewModel : MonoBehaviour, INotifyPropertyChanged
    {
        [Binding]
        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value)) return;
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        
        private string _title;
        
        [Binding]
        public string Text
        {
            get => _text;
            set
            {
                if (string.Equals(_text, value)) return;
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        [Binding]
        public float ScrollPos
        {
            get => _scrollPos;
            set
            {
                if (_scrollPos == value) return;
                _scrollPos = value;
                OnPropertyChanged(nameof(ScrollPos));
            }
        }

        private string _text;
        /// <summary>
        /// ShowText resets this to 1 each time; if it is already 1, the setter's equality check
        /// sends no notification.
        /// </summary>
        private float _scrollPos = 1;

        private CanvasGroup cg;
        private UnityEngine.UI.Graphic[] graphics;

        [UsedImplicitly]
        public void Awake()
        {
            cg = GetComponent<CanvasGroup>();
            // Alpha 0 hides the pop-up until ShowText fades it in.
            cg.alpha = 0f;

            // Graphics are collected once here, so children added later are not toggled by
            // SwitchRaycastTargets.
            graphics = GetComponentsInChildren<Graphic>();
            // With raycastTarget off, the hidden graphics receive no pointer hits.
            SwitchRaycastTargets(false);
        }

        [Binding]
        public void ShowText(string title, string text)
        {
            cg.FadeIn(0.3f);
            // The title arrives as a localization key and is translated here, while the text is
            // shown as given.
            Title = Loc.Get(title);
            Text = text;
            SwitchRaycastTargets(true);
            ScrollPos = 1;
        }
        
        [Binding]
        public void Ok()
        {
            cg.FadeOut(0.3f);
            // Raycasts turn off at once while the 0.3 second fade-out is still running.
            SwitchRaycastTargets(false);
        }

        private void SwitchRaycastTargets(bool value)
        {
            // Depends on Awake having filled graphics before the first call.
            foreach (var g in graphics)
            {
                g.raycastTarget = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
