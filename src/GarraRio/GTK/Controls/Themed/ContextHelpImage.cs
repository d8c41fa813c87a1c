/*
 * A themed image whose pixbufs all come from one ContextHelpPixbufProvider, which is resolved from
 * the IoC container once for the type and shared by every instance. The base receives add and
 * remove callbacks for the provider's CacheChanged event, so the base class decides when to
 * subscribe and unsubscribe. The shorter constructors pass -1 for width and height and no color.
 */
using Gdk;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;
using Color = Velbebex.Common.Types.Drawing.Color;

namespace GarraRio.GTK.Controls.Themed
{
	public class ContextHelpImage : ThemedImageBase
	{
		private static readonly ContextHelpPixbufProvider PixbufProvider = VelbebexIoC.Default.Resolve<ContextHelpPixbufProvider>(VelbebexIoC.DefaultInstanceName);
		private readonly Color? predeterminedColor;
		public ContextHelpImage(string maskResourceId, bool isInverted, int width, int height, Color? predeterminedColor = null) : base(onAddSubscriptionAction => PixbufProvider.CacheChanged += onAddSubscriptionAction,
																																														 onRemoveSubscriptionAction => PixbufProvider.CacheChanged -= onRemoveSubscriptionAction,
																																														 maskResourceId,
																																														 isInverted,
																																														 width,
																																														 height)
		{
			this.predeterminedColor = predeterminedColor;
		}
		public ContextHelpImage(string maskResourceId) : this(maskResourceId, false, -1, -1) { }
		public ContextHelpImage(string maskResourceId, bool isInverted) : this(maskResourceId, isInverted, -1, -1) { }
		public ContextHelpImage(string maskResourceId, int width, int height) : this(maskResourceId, false, width, height) { }

		/// <summary>
		/// Every request carries the color fixed at construction, whatever the resource id or
		/// state, so an instance cannot change its color later.
		/// </summary>
		protected override Pixbuf GetImage(string resourceId, ThemedIconState state) => PixbufProvider.GetImage(resourceId, state, this.predeterminedColor);
	}
}
