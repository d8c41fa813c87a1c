/*
 * Tool window that exposes a details record along with minimized, pinned, saved-size and
 * header-height state, each property returning its backing field directly.
 */
using System;
using System.Drawing;
using Velbebex.Common.Controls.ToolWindow;

namespace Velbebex
{
	internal partial class DetailsToolWindow : IDetailsView, IToolWindow
	{
		public DetailsRecord AutomotiveDetails { get; private set; }

		public void SetDetails(DetailsRecord details)
		{}

		public void ProcessUpdates( object sender, ChannelRepository channelRepository )
		{}


		public bool Minimized
		{
			get
			{
				return minimized;
			}
		}

		/// <summary>
		/// Pinned is implemented explicitly, so it can be read or set only through an IToolWindow
		/// reference, unlike the public Minimized.
		/// </summary>
		bool IToolWindow.Pinned
		{
			get
			{
				return pinned;
			}

			set
			{
				pinned = value;
			}
		}

		public event System.Action MinimiseChanged;

		public System.Drawing.Size SavedSize
		{
			get
			{
				return savedSize;
			}
		}
		public int HeaderHeight
		{
			get
			{
				return headerHeight;
			}
		}
		public void Hide()
		{
           
		}

		public void SetMinimized(bool c)
		{
			
		}
		public void SetDockRectangle(System.Drawing.Rectangle dockRect)
		{
            
		}
	}
}
