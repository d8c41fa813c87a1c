/*
 * Builds the manage-probes panel: a themed divider, a localized title with a context help button,
 * and a row of Add, Edit, Save and Delete image buttons wired to the matching view model commands.
 * The view model's EditVisible and SaveVisible values toggle the Edit and Save buttons, which
 * share one grid cell. The buttons, bindings, title localization, help button and
 * ThemedCssProvider all go into one CompositeDisposable, which Dispose releases.
 */
using System.Reactive.Disposables;
using Gtk;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Controls.OptionPanelButton;
using GarraRio.GTK.Helpers.Definitions;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.MVVM.GTK;
using Velbebex.ViewModels.ChannelOptions.Probes;
using static Velbebex.MVVM.Base.ViewModelBaseExtensions;

namespace GarraRioViews
{
	internal sealed class ManageProbesView : VBox
	{
		private Button _addButton;
		private Button _editButton;
		private Button _saveButton;
		private Button _deleteButton;
		private Box _dividerBox;
		private ContextHelpButton _contextHelpButton;
		private readonly CompositeDisposable _disposables;
		private readonly ManageProbesViewModel _viewModel;
		private Label _titleLabel;

		/// <summary>
		/// This is a verbatim string, not an interpolated one, so the double braces reach
		/// ThemeCssProvider unchanged. Only the divider class is applied through that provider; the
		/// title class is applied through ThemedCssProvider.
		/// </summary>
		private const string Css = @"
@define-color divider_color {{SeparatorColor}};

.divider {
  border-top: 1px solid @divider_color;
}

.title_label_colour {
  color: {{MainWindowForegroundColor}};
  font-size: {{$mediumFont}};
}
";

		public ManageProbesView(ManageProbesViewModel vm)
		{
			_viewModel = vm;
			_disposables = new CompositeDisposable();
			// Order matters here. BuildLayout creates the buttons, divider and title label that
			// BindViewModel and ApplyTheme then reference, so running either of those first would
			// hit null fields.
			BuildLayout();
			BindViewModel();
			ApplyTheme();
		}

		private void BuildLayout()
		{
			HBox titleBox = new HBox() ;
			_titleLabel = new Label() {Valign = Align.Start};
			_disposables.Add(_titleLabel.Localize("Probes.Manage"));
			_contextHelpButton = new ContextHelpButton("ContextHelp.ManageProbesEdit","IconsImages.General_InfoButton_alpha_40x40","");
			_disposables.Add(_contextHelpButton);
			_contextHelpButton.UpdateMessageLabel("ContextHelp.ManageProbesEdit");
			titleBox.PackStart(_titleLabel, false, false, 0);
			titleBox.PackStart(_contextHelpButton, false, false, 8);
			var buttonGrid = new Grid {
				ColumnHomogeneous = true,
				Halign = Align.Start,
				Valign = Align.Start,
				Vexpand = false,
				MarginTop = 5
			};
			_addButton = CreateButton("CommonTerms.Add", "IconsImages.ManageOptions_Add_alpha_216x136");
			_editButton = CreateButton("CommonTerms.Edit", "IconsImages.ManageOptions_Edit_alpha_216x136");
			_saveButton = CreateButton("CommonTerms.Save", "IconsImages.ManageOptions_Save_alpha_216x136");
			_deleteButton = CreateButton("CommonTerms.Delete", "IconsImages.ManageOptions_Delete_alpha_216x136");
			buttonGrid.Attach(_addButton, 0, 0, 1, 1);
			buttonGrid.Attach(_editButton, 1, 0, 1, 1);
			// Edit and Save are attached to the same cell, column 1 of row 0. SetEditVisible and
			// SetSaveVisible decide whether each one is shown there.
			buttonGrid.Attach(_saveButton, 1, 0, 1, 1);
			buttonGrid.Attach(_deleteButton, 2, 0, 1, 1);
			_dividerBox = new Box(Orientation.Horizontal, 0) {
				Halign = Align.Fill,
				Hexpand = true,
				HeightRequest = 5,
				WidthRequest = buttonGrid.WidthRequest
			};
			// Packed top to bottom: the divider line first, then the title row, then the button
			// row, and none of them expands.
			PackStart(_dividerBox, false, false, 0);
			PackStart(titleBox, false, false, 0);
			PackStart(buttonGrid, false, false, 0);
		}

		private Button CreateButton(string labelResource, string imageResource)
		{
			var button = new ThemedImageLabelButton(
				labelResource,
				imageResource,
				labelPosition: PositionType.Bottom,
				isInverted: false,
				GarraRio.GTK.Helpers.Definitions.Dimensions.ImageButtonSize.Width,
				GarraRio.GTK.Helpers.Definitions.Dimensions.ImageButtonSize.Height,
				gridHorizontalAlign: Align.Center,
				gridVerticalAlign: Align.Center
			);
			// Registering each button here means disposing the view also disposes the buttons,
			// even though the grid is what holds them.
			_disposables.Add(button);
			return button;
		}

		private void BindViewModel()
		{
			_disposables.Add(_addButton.AttachObserver(_viewModel.AddProbe));
			_disposables.Add(_editButton.AttachObserver(_viewModel.EditProbeInLibrary));
			_disposables.Add(_saveButton.AttachObserver(_viewModel.SaveLoadedProbeToLibrary));
			_disposables.Add(_deleteButton.AttachObserver(_viewModel.DeleteProbe));
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.EditVisible, SetEditVisible));
			_disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.SaveVisible, SetSaveVisible));
			// Invalidate comes after the two visibility bindings, so SetEditVisible and
			// SetSaveVisible are already attached when the view model refreshes.
			_viewModel.Invalidate();
		}

		private void SetEditVisible(bool visible)
		{
			_editButton.Visible = visible;
		}

		private void SetSaveVisible(bool visible)
		{
			_saveButton.Visible = visible;
		}

		private void ApplyTheme()
		{
			ThemedCssProvider themedProvider = new ThemedCssProvider();
			_disposables.Add(themedProvider);
			var explicitProvider = new ThemeCssProvider(Css, null);
			explicitProvider.ThemeWidget(_dividerBox, "divider", false);
			themedProvider.ThemeWidget(_titleLabel, new[] {"title_label_colour"}, false);
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				_disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
