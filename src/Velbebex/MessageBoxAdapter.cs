/*
 * Translates Windows Forms message box arguments and results to and from Gtk. Button sets and
 * icons map to Gtk button and message types, and Gtk responses map back to a DialogResult. The
 * owner window comes either from DialogService or from the caller. The Show overload with a ref
 * checkbox flag forwards to a wider overload and passes null as its final argument.
 */
using System;
using System.Windows.Forms;
using Gtk;
using Buttons = Gtk.ButtonsType;
using Velbebex.MVVM;
using MessageType = Gtk.MessageType;
using ResponseType = Gtk.ResponseType;

namespace Velbebex {
	partial class MessageBoxAdapter : ILanguageSource {
		Window m_owner;
		/// <summary>
		/// Backing store for DialogResult; only derived types can set it.
		/// </summary>
		DialogResult Result;

		public DialogResult DialogResult {
			get { return Result; }
			protected set { Result = value; }
		}

		/// <summary>
		/// Reports false whatever a checkbox holds.
		/// </summary>
		public bool Checked {
			get { return false; }
		}

		/// <summary>
		/// A call with no arguments binds to this constructor, not to the one with an optional
		/// owner, so the owner comes from DialogService.GetParentWindow.
		/// </summary>
		public MessageBoxAdapter() {
			m_owner = DialogService.GetParentWindow();
		}

		public MessageBoxAdapter(Window owner = null) {
			m_owner= owner;
		}

		public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, string cbText, ref bool cbChecked) {
			return Show(text, caption, buttons, icon, defaultButton, cbText, cbChecked, null);
		}

		public void Close() {
		}

		/// <summary>
		/// OK and OKCancel map to the Gtk sets of the same name. AbortRetryIgnore and any value
		/// outside the listed cases throw ArgumentOutOfRangeException.
		/// </summary>
		static Buttons ToGtkButtons(MessageBoxButtons type) {
			switch (type) {
				case MessageBoxButtons.OK:
					return Buttons.Ok;

				case MessageBoxButtons.OKCancel:
					return Buttons.OkCancel;

				case MessageBoxButtons.AbortRetryIgnore:
					throw new ArgumentOutOfRangeException("type");

				case MessageBoxButtons.YesNoCancel:
					return Buttons.YesNo;

				case MessageBoxButtons.YesNo:
					return Buttons.YesNo;

				case MessageBoxButtons.RetryCancel:
					return Buttons.Cancel;

				default:
					throw new ArgumentOutOfRangeException("type");
			}
		}

		/// <summary>
		/// Switches on the integer value of the response. Ok and Accept give OK. Cancel, Reject and
		/// DeleteEvent give Cancel, so closing the window counts as a cancel. Yes and No map
		/// across. Help, Apply, Close and any other value throw.
		/// </summary>
		public static DialogResult ToDialogResult(ResponseType type) {
			switch ((int)type) {
				case (int)ResponseType.None:
					return System.Windows.Forms.DialogResult.None;
				case (int)ResponseType.Reject:
					return System.Windows.Forms.DialogResult.Cancel;
				case (int)ResponseType.Accept:
					return System.Windows.Forms.DialogResult.OK;
				case (int)ResponseType.DeleteEvent:
					return System.Windows.Forms.DialogResult.Cancel;
				case (int)ResponseType.Ok:
					return System.Windows.Forms.DialogResult.OK;
				case (int)ResponseType.Cancel:
					return System.Windows.Forms.DialogResult.Cancel;
				case (int)ResponseType.Yes:
					return System.Windows.Forms.DialogResult.Yes;
				case (int)ResponseType.No:
					return System.Windows.Forms.DialogResult.No;
				default:
					throw new ArgumentOutOfRangeException("type");

				case (int)ResponseType.Help:
				case (int)ResponseType.Apply:
				case (int)ResponseType.Close:
					throw new ArgumentOutOfRangeException("type");

			}
		}

		/// <summary>
		/// None becomes Gtk's Other type; any icon outside the five listed cases throws.
		/// </summary>
		static MessageType ToGtkIcon(MessageBoxIcon type) {
			switch (type) {
				case MessageBoxIcon.None:
					return MessageType.Other;

				case MessageBoxIcon.Question:
					return MessageType.Question;

				case MessageBoxIcon.Warning:
					return MessageType.Warning;

				case MessageBoxIcon.Information:
					return MessageType.Info;

				case MessageBoxIcon.Error:
					return MessageType.Error;

				default:
					throw new ArgumentOutOfRangeException("type");
			}
		}
	}
}
