/*
 * Holds one wheel slot's icon, prize amount and rotation as bindable properties. Each setter
 * returns early on an equal value and otherwise raises PropertyChanged with the property's name,
 * so UnityWeld bindings refresh only on real changes. The constructor derives the rotation from
 * the slot index and parses the amount from text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.WheelOfFortune
{
    [Binding]
    public class WOFItemViewModel : INotifyPropertyChanged
    {
        private Sprite img;
        private int number;

        private Quaternion _rotation = Quaternion.identity;

        [Binding]
        public Sprite Sprite
        {
            get { return img; }
            set
            {
                if (Equals(img, value))
                {
                    return;
                }
                img = value;
                OnPropertyChanged("Sprite");
            }
        }

        [Binding]
        public int count
        {
            get { return number; }
            set
            {
                if (number == value)
                {
                    return;
                }
                number = value;
                OnPropertyChanged("count");
            }
        }

        [Binding]
        public Quaternion Rotation
        {
            get { return _rotation; }
            set
            {
                if (EqualityComparer<Quaternion>.Default.Equals(_rotation, value))
                {
                    return;
                }
                _rotation = value;
                OnPropertyChanged("Rotation");
            }
        }

        public WOFItemViewModel(Sprite img, string txt, int number)
        {
            // Each slot index turns the item 30 degrees around Z, so index 3 gives 90 degrees and
            // twelve slots cover a full circle.
            this.Rotation = Quaternion.Euler(0, 0, number * 30);
            this.Sprite = img;
            // Convert.ToInt32 throws on non-numeric text and gives 0 for a null string.
            this.count = Convert.ToInt32(txt);
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local keeps a listener removed between the null check and
            // the call from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
