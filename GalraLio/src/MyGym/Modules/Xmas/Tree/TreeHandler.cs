/*
 * Base for the tree's tap behaviours. Each subclass supplies a tap action and an overhead icon
 * kind, and may make the tree jump. The tree view fills in TreeView, XmasLogic, the window signal
 * and Icon after it adopts a handler.
 */
using System;
using GalraLio.MyGym.Modules.Xmas.Logic;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI.OverheadUI;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    public abstract class TreeHandler : IEquatable<TreeHandler> {
        public TreeView TreeView { get; set; }
        public OverheadUIIcon Icon { get; set; }
        public WindowWithOptionsRequest WindowRequestSignal { get; set; }
        public virtual bool TreeShouldJump => false;

        public IXmasLogic XmasLogic { get; set; }

        

        public abstract void TapOnTree();

        public abstract XmasTreeIcon OverheadIconType { get; }

        /// <summary>
        /// Equality is by concrete type only, so two instances of one class built with different
        /// values compare equal, and the hash matches that rule.
        /// </summary>
        public bool Equals(TreeHandler other) {
            return other != null && other.GetType() == GetType();
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((TreeHandler) obj);
        }

        public override int GetHashCode() {
            return GetType().GetHashCode();
        }
    }
}
