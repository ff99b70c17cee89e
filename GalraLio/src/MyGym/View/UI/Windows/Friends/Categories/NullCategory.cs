/*
 * Defines a placeholder category with the Unknown tab type, an empty title and status line, and a
 * window preparation that does nothing.
 */
using System;
using GalraLio.MyGym.Core.Network.Friends;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
    /// <summary>
    /// Category - stub. It draws nothing. Used by default.
    /// </summary>    
    public class NullCategory : FriendsTabCategory
    {
        /// <summary>
        /// Passes null to the base constructor, so this category is built without a window view
        /// model.
        /// </summary>
        public NullCategory() : base(null)
        {
        }

        public override FriendsTabType Type
        {
            get
            {
                return FriendsTabType.Unknown;
            }
        }

        public override string Title
        {
            get
            {
                return string.Empty;
            }
        }

        public override string StatusLine
        {
            get
            {
                return string.Empty;
            }
        }

        protected override PlayerType VisibleType
        {
            // Getter-only auto property that is never assigned, so it always returns the default
            // value of PlayerType.
            get;
        }

        /// <summary>
        /// Empty override: preparing this category does nothing.
        /// </summary>
        public override void PrepareWindow()
        { }
    }
}
