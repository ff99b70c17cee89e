/*
 * Button component that, on each click, raises WindowRequested with the window type set in the
 * editor and the current Options. Options is read at click time, so later assignments take effect.
 * The event starts with an empty handler, so raising it needs no null check.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD {
    [RequireComponent(typeof(Button))]
    public class WindowOpener : MonoBehaviour {
        public event Action<WindowType, IWindowOptions> WindowRequested = (type, options) => { };

        [EditorAssigned, SerializeField] protected WindowType Type;

        public IWindowOptions Options { get; set; }

        [UsedImplicitly]
        public void Start() {
            GetComponent<Button>().onClick.AddListener(() => { WindowRequested(Type, Options); });
        }
    }
}
