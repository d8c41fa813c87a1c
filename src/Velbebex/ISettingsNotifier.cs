using System;

namespace Velbebex
{
	/// <summary>Settings that can be loaded, saved and reset, and that tell when they change.</summary>
	interface ISettingsNotifier
	{
		void LoadSettings();

		void SaveChanges();

		void Reset();

		event Action SettingsChanged;
	}
}
