using System;
using System.Runtime.ExceptionServices;

namespace GarraRioViews
{
	internal interface IPathChooser
	{
		string ChosenPath {get;}
	}

	internal interface IDialogRunner : IDisposable
	{
		int Run();
	}

	internal enum ViewKind
	{
		Primary = 0,
		Secondary = 1,
		Tertiary = 2,
		Quaternary = 3
	}

	internal enum PanelKind
	{
		Primary = 0,
		Secondary = 1,
		Tertiary = 2,
		Quaternary = 3
	}
}
