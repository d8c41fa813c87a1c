/*
 * Settings store exposing load, save and reset operations plus a SettingsChanged event.
 */
using System;

namespace Velbebex
{
	internal class SettingsStore : ISettingsNotifier
	{
		public void LoadSettings()
		{

		}

		public void SaveChanges()
		{

		}

		public void Reset()
		{

		}

		public event Action SettingsChanged;
	}
}
