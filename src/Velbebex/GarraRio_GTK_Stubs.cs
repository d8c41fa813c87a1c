/*
 * Adapts GTK widgets and screen queries to the program's UI interfaces, mostly by forwarding each
 * interface member to the matching Gtk member such as Sensitive, Label, Visible or a spin button's
 * Adjustment. DialogPresenter chooses a dialog from the runtime type of a view model and parents
 * it on a window stored earlier through the static SetParentWindow. LayoutTable counts its items
 * per EngineeringMagnitude key, then places them in a five-column grid, either from a start cell
 * or in groups that each begin on a new row, and finishes with one label per group and separators
 * between groups. ProgressDialog hands text and fraction changes to MainThreadDispatcher through
 * small objects that carry the values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Velbebex {
	internal sealed class BrowserInfo : IAppLauncher {
		public string CharacterSet {
			get {
				return "CHARACTER_SET";
			}
		}
		public string LanguageCode {
			get {
				// Two-letter ISO code of the current thread's UI culture, for example "en" under
				// en-US.
				return System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
			}
		}
		public string FlashVersion {
			get {
				// This and the next two properties report no value by returning null.
				return null;
			}
		}
		public bool? JavaEnabled {
			get {
				return null;
			}
		}
		public string IpAddress {
			get {
				return null;
			}
		}
		/// <summary>
		/// A fixed depth, not read from the display.
		/// </summary>
		public uint ScreenColorDepth {
			get {
				return 32;
			}
		}
		/// <summary>
		/// Width and height come from the default Gdk screen, and the viewport properties return
		/// the same screen size.
		/// </summary>
		public uint ScreenHeight {
			get {
				return (uint)Gdk.Screen.Default.Height;
			}
		}
		public uint ScreenWidth {
			get {
				return (uint)Gdk.Screen.Default.Width;
			}
		}
		public uint ViewportHeight {
			get {
				return (uint)Gdk.Screen.Default.Height;
			}
		}
		public uint ViewportWidth {
			get {
				return (uint)Gdk.Screen.Default.Width;
			}
		}
	}
}

namespace Velbebex {
	internal sealed class DialogPresenter : IDialogPresenter2 {
		/// <summary>
		/// Static, so every DialogPresenter shares one parent, and it stays null until
		/// SetParentWindow is called.
		/// </summary>
		private static ScopeWindow _window;
		private static ScopeWindow GetParentWindow() {
			return _window;
		}
		public static void SetParentWindow(ScopeWindow window) {
			_window = window;
		}
		/// <summary>
		/// Tests vm against three view model types, each with its own if. A match builds the
		/// matching dialog on the shared parent and calls ShowAll. A vm of any other type shows
		/// nothing.
		/// </summary>
		public void Show(IViewModel vm) {
			Velbebex.GarraRio.Reconnect.PowerSourceViewModel powerSourceViewModel = vm as Velbebex.GarraRio.Reconnect.PowerSourceViewModel;
			if (powerSourceViewModel != null)
			{
				BusyForm dialog = new BusyForm(GetParentWindow(), powerSourceViewModel);
				dialog.ShowAll();
			}
			Velbebex.ViewModels.Dialogs.SettingsMismatchDialogViewModel settingsMismatchDialogViewModel = vm as Velbebex.ViewModels.Dialogs.SettingsMismatchDialogViewModel;
			if (settingsMismatchDialogViewModel != null)
			{
				SettingsMismatchDialog dialog = new SettingsMismatchDialog(GetParentWindow(), settingsMismatchDialogViewModel);
				dialog.ShowAll();
			}
			Velbebex.GarraRio.Alerts.OvervoltageTripDialogViewModel overVoltTripViewModel = vm as Velbebex.GarraRio.Alerts.OvervoltageTripDialogViewModel;
			if (overVoltTripViewModel != null)
			{
				OvervoltageTripDialog dialog = new OvervoltageTripDialog(GetParentWindow(), overVoltTripViewModel);
				dialog.ShowAll();
			}
		}
	}
}

namespace Velbebex {
	/// <summary>
	/// Enabled maps to Sensitive and Text to Label. Visible is implemented explicitly, so it is
	/// reached only through IVisible.
	/// </summary>
	internal sealed class ActionButton : Gtk.Button, ILabel, IButton, IVisible, System.IDisposable {
		public bool Enabled {
			get {
				return base.Sensitive;
			}
			set {
				base.Sensitive = value;
			}
		}
		public string Text {
			get {
				return base.Label;
			}
			set {
				base.Label = value;
			}
		}
		public ActionButton(string label) : base(label) {
		}
		public ActionButton(Gtk.Widget wrapChild) : base(wrapChild) {
		}
		bool IVisible.Visible {
			get {
				return base.Visible;
			}
			set {
				base.Visible = value;
			}
		}
	}
}

namespace Velbebex {
	public partial class LayoutTable : ItemContainer<LayoutItem> {
		/// <summary>
		/// Item count per EngineeringMagnitude key, refilled by each Rebuild and read by both the
		/// grouped layout and the label pass.
		/// </summary>
		private System.Collections.Generic.Dictionary<Channel, int> _countedAlerts;
		/// <summary>
		/// Grid row just past each group, filled in AddGroupLabels and then used to place
		/// separators.
		/// </summary>
		private System.Collections.Generic.List<int> _alertRowNumbers;
		private System.Collections.Generic.List<int> GetAlertRowNumbers() {
			return _alertRowNumbers;
		}
		public LayoutTable() {
			_countedAlerts = new System.Collections.Generic.Dictionary<Channel, int>();
			_alertRowNumbers = new System.Collections.Generic.List<int>();
		}
		/// <summary>
		/// Widgets and counts are cleared before recounting, because FlowIntoGroups and
		/// AddGroupLabels both read _countedAlerts and would otherwise see sizes from the last
		/// build.
		/// </summary>
		protected override void Rebuild() {
			Clear();
			_countedAlerts.Clear();
			GetAlertRowNumbers().Clear();
			foreach (LayoutItem alert in Items)
			{
				if (!_countedAlerts.ContainsKey(alert.EngineeringMagnitude))
				{
					_countedAlerts.Add(alert.EngineeringMagnitude, 1);
				}
				else
				{
					_countedAlerts[alert.EngineeringMagnitude] += 1;
				}
			}
			// A negative start position means none, and the grouped layout is used instead.
			int startPosition = GetStartPosition(0, "");
			bool hasStartPosition = !(startPosition < 0);
			startPosition = startPosition < 0 ? 0 : startPosition;
			if (hasStartPosition)
			{
				FlowFromPosition(startPosition, Items);
			}
			else
			{
				FlowIntoGroups(Items);
			}
			AddGroupLabels(Items);
		}
		/// <summary>
		/// Labels go in column 5, one per key in the dictionary's enumeration order. Each advances
		/// row by ceil(count/5), the same number of rows FlowIntoGroups gives a group. For example,
		/// counts 7 and 3 put labels at rows 0 and 2 and record end rows 2 and 3. Label text uses
		/// the Descriptor.Type of the first item with that key.
		/// </summary>
		private void AddGroupLabels(System.Collections.Generic.List<LayoutItem> alerts) {
			global::Xwt.Label countLabel;
			int row = 0;
			foreach(System.Collections.Generic.KeyValuePair<Channel, int> countEntry in _countedAlerts)
			{
				KeyFilter filter = new KeyFilter();
				filter.Entry = countEntry;
				countLabel = new global::Xwt.Label { Text = GetLabel(filter.Entry.Key, alerts.First(filter.MatchesKey).Descriptor.Type), MinWidth = 20 };
				this.Add(countLabel, 5, row, (int)System.Math.Ceiling(filter.Entry.Value / 5.0), 1, false, false, global::Xwt.WidgetPlacement.Center, global::Xwt.WidgetPlacement.Center, 2, 2, 2, 2, 2);
				row += (int)System.Math.Ceiling(filter.Entry.Value / 5.0);
				GetAlertRowNumbers().Add(row);
			}
			// Dropping the last end row keeps separators between groups only. End rows [2, 3]
			// leave [2], giving one separator at row 1. With no items the list is empty and
			// nothing is removed.
			if (GetAlertRowNumbers().Count > 0)
			{
				GetAlertRowNumbers().RemoveAt(GetAlertRowNumbers().Count - 1);
			}
			foreach(var count in GetAlertRowNumbers())
			{
				this.Add(new global::Xwt.HSeparator(), 0, count - 1, 3, 2, false, false, global::Xwt.WidgetPlacement.Center, global::Xwt.WidgetPlacement.Center, 2, 2, 2, 2, 2);
			}
		}
		/// <summary>
		/// The size of a group is read at its first item, and the next groupSize items are placed
		/// as that group whatever their keys. Groups line up with the labels only when items that
		/// share a key are adjacent in Items. Example: sizes 7 then 3 use cells 0-6 (rows 0-1) and
		/// padding (5-2)%5=3, so the second group starts at cell 10, which is row 2.
		/// </summary>
		private void FlowIntoGroups(System.Collections.Generic.List<LayoutItem> alerts) {
			int groupStart = 0;
			int index = 0;
			while (index < alerts.Count)
			{
				int groupSize = _countedAlerts[alerts[index].EngineeringMagnitude];
				int position = groupStart;
				while (position < groupStart + groupSize)
				{
					LayoutItem alert = alerts[index];
					// Takes the leading word characters that end in "Amp" from ToString(0). This
					// is an empty string when nothing matches.
					string matchedString = Regex.Match(alert.ToString(0), @"^\w+Amp").Value;
					// index++ passes the current item's index and then advances, so the inner loop
					// moves through the item list.
					CellHolder<LayoutItem> alertIcon = GetAlertIcon(matchedString.ToString(CultureInfo.InvariantCulture), index++, alert);
					this.Add(alertIcon, position % 5, position / 5, 1, 1, false, false, global::Xwt.WidgetPlacement.Center, global::Xwt.WidgetPlacement.Center, 2, 2, 2, 2, 2);
					position += 1;
				}
				// Pads the group to a multiple of five cells. A group of 5 gets padding 0, not 5.
				int padding = (5 - groupSize % 5) % 5;
				groupStart += groupSize + padding;
			}
		}
		/// <summary>
		/// Items fill consecutive cells from initialPosition with no group padding. With
		/// initialPosition 3, item 0 lands at column 3 row 0 and item 2 at column 0 row 1.
		/// </summary>
		private void FlowFromPosition(int initialPosition, System.Collections.Generic.List<LayoutItem> alerts) {
			CellHolder<LayoutItem> alertIcon = default(CellHolder<LayoutItem>);
			int index = 0;
			while (index < alerts.Count)
			{
				string matchedString = Regex.Match(alerts[index].ToString(0), @"^\w+Amp").Value;
				alertIcon = GetAlertIcon(matchedString.ToString(CultureInfo.InvariantCulture), index, alerts[index]);
				this.Add(alertIcon, (index + initialPosition) % 5, (index + initialPosition) / 5, 1, 1, false, false, global::Xwt.WidgetPlacement.Center, global::Xwt.WidgetPlacement.Center, 2, 2, 2, 2, 2);
				index += 1;
			}
		}
		/// <summary>
		/// Holds one count entry so that MatchesKey can act as the predicate for First.
		/// </summary>
		private sealed class KeyFilter {
			internal System.Collections.Generic.KeyValuePair<Channel, int> Entry;
			internal bool MatchesKey(LayoutItem alert) {
				return alert.EngineeringMagnitude == Entry.Key;
			}
		}
	}
}

namespace Velbebex {
	public class LabeledFrame : Gtk.Frame, ILabel, IButton, IVisible, System.IDisposable {
		private Gtk.Label _label;
		private string _text;
		public bool Enabled {
			get {
				return base.Sensitive;
			}
			set {
				base.Sensitive = value;
			}
		}
		/// <summary>
		/// _label must exist before Text is assigned, because the Text setter writes _label.Text.
		/// </summary>
		public LabeledFrame(string title) {
			_label = new Gtk.Label(title);
			Text = title;
			base.Add(_label);
		}
		/// <summary>
		/// _text and the child label are always set together, so reading Text returns what was last
		/// assigned.
		/// </summary>
		public string Text {
			get {
				return _text;
			}
			set {
				_text = value;
				_label.Text = value;
			}
		}
		bool IVisible.Visible {
			get {
				return base.Visible;
			}
			set {
				base.Visible = value;
			}
		}
	}
}

namespace Velbebex {
	/// <summary>
	/// One widget serves both the int and double spin interfaces over the same Adjustment.
	/// </summary>
	public class RangeSpinButton : Gtk.SpinButton, INumericSpin<double>, IButton, IVisible, System.IDisposable, INumericSpin<int> {
		public bool Enabled {
			get {
				return base.Sensitive;
			}
			set {
				base.Sensitive = value;
			}
		}
		/// <summary>
		/// Starts at 0 in the range 0-100 with step 1, climb rate 1.0 and 0 digits. The size
		/// request fixes the width at 70 and leaves the height free.
		/// </summary>
		public RangeSpinButton() : base(new Gtk.Adjustment(0, 0, 100, 1.0, 1.0, 0), 1.0, 0) {
			base.SetSizeRequest(70, -1);
		}
		double INumericSpin<double>.Minimum {
			get {
				return base.Adjustment.Lower;
			}
			set {
				base.Adjustment.Lower = value;
			}
		}
		double INumericSpin<double>.Maximum {
			get {
				return base.Adjustment.Upper;
			}
			set {
				base.Adjustment.Upper = value;
			}
		}
		ValueRange<double> INumericSpin<double>.Range {
			get {
				return new ValueRange<double>(base.Adjustment.Lower, base.Adjustment.Upper);
			}
			set {
				base.SetRange(value.Min, value.Max);
			}
		}
		/// <summary>
		/// The int bounds truncate the Adjustment's double bounds, so a Lower of 2.9 reads as 2.
		/// </summary>
		int INumericSpin<int>.Minimum {
			get {
				return (int)base.Adjustment.Lower;
			}
			set {
				base.Adjustment.Lower = value;
			}
		}
		int INumericSpin<int>.Maximum {
			get {
				return (int)base.Adjustment.Upper;
			}
			set {
				base.Adjustment.Upper = value;
			}
		}
		ValueRange<int> INumericSpin<int>.Range {
			get {
				return new ValueRange<int>((int)base.Adjustment.Lower, (int)base.Adjustment.Upper);
			}
			set {
				base.SetRange(value.Min, value.Max);
			}
		}
		/// <summary>
		/// The int value comes from ValueAsInt, while the double value reads Value unchanged.
		/// </summary>
		int INumericSpin<int>.Value {
			get {
				return base.ValueAsInt;
			}
			set {
				base.Value = value;
			}
		}
        double INumericSpin<double>.Value {
            get {
                return base.Value;
            }
            set {
                base.Value = value;
            }
        }
        bool IVisible.Visible {
			get {
				return base.Visible;
			}
			set {
				base.Visible = value;
			}
		}
	}
}

namespace Velbebex {
	public class TextLabel : Gtk.Label, ILabel, IButton, IVisible, System.IDisposable {
		public bool Enabled {
			get {
				return base.Sensitive;
			}
			set {
				base.Sensitive = value;
			}
		}
		public TextLabel(string text) : base(text) {
		}
		string ILabel.Text {
			get {
				return base.Text;
			}
			set {
				base.Text = value;
			}
		}
		bool IVisible.Visible {
			get {
				return base.Visible;
			}
			set {
				base.Visible = value;
			}
		}
	}
}

namespace Velbebex {
	internal sealed partial class ProgressDialog : Gtk.Window, IProgressDialog {
		/// <summary>
		/// Raises Cancelled only when something has subscribed.
		/// </summary>
		private void close(object s, System.EventArgs e) {
			if (Cancelled != null)
			{
				Cancelled.Invoke();
			}
		}
		/// <summary>
		/// The text is captured in a MessageUpdate so the delegate given to the dispatcher carries
		/// its own dialog and text.
		/// </summary>
		public void SetMessageText(string text) {
			MessageUpdate update = new MessageUpdate();
			update.Dialog = this;
			update.Text = text;
			MainThreadDispatcher.InvokeOnMainThreadAsync<bool>(update.ApplyMessage);
		}
		public void SetPercentage(int? percent) {
			PercentageUpdate update = new PercentageUpdate();
			update.Dialog = this;
			update.Percent = percent;
			MainThreadDispatcher.InvokeOnMainThreadAsync<bool>(update.ApplyPercentage);
		}
		public event System.Action Cancelled;
		void IProgressDialog.Show() {
			base.ShowAll();
		}
		void IProgressDialog.Hide() {
			base.Hide();
		}
		private sealed class MessageUpdate {
			internal ProgressDialog Dialog;
			internal string Text;
			internal bool ApplyMessage() {
				Dialog._progressBar.Text = Text;
				return true;
			}
		}
		private sealed class PercentageUpdate {
			internal int? Percent;
			internal ProgressDialog Dialog;
			/// <summary>
			/// A null percent resets the bar to 0. Otherwise the percent is divided by 100, so 45
			/// gives 0.45. Values outside 0-100 are passed on without clamping.
			/// </summary>
			internal bool ApplyPercentage() {
				if (!Percent.HasValue)
				{
					Dialog._progressBar.Fraction = 0;
					return true;
				}
				Dialog._progressBar.Fraction = Percent.Value / 100.0;
				return true;
			}
		}
	}
}
