/*
 * Shows a localized title and the current hardware resolution between previous and next controls,
 * and hides the whole control while the resolution is unavailable. BuildView stacks the two labels
 * inside a PlusMinusGroup wired to the Previous and Next commands and themes the labels from a CSS
 * template. BindToViewModel then ties the title text, the group's sensitivity, the value text and
 * the view's visibility to the view model. Every binding, the group and the stylesheet go into one
 * composite disposable released in Dispose.
 */
using Gtk;
using Pango;
using GarraRio.GTK.Common;
using GarraRio.GTK.Controls;
using GarraRio.GTK.Helpers.Theme;
using Velbebex.Common.DalDefinitions;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Toolbars;
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;

namespace GarraRioViews
{
    using Velbebex.MVVM.GTK;
    using Velbebex.MVVM.GTK.Binding;

    internal sealed class ResolutionToolbarView : HBox {
        /// <summary>
        /// Template CSS whose {{...}} placeholders are filled in by the substitution engine; it
        /// colours the title, the disabled labels and the hovered value.
        /// </summary>
        private const string LabelStyleSheet =
            "\r\n.title_label_colour {\r\n" +
            "  color: {{UpDownGroupContainerEnabledTitleColor}};\r\n" +
            "  font-size: {{$mediumFont}};\r\n" +
            "}\r\n\r\n" +
            ".title_label_colour:{{$disabled}} {\r\n" +
            "  color: {{UpDownGroupContainerDisabledTitleColor}};\r\n" +
            "}\r\n\r\n" +
            ".editablefield_label_colour:{{$disabled}} {\r\n" +
            "  color: {{UpDownGroupContainerDisabledForegroundColor}};\r\n" +
            "}\r\n\r\n" +
            ".editablefield_label_colour:hover {\r\n" +
            "  color: {{UpDownGroupContainerEnabledForegroundColor}};\r\n" +
            "}\r\n";

        private readonly ResolutionToolbarViewModel viewModel;
        private readonly CompositeDisposable disposable = new CompositeDisposable();
        private Label labelTitle;
        private Label labelValue;
        private PlusMinusGroup buttonGroup;

        public ResolutionToolbarView(ResolutionToolbarViewModel viewModel) {
            this.viewModel = viewModel;

            this.BuildView();
            this.BindToViewModel();
            this.viewModel.Invalidate();
        }

        private void BuildView() {
            this.Halign = Align.Start;
            this.Hexpand = false;

            // A homogeneous VBox, so the title and value labels get equal height.
            var rangeViewInnerHBox = new VBox(true, 0);
            this.labelTitle = new Label("titleLabel") {
                Valign = Align.Start,
                Vexpand = false,
                MarginTop = 2,
                Halign = Align.Center,
                LineWrapMode = Pango.WrapMode.WordChar,
                LineWrap = true,
            };

            rangeViewInnerHBox.PackStart(this.labelTitle, true, true, 0);

            this.labelValue = new Label("bufferTotal") {
                Valign = Align.Fill,
                Vexpand = false
            };

            rangeViewInnerHBox.PackStart(this.labelValue, true, true, 0);

            var infoPieceEventBox = new EventBox();
            
            infoPieceEventBox.Add(rangeViewInnerHBox);

            // The label box sits between controls bound to the Previous and Next commands.
            this.buttonGroup = new PlusMinusGroup(infoPieceEventBox, this.viewModel.Previous, this.viewModel.Next, 20, 11, true, false) {
                Halign = Align.Fill,
                Hexpand = true,
                WidthRequest = 120,
                HeightRequest = 52
            };

            this.disposable.Add(this.buttonGroup);

            this.Add(this.buttonGroup);


            var variableSubstitutionEngine = new VariableSubstitutionEngine();
            // {{$disabled}} in the template maps to "insensitive" for the GtkVersion(3, 18) entry
            // and to "disabled" for the entry with no version.
            variableSubstitutionEngine.Define($"disabled", new System.Collections.Generic.List<VariableMapping>
            {
                new VariableMapping(new GtkVersion(3, 18), "insensitive"),
                new VariableMapping(null, "disabled")
            });
            var stylesheet = new ThemeCssProvider(LabelStyleSheet, variableSubstitutionEngine);
            this.disposable.Add(stylesheet);

            stylesheet.ThemeWidget(labelTitle, new string[] { "title_label_colour" }, false);
            stylesheet.ThemeWidget(labelValue, new string[] { "velbebex_large_font_size", "editablefield_label_colour" }, false);
        }

        private void BindToViewModel() {
            this.disposable.Add(this.labelTitle.Localize("PropertiesSheet.HardwareResolutionLabel", false));

            // The plus/minus group is sensitive only while IsAvailable is true.
            this.disposable.Add(this.buttonGroup.AttachPropertyUp(this.viewModel, () => this.buttonGroup.Sensitive, () => this.viewModel.IsAvailable));

            // The value text is re-localized when Current changes; the values reach
            // ToDisplayString in the order of this expression array, so Current is arg[0].
            this.disposable.Add(this.labelValue.Localize(() => this.labelValue.Text, this.viewModel, new Expression<Func<object>>[] { () => this.viewModel.Current }, ToDisplayString));

            this.disposable.Add(this.viewModel.AttachMethodUp(() => this.viewModel.IsAvailable, this.OnAvailable));
        }

        private string ToDisplayString(object[] arg) {
            // The cast requires Current to be a Definitions.Resolution; any other type throws
            // InvalidCastException.
            return Definitions.ToResourceString((Definitions.Resolution)arg[0]);
        }

        private void OnAvailable(bool available) {
            // ShowAll is used, not Show, so the labels and buttons reappear along with the
            // container.
            if (available) {
                this.ShowAll();
            } else {
                this.Hide();
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                this.disposable.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
