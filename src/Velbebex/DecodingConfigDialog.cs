/*
 * Builds the plugin decoding configuration dialog when it is realized. Widgets take their starting
 * values from ViewModel, and their handlers write each edit straight back into it. Top to bottom,
 * the dialog holds a channel-settings frame, a plugin-settings frame only when settings exist, a
 * storage frame, and a row of two buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Velbebex.Interfaces.Resources;
using Velbebex.WaveformEvents.Model.Config;
using Velbebex.WaveformEvents.Model;
using Velbebex.WaveformEvents.ViewModel;

namespace Velbebex
{
	internal partial class DecodingConfigDialog : Dialog, IViewModelBinding<DecodingConfigViewModel>
	{
		public DecodingConfigViewModel ViewModel
		{
			get { return viewModel; }
			set { viewModel = value; }
		}

		private string GetString (string id)
		{
			return localizer.GetString(ResourceBundles.Desktop, id, true);
		}

		/// <summary>
		/// The whole layout is built here, so ViewModel must be set before the dialog is realized
		/// because the first line reads ViewModel.Plugin.
		/// </summary>
		protected override void OnRealized()
		{
			var pluginName = ViewModel.Plugin.GetDisplayName();

			Title = pluginName;

			{
				var frame = new Frame(GetString(DesktopResourceIds.cbPluginName));
				var vbox = new VBox();
				// Each channel setting supplies its own widget through AsView.
				foreach(var portBinder in ViewModel.ChannelSettings.AsView())
				{
					vbox.PackStart(portBinder, false, false, 5);
				}
				frame.Add(vbox);
				this.VBox.Add(frame);
			}
			
			// This frame is skipped when there are no plugin settings, which also keeps Max below
			// from running on an empty sequence.
			if (ViewModel.PluginSettings.Count > 0)
			{
				var frame = new Frame(GetString(DesktopResourceIds.cbSettings));
				// The column count is the highest DisplayColumn plus one, and the table starts
				// with a single row.
				var table = new Gtk.Table(1, (uint)(ViewModel.PluginSettings.Select(c => c.Attribute.DisplayColumn)
				                             .Max()) + 1, false);
				// Maps each display column to its next free row, so settings fill each column top
				// to bottom in list order; for example, columns 0, 1, 0 give a width of 2 and
				// cells (0,0), (1,0), (0,1).
				var columnRowCount = new Dictionary<int, int>();

				foreach (var setting in ViewModel.PluginSettings)
				{
					var binder = setting.AsView();
					var column = setting.Attribute.DisplayColumn;
					if (!columnRowCount.ContainsKey(column))
						columnRowCount[column] = 0;
					var row = columnRowCount[column];
					table.Attach(binder, (uint)column, (uint)column + 1, (uint)row, (uint)row + 1, AttachOptions.Shrink, AttachOptions.Shrink, 5, 5);
					columnRowCount[column]++;
				}
				frame.Add(table);
				this.VBox.Add(frame);
			}

			var cbFrame = new Frame(GetString(DesktopResourceIds.cbGraphStorage));

			var nameLabel = new Label(GetString(DesktopResourceIds.cbName));
			nameLabel.SetAlignment(0f, 0.5f);
			var name = new Entry();
			name.Text = ViewModel.Name;
			// The entry starts from ViewModel.Name, and every text change overwrites it.
			name.Changed += (c, e) => ViewModel.Name = name.Text;

			var nameSubBox = new HBox();
			nameSubBox.PackStart(nameLabel, false, false, 5);
			nameSubBox.PackStart(name, false, false ,5);
						
			var overallBox = new VBox();
			overallBox.PackStart(nameSubBox, false, false, 5);
			var subBox = new HBox();

			var graphTypeLabel = new Label(GetString(DesktopResourceIds.cbGraphType));
			graphTypeLabel.SetAlignment(0f, 0.5f);
			subBox.PackStart(graphTypeLabel, false, false, 5);
			overallBox.PackStart(subBox, false, false, 5);
			subBox = new HBox();

			var graphType = new EnumSelector<ByteDisplayType>(DesktopResourceIds.cbGraphType, 
			                                                    ViewModel.GraphDisplayType, (c, e) =>
			{
				// Senders of any other type are ignored; otherwise the selection is copied into
				// GraphDisplayType.
				if (!(c is EnumSelector<ByteDisplayType>)) return;
				ViewModel.GraphDisplayType = (c as EnumSelector<ByteDisplayType>).SelectedItem;
			}, Enum.GetValues(typeof(ByteDisplayType)));

			var displayGraph = new CheckButton(GetString(DesktopResourceIds.cbDisplaySeries));
			displayGraph.Active = ViewModel.DisplayInGraph;
			displayGraph.Toggled += (c, e) =>
			{
				if (!(c is CheckButton)) return;
				ViewModel.DisplayInGraph = (c as CheckButton).Active;
			};
			
			subBox.PackStart(displayGraph, false, false, 20);
			subBox.PackStart(graphType, false, false, 0);
			overallBox.PackStart(subBox, false, false, 5);
			
			subBox = new HBox();

			// This selector reads and writes TableDisplayType and is paired with the table check
			// button below.
			var defaultGraphType = new EnumSelector<ByteDisplayType>(DesktopResourceIds.cbTableType, 
                                                                       ViewModel.TableDisplayType, (c, e) =>
			{
				if (!(c is EnumSelector<ByteDisplayType>)) return;
				ViewModel.TableDisplayType = (c as EnumSelector<ByteDisplayType>).SelectedItem;
			}, Enum.GetValues(typeof(ByteDisplayType)));
			
			var displayTable = new CheckButton(GetString(DesktopResourceIds.cbDisplayEvent));
			displayTable.Active = ViewModel.DisplayInTable;
			displayTable.Toggled += (c, e) => 
            {
                if (!(c is CheckButton)) return;
                ViewModel.DisplayInTable = (c as CheckButton).Active;
            };
			
			subBox.PackStart(displayTable, false, false, 20);
			subBox.PackStart(defaultGraphType, false, false, 0);
			overallBox.PackStart(subBox, false, false, 5);

			subBox = new HBox();
			var betweenRulers = new CheckButton(GetString(DesktopResourceIds.cbBetweenRulers));
			betweenRulers.Active = ViewModel.BetweenRulers;
			betweenRulers.Toggled += (c, e) =>
            {
				if (!(c is CheckButton)) return;
				ViewModel.BetweenRulers = (c as CheckButton).Active;
            };
			subBox.PackStart(betweenRulers, false, false, 20);
			overallBox.PackStart(subBox, false, false, 5);

			cbFrame.Add(overallBox);

			this.VBox.Add(cbFrame);

			var bottomBox = new HBox();
			var closeButton = new Gtk.Button
				{
					Label = Common.Controls.Properties.Resources.__nc1f2b4b3c8d9f1c2cb5cc969
				};
			// PackEnd puts the first widget packed nearest the end edge, so this button sits
			// outermost with the delete button beside it.
			bottomBox.PackEnd(closeButton, false, false, 0);
			closeButton.Clicked += (c, e) => Respond(ResponseType.Close);
			var deleteButton = new Gtk.Button
				{
					Label = Common.Controls.Properties.Resources.__n3750e03a0135a49769112a84
				};
			bottomBox.PackEnd(deleteButton, false, false, 0);
			deleteButton.Clicked += OnDeleteClicked;
			VBox.Add(bottomBox);
			// ShowAll is needed because widgets added after construction start hidden.
			ShowAll();
			base.OnRealized();
		}
	}
}
