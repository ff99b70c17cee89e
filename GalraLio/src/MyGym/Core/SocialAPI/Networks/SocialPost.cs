/*
 * Plain data holder for a social network post: its text, a link with a display name, and a picture
 * address.
 */
using System;
using UnityEngine;

namespace GalraLio.MyGym.Core.SocialAPI.Networks {
    public class SocialPost {
        public string Text {
            get;
            set;
        }
        public Uri Uri {
            get;
            set;
        }
        public string LinkName {
            get;
            set;
        }
        public Uri Picture {
            get;
            set;
        }
    }
}
