/*
 * Placeholder tab with no window view model; it overrides PrepareWindow with an empty body because
 * the base version would dereference the null window.
 */
namespace GalraLio.MyGym.View.UI.Windows.Friends.Categories
{
    using Core.Network.Friends;

    public class NullCategory : FriendsTabCategory
    {
        public NullCategory() : base(null)
        {
        }
        public override FriendsTabType Type => FriendsTabType.Unknown;

        public override string Title => "";

        public override string StatusLine => "";

        protected override PlayerType VisibleType { get; }

        public override void PrepareWindow()
        {
        }
    }
}
