/*
 * Wires the GTK widget events of a data view tab to its model. Menu items show or hide grid
 * columns along with their filter bar entries, change the grid font, and load, create or clear
 * link files while keeping the recent-links list and the config menu in step. Toggle and selector
 * handlers pass their state on to model properties, and PickInitialColumns rebuilds the grid and
 * the column menu while keeping hidden columns hidden. A setup dialog host runs a modal dialog
 * over the main window, and a graph view tracks whether it was asked to show, separately from its
 * GTK visibility.
 */
namespace Velbebex{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using Gtk;
	using Pango;
	using Velbebex.Extensions;
	using Velbebex.WaveformEvents.Model;
	using Velbebex.WaveformEvents.Model.Config;
	using Velbebex.WebServices;
	using WaveformEvents.ViewModel;
	using Velbebex.Common;
	using Velbebex.Interfaces.Settings;
	using Velbebex.GarraRio;
	using Velbebex.GarraRio.Views;
	using Velbebex.UsageStats;
	using Action = System.Action;
	public partial class DataViewTab<T> : VBox, Channel
		where T : IWaveformEvent
	{
		/// <summary>
		/// Because the cast uses as, this returns null when the model's provider does not implement
		/// IDataProvider2.
		/// </summary>
		internal IDataProvider2 GetDataProvider()
		{
			return model_.DataProvider as IDataProvider2;
		}
		public string TabText { get { return model_.Name; } }
		public System.Drawing.Color TabColor { get { return model_.Colour; } }
		public event Action FocusThisTab;
		/// <summary>
		/// Does nothing when there are no subscribers; Model_DataEdited calls it, so each model
		/// edit asks for this tab to be focused.
		/// </summary>
		protected virtual void NotifyFocusedTab()
		{
			if (FocusThisTab != null)
			{
				FocusThisTab();
			}
		}
		void Model_DataEdited(WaveformEventContainer<T> waveformEventContainer)
		{
			NotifyFocusedTab();
		}
		/// <summary>
		/// Only Adjustment senders are handled: their value is copied to the waveform scroll's
		/// horizontal adjustment so the subviews scroll together.
		/// </summary>
		void PropertyChangedOnSubViews(object sender, EventArgs e)
		{
			var hadjustment = sender as Adjustment;
			if (hadjustment != null)
			{
				_waveformScroll.Hadjustment.Value = hadjustment.Value;
			}
		}
		void PickAvailableColumns(object c, EventArgs e)
		{
			var check = c as CheckMenuItem;
			if (check == null) return;
			var accel = (check.Children[0] as AccelLabel);
			if (accel == null) return;
			var name = ((AccelLabel)check.Children[0]).Text;
			// Matches the item's label against column titles, and only the first match changes;
			// the filter bar child at the column's index is toggled with it, so filter bar
			// children must be in column order.
			foreach (var column in _dataGrid.Columns)
			{
				if (column.Title != name) continue;
				_filterBar.Children[_dataGrid.Columns.ToList().IndexOf(column)].Visible = (c as CheckMenuItem).Active;
				column.Visible = (c as CheckMenuItem).Active;
				return;
			}
		}
		void FontChanged(object c, EventArgs e)
		{
			var menu = c as TextItem;
			if (menu == null) return;
			if (_dataGrid == null) return;
			var fontSize = (c as TextItem).CustomData;
			if (fontSize == null) return;
			double number;
			// The parse only rejects non-numeric text; the raw text is what goes into the font
			// string, e.g. "12" gives family, then the Resources2 string, then "12".
			if (!double.TryParse((c as TextItem).CustomData, out number)) return;
			var font = _dataGrid.Style.FontDescription.Family + Resources2.ccf("", 62924) + fontSize;
			_dataGrid.ModifyFont(FontDescription.FromString(font));
		}
		/// <summary>
		/// Loads the link file named by the item's label; success keeps it in RecentLinks and
		/// failure removes it, so entries that fail to load drop out of the list.
		/// </summary>
		void SetLinkButtonsAction(object c, EventArgs e)
		{
			var check = c as LinkMenuItem;
			if (check == null) return;
			var link = ((Label)(c as LinkMenuItem).Children[0]).Text;
			if (linkModel_.LoadLinkFile(link))
			{
				RecentLinks.Add(link);
			}
			else
			{
				RecentLinks.Remove(link);
			}
		}
		/// <summary>
		/// Rebuilds the config menu from RecentLinks, checking the entry equal to the current link
		/// file; the config button is disabled while the list is empty.
		/// </summary>
		void saveConfigsForMutating()
		{
			var configsMenu = _configMenu;
			configsMenu.Clear();
			foreach (var recentLink in RecentLinks.Items)
			{
				configsMenu.Append(new LinkMenuItem(recentLink, recentLink == linkModel_.LinkFileName, new EventHandler((SetLinkButtonsAction))));
			}
			_configButton.Sensitive = RecentLinks.Items.Any();
			_clearLinkMenu.Sensitive = linkModel_.LinkClearEnabled;
		}
		void LoadConfigAction(object c, EventArgs e)
		{
			var newFile = linkModel_.LoadLinkFile();
			// A null or empty result means no file was loaded; a path already listed is not added
			// twice.
			if (!string.IsNullOrEmpty(newFile))
			{
				if (RecentLinks.Items.Contains(newFile)) return;
				RecentLinks.Add(newFile);
			}
		}
		void CreateConfigAction(object c, EventArgs e)
		{
			linkModel_.CreateLinkFileTemplate();
		}
		void ClearConfigAction(object c, EventArgs e)
		{
			linkModel_.ClearLinkFile();
			_clearLinkMenu.Sensitive = linkModel_.LinkClearEnabled;
			// Rebuilding the menu after clearing updates its checked entry and the button states.
			saveConfigsForMutating();
		}
		private void SetDisplayType(object sender, EventArgs e)
		{
			if (sender is EnumSelector<ByteDisplayType> == false) return;
			model_.ByteDisplayType = (sender as EnumSelector<ByteDisplayType>).Value;
		}
		void EditButton_Clicked(object sender, EventArgs e)
		{
			model_.Edit();
		}
		void ExportButton_Clicked(object sender, EventArgs e)
		{
			model_.Export();
		}
		void AllBufferWindowChanged(object sender, EventArgs e)
		{
			if (sender is EnumSelector<string> == false) return;
			// Selector index 1 means all buffers; any other index turns it off.
			model_.ShowAllBuffers = (sender as EnumSelector<string>).Active == 1;
		}
		private void DisplayFiltersToogled(object sender, EventArgs e)
		{
			var enableAnimation = _filtersToggle.Active;
			// Turning filters off resets them in the model and the filter bar before the bar is
			// hidden.
			if (!enableAnimation)
			{
				model_.ToggleFilters();
				_filterBar.ClearFilters();
				_filterBar.RefreshFilters();
			}
			_filterBar.Sensitive = enableAnimation;
			_filterBar.Visible = enableAnimation;
			model_.FilterEnabled = enableAnimation;
			// Hiding and then showing the waveform scroll makes GTK map it again after the filter
			// bar changes size.
			_waveformScroll.Visible = false;
			_waveformScroll.Visible = true;
			_dataGrid.Rebuild();
		}
		void _statisticsToggle_Toggled(object sender, EventArgs e)
		{
			model_.StatisticsEnabled = _statisticsToggle.Active;
		}
		private void PickInitialColumns()
		{
			// Hidden titles are captured before Rebuild, so after it any column with a hidden
			// title stays hidden and all other columns are visible.
			var hiddenColumns = _dataGrid.Columns.Where(c => c.Visible == false).Select(c => c.Title).ToArray();
			_dataGrid.Rebuild();
			_buttonBox.PickAllButtons();
			_filterBar.RefreshFilters();
			_columnsMenu.Clear();
			var gridColumns = _dataGrid.Columns;
			for (var i = 0; i < gridColumns.Length; ++i)
			{
				var column = gridColumns[i];
				var visible = hiddenColumns.All(title => title != column.Title);
				_columnsMenu.Append(new LinkMenuItem(column.Title, visible, new EventHandler(PickAvailableColumns)));
				column.Visible = visible;
			}
			_filterBar.Visible = model_.FilterEnabled;
		}
	}
	partial class SetupDialogHost : PluginBase
	{
		public SetupDialogHost(DataSource dataSource, ConfigStore configStore, Gtk.Window mainWindow)
			: base(dataSource, configStore)
		{
			_mainWindow = mainWindow;
		}
		public override void ShowSetupDialog()
		{
			// The dialog runs modally and is destroyed before the using block disposes it.
			using (var dialog = new SetupDialog(this, _mainWindow))
			{
				dialog.Run();
				dialog.Destroy();
			}
		}
	}
	partial class GraphView : VBox, IPopup, ISettingsItemSave, IDisposable
	{
		public GraphView(ChartHost box)
		{
			_frequencyAnalysisResultBox = box;
		}
		protected override void OnSizeAllocated(Gdk.Rectangle allocation)
		{
			// Pan and zoom are updated before the base class handles the new allocation.
			_frequencyAnalysisResultBox.GraphInner.UpdatePanAndZoom();
			base.OnSizeAllocated(allocation);
		}
		public void Dispose()
		{
		}
		public void SetVisible()
		{
			// _isShown is set even when the widget is already visible; ShowAll runs only when it
			// was hidden.
			_isShown = true;
			if (Visible) return;
			Visible = true;
			ShowAll();
		}
		public void HidePopup()
		{
			_isShown = false;
			if (!Visible) return;
			Visible = false;
		}
		public void UpdateSubViewSubMenuEnabledStates(SubViewType subViewType, bool enabled)
		{
			// empty
		}
		public void Load(SettingsItem item)
		{
			// empty
		}
		public void Save(SettingsItem item)
		{
			// empty
		}
		/// <summary>
		/// Returns the requested state, not the widget's Visible property.
		/// </summary>
		bool IPopup.Visible
		{
			get { return _isShown; }
		}
	}
}
