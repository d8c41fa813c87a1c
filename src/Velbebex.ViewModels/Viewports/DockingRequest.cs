using System;
using Velbebex.Interfaces.Viewports.Enums;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>A request to dock the member <see cref="MemberId"/> at <see cref="Position"/> of a viewport.</summary>
    public sealed class DockingRequest
    {
        public DockingRequest(Guid memberId, DockPosition position)
        {
            MemberId = memberId;
            Position = position;
        }

        public Guid MemberId { get; }

        public DockPosition Position { get; }
    }
}
