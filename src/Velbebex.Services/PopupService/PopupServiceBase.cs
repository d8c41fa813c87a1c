using System;
using System.Collections.Concurrent;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Placement arithmetic shared by the toolkit popup services.
    /// </summary>
    public abstract class PopupServiceBase : IPopupService
    {
        /// <summary>
        /// The popups opened through <see cref="ShowPopup"/>, by view-model type.
        /// </summary>
        protected ConcurrentDictionary<Type, object> OpenPopups { get; } = new ConcurrentDictionary<Type, object>();

        public abstract IPopupWindow ShowPopupWindow(object body, IPopupSettings settings);

        public abstract void ShowPopup(ViewModelBase vm, IPopupSettings settings, PopupRelation popupRelation = PopupRelation.Undefined);

        public abstract void PopDown(IPopupWindow popup);

        /// <summary>
        /// The width of the first position's parent.
        /// </summary>
        protected int GetParentWidth(IPopupSettings settings)
        {
            IPopupParent parent = FirstParent(settings);
            return parent.Right - parent.Left;
        }

        /// <summary>
        /// The top-left corner for a popup of <paramref name="size"/> placed by the first position
        /// of <paramref name="settings"/>.
        /// </summary>
        protected Point ComputeNewPopupPosition(IPopupSettings settings, IPopupSize size)
        {
            if (settings?.Positions == null || settings.Positions.Count == 0 || settings.Positions[0]?.Parent == null)
            {
                throw new PositionNotResolvable();
            }

            IPopupPosition position = settings.Positions[0];
            ComputeTopLeft(position.Parent, position.ParentRelation, position.ChildRelation, position.Offset, size.Width, size.Height, out int x, out int y);
            return new Point(x, y);
        }

        /// <summary>
        /// Puts the child's <paramref name="childRelation"/> point on the parent's
        /// <paramref name="parentRelation"/> point, moved <paramref name="offset"/> pixels away from the
        /// parent. AlignAllSides (and Undefined) centres the child on the parent; Direct puts the
        /// child's top-left corner on the parent's.
        /// </summary>
        public static void ComputeTopLeft(IPopupParent parent, PopupRelation parentRelation, PopupRelation childRelation, int offset, int width, int height, out int x, out int y)
        {
            int parentWidth = parent.Right - parent.Left;
            int parentHeight = parent.Bottom - parent.Top;
            if (parentRelation == PopupRelation.AlignAllSides || parentRelation == PopupRelation.Undefined || parentRelation == PopupRelation.Dockable)
            {
                x = parent.Left + (parentWidth - width) / 2;
                y = parent.Top + (parentHeight - height) / 2;
                return;
            }

            if (parentRelation == PopupRelation.Direct)
            {
                x = parent.Left + offset;
                y = parent.Top + offset;
                return;
            }

            // The anchor on the parent.
            int anchorX = Has(parentRelation, PopupRelation.Left) ? parent.Left : Has(parentRelation, PopupRelation.Right) ? parent.Right : parent.Left + parentWidth / 2;
            int anchorY = Has(parentRelation, PopupRelation.Top) ? parent.Top : Has(parentRelation, PopupRelation.Bottom) ? parent.Bottom : parent.Top + parentHeight / 2;

            // The child's point that goes on the anchor.
            int childX = Has(childRelation, PopupRelation.Left) ? 0 : Has(childRelation, PopupRelation.Right) ? width : width / 2;
            int childY = Has(childRelation, PopupRelation.Top) ? 0 : Has(childRelation, PopupRelation.Bottom) ? height : height / 2;

            x = anchorX - childX;
            y = anchorY - childY;

            // The offset moves the child away from the parent's edge.
            if (Has(parentRelation, PopupRelation.Bottom) && Has(childRelation, PopupRelation.Top)) y += offset;
            else if (Has(parentRelation, PopupRelation.Top) && Has(childRelation, PopupRelation.Bottom)) y -= offset;
            else if (Has(parentRelation, PopupRelation.Right) && Has(childRelation, PopupRelation.Left)) x += offset;
            else if (Has(parentRelation, PopupRelation.Left) && Has(childRelation, PopupRelation.Right)) x -= offset;
        }

        private static bool Has(PopupRelation relation, PopupRelation flag)
        {
            return (relation & flag) == flag;
        }

        private static IPopupParent FirstParent(IPopupSettings settings)
        {
            if (settings?.Positions == null || settings.Positions.Count == 0 || settings.Positions[0]?.Parent == null)
            {
                throw new PositionNotResolvable();
            }

            return settings.Positions[0].Parent;
        }
    }
}
