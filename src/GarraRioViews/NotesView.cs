/*
 * Shows an editable text view inside a ThemedSlider and keeps its text in step with the view
 * model's Notes both ways, with an equality check on each side so the updates do not loop. After
 * every text change or new size allocation the text is measured with Pango, and a height ratio is
 * sent through RatioChangeRequest so the area grows between the bounds measured at layout time.
 * Subscriptions and child widgets are held in one CompositeDisposable.
 */
using Velbebex.ViewModels.Notes;
using Cairo;
using Gdk;
using Gtk;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Pango;
using Velbebex.MVVM.Base;
using GarraRio.GTK.Helpers.Extensions;
using WidgetExtensions = GarraRio.GTK.Helpers.Extensions.WidgetExtensions;
using GarraRio.GTK.Controls.Themed;

namespace GarraRioViews {
	internal sealed class NotesView : Gtk.Grid {
		readonly NotesViewModel viewModel;
		Gtk.TextView textView;
		int minTextHeight;
		int maxTextHeight;
		/// <summary>
		/// The two class names in this template match the ones passed to ThemeWidget in
		/// BuildLayout; the {{...}} tokens are left for ThemeCssProvider.
		/// </summary>
		const string CssTemplate = "\r\n.background {\r\n  background-color: {{OptionPanelBackgroundColor}};\r\n}\r\n.crv_normal_text > text {\r\n  font-size: {{$mediumFont}};\r\n  font-stretch: ultra-condensed;\r\n  color: {{MainWindowForegroundColor}};\r\n  padding: 0\r\n}\r\n.crv_normal_text:selected {\r\n  background-color: {{TextBoxEnabledBorderColor}};\r\n}";
		readonly CompositeDisposable disposables = new CompositeDisposable();
		public NotesView (NotesViewModel vm) {
			viewModel = vm;
			this.BuildLayout();
			this.BindViewModel();
			viewModel.Invalidate();
		}
		void BuildLayout () {
			this.Halign = Gtk.Align.Fill;
			this.Valign = Gtk.Align.Fill;
			// "\nH" is two lines and "\n\n\nH" four lines; their measured heights become the lower
			// and upper bounds used in OnBufferChanged.
			var oneLineText = string.Join("", Enumerable.Repeat("\n", 1)) + "H";
			var threeLineText = string.Join("", Enumerable.Repeat("\n", 3)) + "H";
			this.minTextHeight = this.MeasureTextHeight(oneLineText);
			this.maxTextHeight = this.MeasureTextHeight(threeLineText);
			var slider = new ThemedSlider(true, true, false, null, null);
			this.Attach(slider, 0, 0, 1, 1);
			this.textView = new Gtk.TextView() {
				 Editable = true,
				 Justification = Gtk.Justification.Left,
				 Margin = 4,
				 MarginTop = 20,
				 MarginBottom = 10,
				 CursorVisible = true,
				 WrapMode = Gtk.WrapMode.Char,
				 Halign = Gtk.Align.Fill,
				 Valign = Gtk.Align.Fill,
				 Hexpand = true,
				 Vexpand = true
			};
			slider.Add(this.textView);
			this.Shown += this.OnShown;
			this.SizeAllocated += this.OnSizeAllocated;
			var themeProvider = new ThemeCssProvider(CssTemplate, null);
			themeProvider.ThemeWidget(this, "background", false);
			themeProvider.ThemeWidget(this.textView, "crv_normal_text", false);
			this.disposables.Add(slider);
			this.disposables.Add(this.textView);
			this.disposables.Add(themeProvider);
			this.ShowAll();
		}
		void BindViewModel () {
			// Notes changes are pushed into the buffer; the Realized handler is removed through
			// the disposables rather than directly in Dispose.
			this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.Notes, this.OnNotesChanged));
			this.textView.Buffer.Changed += this.OnBufferChanged;
			this.textView.Realized += this.OnTextViewRealized;
			this.disposables.Add(Disposable.Create(this.DetachRealizedHandler));
		}
		void OnTextViewRealized (object sender, EventArgs e) {
			this.textView.GrabFocus();
		}
		void OnNotesChanged (string notes) {
			// Skipping equal text avoids replacing the buffer, which would raise Changed again and
			// move the cursor.
			if (this.textView.Buffer.Text != notes) {
				this.textView.Buffer.Text = notes;
			}
		}
		void OnBufferChanged (object sender, EventArgs e) {
			var text = this.textView.Buffer.Text;
			// Writing Notes only when it differs keeps the Notes-to-buffer path from echoing back.
			if (this.viewModel.Notes != text) {
				this.viewModel.Notes = text;
			}
			// The trailing "*" means empty text still measures one line, since MeasureTextHeight
			// returns 0 for empty input.
			int textHeight = this.MeasureTextHeight(text + "*");
			// Clamped between the sample heights: with min 20 and max 60, a measured 90 becomes 60
			// and 10 becomes 20.
			textHeight = Math.Max(Math.Min(this.maxTextHeight, textHeight), this.minTextHeight);
			int requiredHeight = 30 + textHeight;
			// 30 pixels are added on top of the text. No request is sent when the height already
			// matches or while it is 1.
			if (requiredHeight == this.AllocatedHeight || this.AllocatedHeight == 1) {
				return;
			}
			// Wanted over current height: 90 wanted with 60 allocated gives 1.5, and values below
			// 1 ask to shrink.
			double ratio = (double)requiredHeight / (double)this.AllocatedHeight;
			this.viewModel.RatioChangeRequest.Execute(ratio);
		}
		void OnShown (object sender, EventArgs e) {
			this.textView.GrabFocus();
			this.textView.Buffer.PlaceCursor(this.textView.Buffer.EndIter);
		}
		void OnSizeAllocated (object sender, Gtk.SizeAllocatedArgs e) {
			// A new size changes the wrap width, so the text is measured again; once the ratio
			// request produces a matching height, the check above stops the cycle.
			this.OnBufferChanged(null, null);
		}
		int MeasureTextHeight (string text) {
			int height = 0;
			using (var layout = this.CreatePangoLayout(text)) {
				// A null layout or empty text leaves the height at 0.
				if (layout != null && !string.IsNullOrEmpty(text)) {
					layout.Wrap = Pango.WrapMode.Char;
					// The font comes from this grid's style context, not from the text view's.
					layout.FontDescription = this.StyleContext.GetFont(StateFlags.Normal);
					layout.Indent = this.textView?.Indent ?? 0;
					// Pango widths are in Pango units, so pixels are scaled by PangoScale (1024)
					// and then by 1.14: 200 px gives 233472.
					layout.Width = (int)(this.AllocatedWidth * Pango.Scale.PangoScale * 1.14);
					int width;
					layout.GetPixelSize(out width, out height);
				}
			}
			return height;
		}
		protected override bool OnButtonReleaseEvent (Gdk.EventButton evnt) {
			// Every button release is reported handled, so none propagates past this grid.
			return true;
		}
		protected override void Dispose (bool disposing) {
			if (disposing) {
				// Handlers are removed before the disposables free the text view whose Buffer is
				// read here.
				this.Shown -= this.OnShown;
				this.SizeAllocated -= this.OnSizeAllocated;
				this.textView.Buffer.Changed -= this.OnBufferChanged;
				this.disposables.Dispose();
			}
			base.Dispose(disposing);
		}
		void DetachRealizedHandler () {
			this.textView.Realized -= this.OnTextViewRealized;
		}
	}
}
