using Velbebex.Services.PopupService;
using Xunit;

namespace GarraRio.Tests.Widgets
{
    /// <summary>
    /// Popups are placed by putting the child's relation point on the parent's relation point.
    /// </summary>
    public class PopupPlacementTests
    {
        private sealed class Parent : IPopupParent
        {
            public int Left => 100;
            public int Right => 200;
            public int Top => 50;
            public int Bottom => 80;
        }

        [Fact]
        public void BelowTheParentLeftAligned()
        {
            PopupServiceBase.ComputeTopLeft(new Parent(), PopupRelation.BottomLeft, PopupRelation.TopLeft, 4, 60, 40, out int x, out int y);
            Assert.Equal(100, x);
            Assert.Equal(84, y);
        }

        [Fact]
        public void AlignAllSidesCentresOnTheParent()
        {
            PopupServiceBase.ComputeTopLeft(new Parent(), PopupRelation.AlignAllSides, PopupRelation.AlignAllSides, 0, 60, 10, out int x, out int y);
            Assert.Equal(120, x);
            Assert.Equal(60, y);
        }

        [Fact]
        public void CornerRelationsAreHorizontalAndVertical()
        {
            Assert.True(PopupRelation.TopLeft.IsHorizontal());
            Assert.True(PopupRelation.TopLeft.IsVertical());
            Assert.False(PopupRelation.Left.IsHorizontal());
        }
    }
}
