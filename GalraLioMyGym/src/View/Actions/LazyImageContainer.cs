/*
 * A serializable holder that shows a low-resolution sprite and swaps in a lazily loaded
 * high-resolution one on request. It raises PropertyChanged for Sprite on every change. As a plain
 * class it gets no Unity callbacks, so its owner must call Awake, LoadHighRes and Unload.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using GalraLio.MyGym.Core.Assets;
using UnityEngine;

namespace View.Actions
{
    [Serializable]
    public class LazyImageContainer : INotifyPropertyChanged 
    {
        [SerializeField] 
        private Sprite lowResSprite;
        [SerializeField]
        private LazyLoadSprite highResSprite;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Sprite sprite;

        public Sprite Sprite
        {
            get => sprite;
            set
            {
                // Assigning an equal sprite raises no event, so listeners see only real changes.
                if (Equals(sprite, value)) return;
                sprite = value;
                OnPropertyChanged("Sprite");
            }
        }

        public void Awake()
        {
            Sprite = lowResSprite;
        }

        public void LoadHighRes(MonoBehaviour monoBehaviour)
        {
            // If loading is already complete, the resource is used at once. Otherwise the async
            // callback, run through the passed MonoBehaviour, sets Sprite when loading ends.
            if (highResSprite.LoadProgress >= 1)
            {
                Sprite = highResSprite.Resource;
                return;
            }
            
            highResSprite.LoadAsync(monoBehaviour, res => Sprite = res);
        }

        public void Unload()
        {
            Sprite = lowResSprite;
            highResSprite.Unload();
        }
        
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
