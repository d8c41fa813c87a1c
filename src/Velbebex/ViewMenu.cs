/*
 * Builds the view context menu with a fixed set of entries: an auto-arrange submenu, Close, axis
 * auto-arrange, axis reset and properties. Each entry is wired to a matching trigger on a dialog
 * context that is created with this menu. The presenter then drives the menu back through the
 * IViewMenu methods, which switch Sensitive on the stored items and show or hide view type
 * entries. The layout is fixed in the constructor; only sensitivity and visibility change
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using Xwt;
using Velbebex.GarraRio.Views;

namespace Velbebex
{
	internal partial class ViewMenu : Menu, IViewMenu
	{
		/// <summary>
		/// Keyed by view type. AddViewType indexes it directly, so a type without an entry throws
		/// KeyNotFoundException instead of being skipped.
		/// </summary>
		private readonly Dictionary<ViewType, MenuItem> viewTypeMenus;
		private readonly IDialogContext contextMenuPresenter;
		private readonly Menu subMenu;
		private readonly MenuItem closeViewMenuItem;
		private readonly MenuItem AutoArrangeAxis;
		private readonly MenuItem resetViewMenuItem;
		private readonly MenuItem viewPropertiesMenuItem;
		private bool isUpdating;

		public IDialogContext GetPresenter()
		{
			return this.contextMenuPresenter;
		}

		public ViewMenu()
		{
			this.viewTypeMenus = new Dictionary<GarraRio.Views.ViewType, MenuItem>();
			// The context receives this menu so it can call back into the Enable and Add methods;
			// every click handler below relies on this field being set here.
			this.contextMenuPresenter = new IDialogContext(this);

			MenuItem subMenuItem;

			// One ResourceManager supplies every label, and its cached resource sets are released
			// once all items are built.
			ResourceManager resourceManagerView = new ResourceManager(typeof(GarraRio.Properties.Resources));

			this.subMenu = new Menu();
			// Every '&' is removed from the resource text, so a label such as "&Close" is shown as
			// "Close".
			subMenuItem = new MenuItem(resourceManagerView.GetString("AutoArrange").Replace("&", ""));
			// The submenu starts empty; nothing in the constructor adds entries to it.
			subMenuItem.SubMenu = this.subMenu;
			Items.Add(subMenuItem);

			this.isUpdating = false;

			this.closeViewMenuItem = new MenuItem(resourceManagerView.GetString("ViewClose").Replace("&", ""));
			this.closeViewMenuItem.Clicked += CloseView;
			Items.Add(this.closeViewMenuItem);

			// Add Separator

			Items.Add(new SeparatorMenuItem());

			this.AutoArrangeAxis = new MenuItem(resourceManagerView.GetString("AutoArrangeAxis").Replace("&", ""));
			this.AutoArrangeAxis.Clicked += AutoArrange_Clicked;
			Items.Add(this.AutoArrangeAxis);

			this.resetViewMenuItem = new MenuItem(resourceManagerView.GetString("ViewResetAxis").Replace("&", ""));
			this.resetViewMenuItem.Clicked += ResetAxis_Clicked;
			Items.Add(this.resetViewMenuItem);

			// Add Separator

			Items.Add(new SeparatorMenuItem());

			this.viewPropertiesMenuItem = new MenuItem(resourceManagerView.GetString("ViewProperties").Replace("&", ""));
			this.viewPropertiesMenuItem.Clicked += ViewSettings_Clicked;
			Items.Add(this.viewPropertiesMenuItem);

			resourceManagerView.ReleaseAllResources();
		}

		/// <summary>
		/// Order matters here: the view type entries are rebuilt before the presenter is asked to
		/// update, so any AddViewType calls made during that update find entries for the current
		/// types.
		/// </summary>
		public void ReloadViews()
		{
			RebuildViewTypeMenu();
			GetPresenter().UpdateViewTriggered();
		}

		#region UI EVENTS

		private void ViewSettings_Clicked(object sender, EventArgs e)
		{
			contextMenuPresenter.ShowPropertiesTriggered();
		}

		private void AutoArrangeViews(object sender, EventArgs e)
		{
			this.contextMenuPresenter.AutoarrangeTriggered();
		}

		private void CloseView(object sender, System.EventArgs e)
		{
			this.contextMenuPresenter.CloseViewTriggered();
		}

		private void AutoArrange_Clicked(object sender, EventArgs e)
		{
			contextMenuPresenter.AutoArrangeAxisTriggered();
		}

		private void ResetAxis_Clicked(object sender, EventArgs e)
		{
			contextMenuPresenter.ResetAxisTriggered();
		}

		#endregion

		#region IMenuType Implementation

		/// <summary>
		/// Each implemented Enable method maps straight onto the Sensitive flag of one item built
		/// in the constructor. A disabled item stays in the menu but cannot be clicked.
		/// </summary>
		public void EnableViewReset(bool enabled)
		{
			this.resetViewMenuItem.Sensitive = enabled;
		}

		public void EnableViewRename(bool enabled)
		{
		}

		public void EnabledGridLayout(bool enabled)
		{
		}

		public void EnableCloseView(bool enabled)
		{
			this.closeViewMenuItem.Sensitive = enabled;
		}

		public void EnableResetGridlines(bool enabled)
		{
		}

		public void EnabledArrangeViewports(bool enabled)
		{
		}

		public void EnableArrangeViews(bool enabled)
		{

		}

		public void EnableAutoArrangeAxis(bool enabled)
		{
			this.AutoArrangeAxis.Sensitive = enabled;
		}


		public void EnableViewProperties(bool enabled)
		{
			this.viewPropertiesMenuItem.Sensitive = enabled;
		}

		public void SetLayout(bool autoMaticEnabeled, GarraRio.ViewportGrid.GridLayout selectedGridLayout)
		{
		}

		public void EnableMoveViewMenu(bool enabled)
		{
		}

		public void ClearMoveViewTargets()
		{
		}

		public void AddMoveViewTarget(int viewportIndex)
		{
		}

		public void EnableMoveNext(bool enabled)
		{
		}

		public void EnableMovePrev(bool enabled)
		{
		}

		public void EnableViewTypesMenu(bool enabled)
		{
		}

		/// <summary>
		/// Hides and disables every view type entry instead of removing it, so AddViewType can
		/// later show the same items again; the dictionary itself keeps all its keys.
		/// </summary>
		public void ClearViewTypes()
		{
			foreach (MenuItem item in this.viewTypeMenus.Values)
			{
				item.Sensitive = false;
				item.Visible = false;
			}
		}

		/// <summary>
		/// Precondition: viewType must already be a key in viewTypeMenus, or the indexer throws.
		/// Calling it twice for the same type is harmless, because it only sets both flags to true
		/// again.
		/// </summary>
		public void AddViewType(GarraRio.Views.ViewType viewType)
		{
			this.viewTypeMenus[viewType].Visible = true;
			this.viewTypeMenus[viewType].Sensitive = true;
		}

		public void EnableChannelMenu(bool enabled)
		{
		}

		public void ClearChannels()
		{
		}

		public void AddChannels(IEnumerable<Channel> channelReferences, IEnumerable<Channel> enabledChannelReference)
		{
		}

		public void EnableSubViewTypesMenu(bool enabled)
		{
		}

		public void SetSubViewTypesMenu(Boolean visible)
		{
		}

		public void ClearSubViewTypes()
		{
		}

		public void AddSubViews(IEnumerable<SubViewType> subViewTypes, IEnumerable<SubViewType> enabledSubViewTypes)
		{
		}

		public void EnableXAxisMenu(bool enabled)
		{
		}

		public void ClearXAxisMenu()
		{
		}

		public void SetChannelsEnabled(IEnumerable<Channel> channelReferences, IEnumerable<Channel> enabledChannelReference)
		{
		}

		public void SetSubViewsEnabled(IEnumerable<GarraRio.Views.SubViewType> subViewTypes, IEnumerable<GarraRio.Views.SubViewType> enabledsubViewTypes)
		{
		}

		public void AddXAxis(Channel[] channelReferences, ChannelReferenceSet enabledChannelReference)
		{
		}

		public void ToggleChannelEnabledState(bool enable)
		{
		}

		#endregion IMenuType Implementation

		public bool Visible { get; set; }
	}
}
