/*
 * Holds a binary pattern for a GTK editor panel and notifies subscribed handlers of it. Checkbox
 * columns feed bit toggles through a column-to-bit mapping, and SetPattern copies the stored
 * pattern into the pattern text entry.
 */
using System;

using Gtk;

namespace Velbebex {
	internal sealed partial class PatternEditor : VBox, IPatternObserver {
		private Action<string> triggerPatternChanged;
		private string binaryPattern;

		#region IPatternObserver members
		/// <summary>
		/// Subscribes without a lock: the loop retries CompareExchange until no other thread
		/// replaced the delegate between the read and the swap. RemoveChangeHandler uses the same
		/// loop with delegate removal.
		/// </summary>
		public void AddChangeHandler(Action<string> value)
		{
			var handler = triggerPatternChanged;
			while (true)
			{
				Action<string> curV = handler;
				handler = System.Threading.Interlocked.CompareExchange(ref triggerPatternChanged, curV + value, curV);
				if (handler == curV) return;
			}
		}
		public void RemoveChangeHandler(Action<string> value)
		{
			var handler = triggerPatternChanged;
			while (true)
			{
				Action<string> curV = handler;
				handler = System.Threading.Interlocked.CompareExchange(ref triggerPatternChanged, curV - value, curV);
				if (handler == curV) return;
			}
		}

		public string GetPattern()
		{
			return binaryPattern;
		}

		public int GetPatternSize()
		{
			return fieldBits.GetCount();
		}

    	public int PatternModeSelectedIndex => 0;

		public void UpdateEnabledState(bool enabled)
		{
			Sensitive = enabled;
		}

		public void SetPattern(string binaryPattern)
		{
			this.binaryPattern = binaryPattern;

			// The pattern is stored first, and the method returns early when the entry already
			// shows it, so an echoed value leaves the entry untouched.
			if (txtHexPattern.Text == binaryPattern)
				return;

			txtHexPattern.Text = binaryPattern;
		}

    	public void Reset()
		{
			
		}

		private void OnColumn2Toggled(object sender, ToggledArgs e)
		{
			OnFieldBitCheckedChanged(e, 2);
		}

		private void OnColumn3Toggled(object sender, ToggledArgs e)
		{
			OnFieldBitCheckedChanged(e, 3);
		}

		private void OnColumn4Toggled(object sender, ToggledArgs e)
		{
			OnFieldBitCheckedChanged(e, 4);
		}

		private void OnColumn5Toggled(object sender, ToggledArgs e)
		{
			OnFieldBitCheckedChanged(e, 5);
		}

		/// <summary>
		/// Tags 0–7 give 7 minus the tag when index is 8 and 15 minus the tag otherwise; tags 8–15
		/// give 15 minus the tag for any index. Example: tag 3 with index 8 gives 4, with index 2
		/// gives 12; tag 16 throws.
		/// </summary>
		private int GetFieldBit(IRowKey f, int index)
		{
			switch (f.Tag)
			{
				case 0: return index == 8 ? 7 : 15;
				case 1: return index == 8 ? 6 : 14;
				case 2: return index == 8 ? 5 : 13;
				case 3: return index == 8 ? 4 : 12;
				case 4: return index == 8 ? 3 : 11;
				case 5: return index == 8 ? 2 : 10;
				case 6: return index == 8 ? 1 : 9;
				case 7: return index == 8 ? 0 : 8;
				case 8: return 7;
				case 9: return 6;
				case 10: return 5;
				case 11: return 4;
				case 12: return 3;
				case 13: return 2;
				case 14: return 1;
				case 15: return 0;
				default: throw new IndexOutOfRangeException();
			}
		}

		private static string FormatTriggerPattern(
				bool r,
				bool f,
				bool h,
				bool l)
		{
			return
				r ? "" :
				f ? "" :
				h ? "" :
				l ? "" :
				"";
		}
		#endregion
	}
}
