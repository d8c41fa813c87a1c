using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using ArbIface;
using CommonPlink;
using DGLib;
using Gtk;
using Velbebex;
using Velbebex.ErrorReporting;
using Velbebex.Extensions;
using Velbebex.Files;
using Velbebex.Formatting;
using Velbebex.Graphing;
using Velbebex.Interfaces;
using Velbebex.IO;
using Velbebex.GarraRio;
using Velbebex.GarraRio.CaptureWindows;
using Velbebex.GarraRio.Controls;
using Velbebex.GarraRio.Presenters;
using Velbebex.GarraRio.Properties;
using Velbebex.GarraRio.ViewModels;
using Velbebex.GarraRio.Views;
using Velbebex.Pls;
using Velbebex.Resources;
using Velbebex.UsageStats;

internal partial class TestTracker : TestManager, IDisposable
{
	public event System.Action TestsComplete;
	public void AddTest(PlsTest test){}
	public void RemoveTest(PlsTest test){}
}

/// <summary>
/// FileDialog wraps the operations of FileChooserDialog to provide a similar interface to FileDialog
/// </summary>
internal abstract class FileDialogBase : IFileDialog, IDisposable
{
	protected Gtk.FileChooserDialog fileDialog;

	private Gtk.Window owner;

	public Gtk.Window GetOwnerWindow()
	{
		return owner;
	}

	public void SetOwnerWindow(Gtk.Window value)
	{
		owner = value;
	}

	/// <summary>
	/// Gets or sets a value indicating whether the dialog box automatically
	/// adds an extension to a file name if the user omits the extension.
	/// </summary>
	/// <value>
	/// true if the dialog box automatically adds an extension to a file name
	/// if the user omits the extension; otherwise, false. The default value
	/// depends on the dialog box derived class.
	/// </value>
	public bool AddExtension {get; set;}

	/// <summary>
	/// Gets or sets a value indicating whether the dialog box displays a warning
	/// if the user specifies a file name that does not exist.
	/// </summary>
	/// <value>
	/// true if the dialog box displays a warning if the user specifies a file
	/// name that does not exist; otherwise, false. The default value depends
	/// on the dialog box derived class.
	/// </value>
	public bool CheckFileExists {get; set;}

	/// <summary>
	/// Gets or sets a value indicating whether the dialog box displays a warning
	/// if the user specifies a path that does not exist.
	/// </summary>
	/// <value>
	/// true if the dialog box displays a warning when the user specifies a path
	/// that does not exist; otherwise, false.
	/// </value>
	public bool CheckPathExists {get; set;}

	/// <summary>
	/// Gets or sets the default file name extension.
	/// </summary>
	/// <value>
	/// The default file name extension.
	/// </value>
	public string DefaultExt {get; set;}

	/// <summary>
	/// Gets or sets a value indicating whether the dialog box returns the location
	/// of the file referenced by the shortcut or whether it returns the location
	/// of the shortcut (.lnk).
	/// </summary>
	/// <value>
	///   <c>true</c> if [dereference links]; otherwise, <c>false</c>.
	/// </value>
	public bool DereferenceLinks {get; set;}

	public string FileName {get; set;}

	/// <summary>
	/// Gets or sets the filter for file names.
	/// </summary>
	/// <value>
	/// The filter.
	/// </value>
	public string Filter {get; set;}

	/// <summary>
	/// Gets or sets the file name extension filter.
	/// </summary>
	/// <value>
	/// The index of the filter.
	/// </value>
	public int FilterIndex {get; set;}

	/// <summary>
	/// Gets or sets the initial directory for dialog
	/// </summary>
	/// <value>
	/// The initial directory
	/// </value>
	public string InitialDirectory {get; set;}

	/// <summary>
	/// Gets or sets a value indicating whether the dialog box restores the current
	/// directory before closing.
	/// </summary>
	/// <value>
	/// true if the dialog box restores the current directory before closing;
	/// otherwise false. The default is false.
	/// </value>
	public bool RestoreDirectory {get; set;}

	/// <summary>
	/// Gets or sets the file dialog box title.
	/// </summary>
	/// <value>
	/// The title.
	/// </value>
	public string Title {get; set;}

	/// <summary>
	/// Gets or sets a value indicating whether the dialog box accepts only valid
	/// Win32 file names.
	/// </summary>
	/// <value>
	///   <c>true</c> if [validate names]; otherwise, <c>false</c>.
	/// </value>
	public bool ValidateNames {get; set;}

	protected List<string> filePatterns;

	public FileDialogBase()
	{
	}

	/// <summary>
	/// Builds one Gtk.FileFilter per name/pattern pair in Filter, in the form
	/// "Name|pat1;pat2|Name2|pat3". Filter must not be null and must hold an even number of '|'
	/// parts, because each pass reads two of them.
	/// </summary>
	private void ParseFilter()
	{
		filePatterns = new List<string>();
		string[] filterParts = Filter.Split('|');
		for (int i = 0; i < filterParts.Length; i++)
		{
			Gtk.FileFilter filter = new Gtk.FileFilter();
			filter.Name = filterParts[i];
			// The ++i makes the loop step over the pattern part as well, so i always lands on a
			// name. For "Text|*.txt; *.log" the filter is named "Text" and gets the patterns
			// "*.txt" and "*.log".
			string[] extParts = filterParts[++i].Split(';');
			foreach (string extPart in extParts)
			{
				// Spaces are removed so that "*.txt; *.log" gives clean patterns. filePatterns
				// keeps each pattern without its '*', so "*.txt" is stored as ".txt".
				string no_spaces = extPart.Replace(" ", string.Empty);
				filter.AddPattern(no_spaces);
				filePatterns.Add(no_spaces.Replace("*", string.Empty));
			}
			// Filters are added in the same order as Filter, so their positions line up with the
			// order of the Filter pairs.
			fileDialog.AddFilter(filter);
		}
	}

	/// <summary>
	/// Destroy closes the GTK dialog before the managed wrapper is disposed.
	/// </summary>
	public void Dispose()
	{
		fileDialog.Destroy();
		fileDialog.Dispose();
	}
}

/// <summary>
/// Provides a common dialog box that allows the user to specify the path and file name
/// to save the data to
/// </summary>
internal class SaveFileDialog : FileDialogBase, ISaveFileDialog
{
	/// <summary>
	/// Gets or sets a value indicating whether the dialog box prompts the user for
	/// permission to create a file
	/// </summary>
	/// <value>
	/// 	<c>true</c> if [create prompt]; otherwise, <c>false</c>.
	/// </value>
	public bool CreatePrompt {get; set;}

	/// <summary>
	/// Gets or sets a value indicating whether the dialog box prompts the user for
	/// permission to overwrite a file with the same name.
	/// </summary>
	/// <value>
	/// 	<c>true</c> if [overwrite prompt]; otherwise, <c>false</c>.
	/// </value>
	public bool OverwritePrompt {get; set;}
}

/// <summary>
/// Represents a common dialog box that allows the user to specify options for saving a file
/// </summary>
internal class CustomSaveFileDialog : SaveFileDialog, ICustomSaveFileDialog
{
	public ISaveFileDialog SaveDialog
	{
		// The dialog is its own save dialog, so both views refer to the same object and the same
		// settings.
		get { return this; }
	}

	/// <summary>
	/// Occurs when [file filter index changed].
	/// </summary>
	public event Action<int> FilterIndexChanged;
}

internal class DialogHost : IDialogWrapper
{
	protected Gtk.Window owner;

	public DialogHost(Gtk.Window parent = null)
	{
		this.owner = parent;
	}
}

internal class SaveDialogFactory : ViewFactory
{
	public override ISaveFileDialog CreateSaveFileDialog()
	{
		return new SaveFileDialog();
	}

	/// <summary>
	/// The extender control is not used, so the returned dialog is the same as a plain custom save
	/// dialog.
	/// </summary>
	public override ICustomSaveFileDialog CreateCustomSaveFileDialog(ISaveExtender extenderControl)
	{
		return new CustomSaveFileDialog();
	}

	public override ISaveExtender CreateSaveExtender(ISaveManager manager)
	{
		return new SaveExtender(manager);
	}
}

internal partial class PreferenceDialog : Gtk.Dialog, IPreferencesDialogGui
{
	private void RestoreDefaults(object sender, EventArgs e)
	{
		viewModel.RestoreDefaults();
		Logger.Write(TraceLevel.Info, "Preference Dialog Reset");
	}

	/// <summary>
	/// The dialog is destroyed only when the view model asks to close after saving, so a failed
	/// save can keep it open.
	/// </summary>
	private void Ok(object sender, EventArgs e)
	{
		viewModel.SavePreferencesAndClose();
		if (viewModel.IsCloseRequested)
		{
			Destroy();
		}
	}

	private void Cancel(object sender, EventArgs e)
	{
		Destroy();
	}

	private void Apply(object sender, EventArgs e)
	{
		// Saves and destroys the dialog only when the view model asks to close.
		viewModel.SavePreferencesAndClose();
		if (viewModel.IsCloseRequested)
		{
			Destroy();
		}
	}

	/// <summary>
	/// Sets the max recent files.
	/// </summary>
	/// <param name="value">The value.</param>
	public void SetMaxRecentFiles(int value) {}

	/// <summary>
	/// Sets the default print text.
	/// </summary>
	/// <param name="str">The STR.</param>
	/// <param name="str2">The STR2.</param>
	/// <param name="str3">The STR3.</param>
	/// <param name="image">The image.</param>
	public void SetDefaultPrintText(string str, string str2, string str3, System.Drawing.Image image) {}

	/// <summary>
	/// Sets the device record mode.
	/// </summary>
	/// <param name="value">The value.</param>
	public void SetDeviceRecordMode(bool value) {}

	/// <summary>
	/// Gets or sets a value indicating whether [apply enabled].
	/// </summary>
	/// <value>
	/// 	<c>true</c> if [apply enabled]; otherwise, <c>false</c>.
	/// </value>
	public bool ApplyEnabled {get; set;}
}

/// <summary>
/// Gets the gui controls for the resource
/// </summary>
internal partial class SlowSamplingPanel : IPreferencesGeneralTabGui
{
	public PreferencesGeneralTabViewModel GetPanelModel()
	{
		return viewModel;
	}

	void slowSamplingTransition_SelectedIndexChanged(object sender, EventArgs e)
	{
		viewModel.SlowSamplingTransition = slowSamplingTransition.SelectedCollectTime;
	}

	void slowSampDisplay_CheckedChanged(object sender, EventArgs e)
	{
		viewModel.IsSlowSampleGraphDisplayEnabled = slowSampDisplay.Checked;
	}

	public void PopulateSlowSampTransChoices(CollectionTime[] collectionTimes)
	{
		slowSamplingTransition.FillByTimePeriod(collectionTimes);
	}

	public void SetSlowSamplingTransition(CollectionTime collectiontime)
	{
		slowSamplingTransition.Set(collectiontime);
	}

	/// <summary>
	/// A null transition shows the unknown-time text instead. FormatTimes is cleared before the
	/// transition is turned into text, so the label uses the unformatted time.
	/// </summary>
	public void PopulateSlowSampTransForCurrentDevice(CollectionTime transition)
	{
		if (transition == null)
		{
			labelSlowSamplingTransitionValue.Text = Velbebex.GarraRio.Properties.Resources.UnknownTime;
			return;
		}
		transition.FormatTimes = false;
		labelSlowSamplingTransitionValue.Text = Velbebex.GarraRio.Properties.Resources.TimeBelowBeforeSwitching + " " + transition;
	}

	public void SetSlowSamplingDisplay(bool enabled)
	{
		slowSampDisplay.Checked = enabled;
	}
}

internal class SaveExtender : ISaveExtender
{
	/// <summary>
	/// Constructs a new instance of a <see cref="SaveExtender"/>
	/// </summary>
	/// <param name="interfaceManager">A reference to the <see cref="ISaveManager"/></param>
	public SaveExtender(ISaveManager interfaceManager)
	{
		this.list_of_buffer_indexes = new List<int>();
		for (int i = 1; i <= interfaceManager.CurrentCaptureWindow.CircularBuffer.NumElements; i++)
		{
			this.list_of_buffer_indexes.Add(i);
		}
	}

	public void SetFileProperties(SaveFileData fd, ICustomSaveFileDialog sfd, bool showFileSize) {}

	public SavePreferenceOption SavePreference
	{
		get { return SavePreferenceOption.AllSignals; }
	}

	public bool SaveOnlyVisibleRegion
	{
		get { return false; }
	}

	List<int> list_of_buffer_indexes;
	/// <summary>
	/// Returns the same list instance on every call, so changes a caller makes to it are seen by
	/// later readers.
	/// </summary>
	public List<int> SaveBufferRange
	{
		get
		{
			return list_of_buffer_indexes;
		}
	}
}

internal class DragDropHandler : RecordMapsViewQuery
{
	public void DragEnter(System.Windows.Forms.DragEventArgs e)
	{
	}

	public bool DragDrop(System.Windows.Forms.DragEventArgs e)
	{
		return false;
	}

	public bool DragOver(System.Windows.Forms.DragEventArgs e)
	{
		return false;
	}
}

internal class RecentFilesMenu : Gtk.MenuItem, IDynamicMenuItem
{
	private Gtk.Menu menu;

	public RecentFilesMenu(string label)
		: base (label)
	{
		menu = new Gtk.Menu();
		Submenu = menu;
	}

	/// <summary>
	/// Returns the position of the sender among the submenu items. Throws ArgumentException when
	/// the sender is not one of them.
	/// </summary>
	public int IndexOfSender(object sender)
	{
		for (int i = 0; i < menu.Children.Length; i++)
		{
			if (sender == menu.Children[i])
			{
				return i;
			}
		}
		throw new ArgumentException("sender");
	}

	/// <summary>
	/// Items are appended, so the index from IndexOfSender follows the order in which items were
	/// added. The image must not be null because it is converted to a pixbuf.
	/// </summary>
	public void AddMenuItem(string truncName, System.Drawing.Image image, EventHandler fileClick)
	{
		var item = new Gtk.ImageMenuItem(truncName);
		item.Activated += fileClick;
		item.Image = new Gtk.Image(image.ToPixbuf());
		menu.Add(item);
		// ShowAll is needed because GTK widgets that are added stay hidden until they are shown.
		menu.ShowAll();
	}

	public void ClearItems()
	{
		// Always removes the first child and reads the array again, so the loop ends when the menu
		// is empty.
		while (menu.Children.Length > 0)
		{
			menu.Remove(menu.Children[0]);
		}
	}

	public bool Enabled
	{
		set
		{
		}
	}

	public int ItemCount
	{
		get { return menu.Children.Length; }
	}
}

/// <summary>
/// View for the size and location Dialog
/// </summary>
internal partial class ViewModelDialog : Dialog, IView<SizeAndLocationViewModel>
{
	public SizeAndLocationViewModel ViewModel {get; set;}
	private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		UpdateGraphicalDetailsFromViewModel();
	}
	/// <summary>
	/// On Cancel the view model values are reset before the base response is raised, so response
	/// handlers see the reset state.
	/// </summary>
	protected override void OnResponse(ResponseType response_id)
	{
		if (response_id == ResponseType.Cancel)
		{
			ViewModel.ResetValues();
		}
		base.OnResponse(response_id);
	}
}

public class ConfigurationNotebook : StarterView
{
	private Gtk.Notebook underlying;

	public Gtk.Widget GetNotebook()
	{
		return underlying;
	}

	/// <summary>
	/// Tabs are placed at the bottom of the notebook.
	/// </summary>
	public ConfigurationNotebook()
	{
		underlying = new Notebook();
		underlying.TabPos = PositionType.Bottom;
	}

	public event System.Action ConfigurationChanged;

	/// <summary>
	/// Keeps exactly one tab per shim that has a configuration and shows its viewport and channel.
	/// With no tab yet and a displayable config, a tab is created. With a tab and a removal or a
	/// config that is no longer displayable, the tab is removed. With a tab and a still displayable
	/// config, the tab is rebuilt so its title and content follow the new config.
	/// </summary>
	public void ConfigurationsChanged(SmartViewShim shim, bool removed)
	{
		// Looks up the existing page by its shim with Equals, so a shim that compares equal to
		// another one maps to the same tab.
		StarterViewContainerGtk existingPage = underlying.Children.OfType<StarterViewContainerGtk>().FirstOrDefault(x => x.ShimPage.Equals(shim));
		StarterViewContainerGtk addedPage = null;
		if (existingPage == null && shim.Config.IsNotNull && shim.Config.IsViewportAndChannelDisplayed)
		{
			addedPage = CreateTab(shim);
		}
		else if (existingPage != null && (removed || (!shim.Config.IsNotNull || !shim.Config.IsViewportAndChannelDisplayed)))
		{
			RemoveTab(existingPage);
		}
		else if (existingPage != null)
		{
			RemoveTab(existingPage);
			addedPage = CreateTab(shim);
		}
		// Listeners are told before the new page is selected, so during the callback the notebook
		// still shows the previous current page.
		if (ConfigurationChanged != null)
		{
			ConfigurationChanged();
		}
		// The new tab is selected only when one was created. A removal leaves the selection to the
		// notebook.
		if (addedPage != null)
		{
			underlying.CurrentPage = underlying.PageNum(addedPage);
		}
	}

	/// <summary>
	/// Adds an Viewport to this control.
	/// </summary>
	/// <param name="shim">Object which provides index of viewport</param>
	/// <returns></returns>
	public StarterViewContainerGtk CreateTab(SmartViewShim shim)
	{
		var viewport = new SignalPolygonForm(shim);
		StarterViewContainerGtk view = new StarterViewContainerGtk(viewport);
		underlying.AppendPage(view, new Gtk.Label(viewport.ViewportTitleText));
		return view;
	}

	/// <summary>
	/// Removes the Viewport.
	/// </summary>
	/// <param name="container">The viewport container.</param>
	public void RemoveTab(StarterViewContainerGtk container)
	{
		underlying.Remove(container);
		container.Dispose();
	}

	/// <summary>
	/// Used to Clear all Viewports
	/// </summary>
	public void Clear()
	{
		// Children returns an array, so removing tabs while looping over it does not skip any
		// pages. Every child is expected to be a StarterViewContainerGtk, otherwise the cast
		// throws.
		foreach (Widget child in underlying.Children)
		{
			RemoveTab((StarterViewContainerGtk)child);
		}
	}
}

/// <summary>
/// Gets the association between persistence control (Gui Level) and associated
/// business class
/// </summary>
internal class PersistenceOptionsDialog : Table2, PersistanceConfigurationControl
{
	private ISaveManager interfaceManager;
	private PersistanceConfigurationControlAdapter adaptor;
	private Gtk.Table layoutTable = new Gtk.Table(5, 2, false);
	private TypedComboBox<string> _comboModes = new TypedComboBox<string>();
	private Gtk.SpinButton _decayTick = new Gtk.SpinButton(new Gtk.Adjustment(0, 0, 100, 1, 1, 0), 1, 0);
	private Gtk.HScale _scrollBarSaturation = new Gtk.HScale(new Gtk.Adjustment(0, 0, 100, 1, 1, 0));
	private Gtk.HScale _scrollBarMinIntensity = new Gtk.HScale(new Gtk.Adjustment(0, 0, 100, 1, 1, 0));
	private Gtk.Frame _customGroupBox;
	private Gtk.Table customControl = new Gtk.Table(5, 2, false);
	private TypedComboBox<string> _comboLineDrawing = new TypedComboBox<string>();
	private TypedComboBox<string> _comboColourScheme = new TypedComboBox<string>();
	private TypedComboBox<string> _comboColourMode = new TypedComboBox<string>();
	private TypedComboBox<string> _comboDataHold = new TypedComboBox<string>();
	private TypedComboBox<string> _comboPersistanceMode = new TypedComboBox<string>();

	/// <summary>
	/// Builds a two-column table of label and control rows. Rows 0 to 3 hold the mode, decay,
	/// saturation and minimum intensity. Row 4 holds a frame that spans both columns and has its
	/// own table for the custom settings.
	/// </summary>
	public PersistenceOptionsDialog(ISaveManager interfaceManager, Gtk.Widget owner)
        : base ("Persistence Options", owner)
	{
		this.interfaceManager = interfaceManager;
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GarraRio.GarraRioResources));
		Add(layoutTable);
		uint rows = 0;
		Label _labelMode = new Gtk.Label(resources.GetString("_labelMode.Text"));
		_labelMode.SetAlignment(0.0f, 0.5f);
		layoutTable.Attach(_labelMode, 0, 1, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		layoutTable.Attach(_comboModes, 1, 2, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		rows++;
		Label _labelDecayTick = new Gtk.Label(resources.GetString("_labelDecayTick.Text"));
		_labelDecayTick.SetAlignment(0.0f, 0.5f);
		layoutTable.Attach(_labelDecayTick, 0, 1, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		layoutTable.Attach(_decayTick, 1, 2, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		rows++;
		Label _labelSaturation = new Gtk.Label(resources.GetString("_labelSaturation.Text"));
		_labelSaturation.SetAlignment(0.0f, 0.5f);
		layoutTable.Attach(_labelSaturation, 0, 1, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		layoutTable.Attach(_scrollBarSaturation, 1, 2, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		rows++;
		Label _labelMinIntensity = new Gtk.Label(resources.GetString("_labelMinIntensity.Text"));
		_labelMinIntensity.SetAlignment(0.0f, 0.5f);
		layoutTable.Attach(_labelMinIntensity, 0, 1, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		layoutTable.Attach(_scrollBarMinIntensity, 1, 2, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		rows++;
		_customGroupBox = new Gtk.Frame(resources.GetString("_groubBoxCustom.Text"));
		_customGroupBox.Add(customControl);
		layoutTable.Attach(_customGroupBox, 0, 2, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		// The row counter starts again at 0 because the next rows go into the inner table of the
		// frame, not into layoutTable.
		rows = 0;
		Label _labelLineDrawing = new Gtk.Label(resources.GetString("_labelLineDrawing.Text"));
		_labelLineDrawing.SetAlignment(0.0f, 0.5f);
		customControl.Attach(_labelLineDrawing, 0, 1, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		customControl.Attach(_comboLineDrawing, 1, 2, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		rows++;
		Label _labelColourScheme = new Gtk.Label(resources.GetString("_labelColourScheme.Text"));
		_labelColourScheme.SetAlignment(0.0f, 0.5f);
		customControl.Attach(_labelColourScheme, 0, 1, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		customControl.Attach(_comboColourScheme, 1, 2, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		rows++;
		Label _labelBackground = new Gtk.Label(resources.GetString("_labelBackground.Text"));
		_labelBackground.SetAlignment(0.0f, 0.5f);
		customControl.Attach(_labelBackground, 0, 1, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		customControl.Attach(_comboColourMode, 1, 2, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		rows++;
		Label _labelDataHold = new Gtk.Label(resources.GetString("_labelDataHold.Text"));
		_labelDataHold.SetAlignment(0.0f, 0.5f);
		customControl.Attach(_labelDataHold, 0, 1, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		customControl.Attach(_comboDataHold, 1, 2, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		rows++;
		Label _labelPersistanceMode = new Gtk.Label(resources.GetString("_labelPersistanceMode.Text"));
		_labelPersistanceMode.SetAlignment(0.0f, 0.5f);
		customControl.Attach(_labelPersistanceMode, 0, 1, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		customControl.Attach(_comboPersistanceMode, 1, 2, rows, rows + 1, AttachOptions.Shrink, AttachOptions.Shrink, 2, 2);
		resources.ReleaseAllResources();
		// The adaptor is created last, after every control exists, since it is given this instance
		// and may call back into it.
		adaptor = new PersistanceConfigurationControlAdapter(this);
	}

	private void _comboModes_SelectedIndexChanged(object sender, EventArgs e)
	{
		string selectedMode = _comboModes.ActiveText;
		// The adaptor is updated only when the selected text differs from its current mode. This
		// avoids a redundant write when the combo is set to the value it already holds.
		if (this.adaptor.EnumToString() != selectedMode)
		{
			this.adaptor.StringToEnum(selectedMode);
		}
	}

	private void _decayTick_ValueChanged(object sender, EventArgs e)
	{
		// The spin value is narrowed to short. The values fit because the range comes from
		// DecayTicksRange.
		short decayVal = (short)_decayTick.ValueAsInt;
		if (adaptor.PersistanceConfig.DecayTicks != decayVal)
		{
			adaptor.PersistanceConfig.DecayTicks = decayVal;
		}
	}

	private void _scrollBarSaturation_ValueChanged(object sender, EventArgs e)
	{
		// The scale value is a double. It is rounded to the nearest whole number before it is
		// compared with Saturation and stored.
		short val = (short)System.Math.Round(_scrollBarSaturation.Value);
		if (adaptor.PersistanceConfig.Saturation != val)
		{
			adaptor.PersistanceConfig.Saturation = val;
		}
	}

	private void _scrollBarMinIntensity_ValueChanged(object sender, EventArgs e)
	{
		// The value is narrowed to byte, so MinIntensityRange must stay within 0 to 255 or the
		// value wraps.
		var val = (byte)System.Math.Round(_scrollBarMinIntensity.Value);
		if (adaptor.PersistanceConfig.MinIntensity != val)
		{
			adaptor.PersistanceConfig.MinIntensity = val;
		}
	}

	private void _comboLineDrawing_SelectedIndexChanged(object sender, EventArgs e)
	{
		this.adaptor.LineDraw(_comboLineDrawing.ActiveText);
	}

	private void _comboColourScheme_SelectedIndexChanged(object sender, EventArgs e)
	{
		this.adaptor.ColourScheme(_comboColourScheme.ActiveText);
	}

	private void _comboColourMode_SelectedIndexChanged(object sender, EventArgs e)
	{
		this.adaptor.ColourMode(_comboColourMode.ActiveText);
	}

	private void _comboDataHold_SelectedIndexChanged(object sender, EventArgs e)
	{
		this.adaptor.DataHold(_comboDataHold.ActiveText);
	}

	private void _comboPersistanceMode_SelectedIndexChanged(object sender, EventArgs e)
	{
		this.adaptor.PersistanceMode(_comboPersistanceMode.ActiveText);
	}

	/// <summary>
	/// Updates the enabeled states of interface controls
	/// </summary>
	public void UpdateEnabledStates()
	{
		_customGroupBox.Sensitive = this.adaptor.CustomEnabled();
		_comboDataHold.Sensitive = this.adaptor.PersistanceModeEnabled();
		_decayTick.Sensitive = this.adaptor.DecayTickEnabled();
		_comboLineDrawing.Sensitive = this.adaptor.LineDrawingEnabled();
		_scrollBarMinIntensity.Sensitive = this.adaptor.MinIntensityEnabled();
		_scrollBarSaturation.Sensitive = this.adaptor.SaturationEnabled();
	}

	/// <summary>
	/// Configures the GUI from the adaptor
	/// </summary>
	public void ConfigureGui()
	{
		_comboModes.Changed -= _comboModes_SelectedIndexChanged;
		// The adaptor lists are converted with 'as List<string>', so each one must be a
		// List<string>. Any other type gives null, and ToArray then throws.
		_comboModes.FillWithStrings((adaptor.Modes as List<string>).ToArray());
		_comboModes.SetToActiveText(adaptor.ModesEnum);
		_comboModes.Changed += _comboModes_SelectedIndexChanged;
		_decayTick.ValueChanged -= _decayTick_ValueChanged;
		// The range is set before the value, so the value is not clamped to the range the control
		// was built with (0 to 100).
		_decayTick.SetRange(adaptor.PersistanceConfig.DecayTicksRange.Min, adaptor.PersistanceConfig.DecayTicksRange.Max);
		_decayTick.Value = adaptor.PersistanceConfig.DecayTicks;
		_decayTick.ValueChanged += _decayTick_ValueChanged;
		_scrollBarSaturation.ValueChanged -= _scrollBarSaturation_ValueChanged;
		_scrollBarSaturation.SetRange(adaptor.PersistanceConfig.SaturationRange.Min, adaptor.PersistanceConfig.SaturationRange.Max);
		_scrollBarSaturation.Value = adaptor.PersistanceConfig.Saturation;
		_scrollBarSaturation.ValueChanged += _scrollBarSaturation_ValueChanged;
		_scrollBarMinIntensity.ValueChanged -= _scrollBarMinIntensity_ValueChanged;
		_scrollBarMinIntensity.SetRange(adaptor.PersistanceConfig.MinIntensityRange.Min, adaptor.PersistanceConfig.MinIntensityRange.Max);
		_scrollBarMinIntensity.Value = adaptor.PersistanceConfig.MinIntensity;
		_scrollBarMinIntensity.ValueChanged += _scrollBarMinIntensity_ValueChanged;
		_comboLineDrawing.Changed -= _comboLineDrawing_SelectedIndexChanged;
		_comboLineDrawing.FillWithStrings((adaptor.LineDrawings as List<string>).ToArray());
		_comboLineDrawing.SetToActiveText(adaptor.LineDrawingEnum);
		_comboLineDrawing.Changed += _comboLineDrawing_SelectedIndexChanged;
		_comboColourScheme.Changed -= _comboColourScheme_SelectedIndexChanged;
		_comboColourScheme.FillWithStrings((adaptor.ColourSchemes as List<string>).ToArray());
		_comboColourScheme.SetToActiveText(adaptor.ColourSchemeEnum);
		_comboColourScheme.Changed += _comboColourScheme_SelectedIndexChanged;
		_comboColourMode.Changed -= _comboColourMode_SelectedIndexChanged;
		_comboColourMode.FillWithStrings((adaptor.ColourModes as List<string>).ToArray());
		_comboColourMode.SetToActiveText(adaptor.ColourModeEnum);
		_comboColourMode.Changed += _comboColourMode_SelectedIndexChanged;
		_comboDataHold.Changed -= _comboDataHold_SelectedIndexChanged;
		_comboDataHold.FillWithStrings((adaptor.DataHolds as List<string>).ToArray());
		_comboDataHold.SetToActiveText(adaptor.DataHoldEnum);
		_comboDataHold.Changed += _comboDataHold_SelectedIndexChanged;
		_comboPersistanceMode.Changed -= _comboPersistanceMode_SelectedIndexChanged;
		_comboPersistanceMode.FillWithStrings((adaptor.PersistanceModes as List<string>).ToArray());
		_comboPersistanceMode.SetToActiveText(adaptor.PersistanceModeEnum);
		_comboPersistanceMode.Changed += _comboPersistanceMode_SelectedIndexChanged;
	}

	/// <summary>
	/// Configures the bindings
	/// </summary>
	public void ConfigureBindings() {}
	public void SuspendLayout() {}
	public void ResumeLayout(bool performLayout) {}

	public void ShowWithCurrentConfig()
	{
		// With no capture window, or a null-object window, the adaptor keeps whatever config it
		// already had.
		if (interfaceManager.CurrentCaptureWindow != null && !interfaceManager.CurrentCaptureWindow.IsNull)
		{
			adaptor.PersistanceConfig = interfaceManager.CurrentCaptureWindow.PersistanceConfig;
		}
		this.ShowAll();
	}
}

internal partial class ToolWindowContainer : Gtk.HBox, IToolWindow
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ToolWindowContainer"/> class.
	/// </summary>
	/// <param name="owner">The owner.</param>
	public ToolWindowContainer(Gtk.Window owner)
	{
		toolContainer = new VBox();
		propertyVertical = new GtkPropertyToolWindow();
		toolWindowViewportResizer = new ToolWindowViewportResizer(this, owner);
		tableLayoutPanelViewport = new TransparentPanel();
		viewportBuddy = new DecodingTableToolWindow(owner);
		Add(toolContainer);
		this.PackStart(propertyVertical, false, false, 0);
	}

	public event EventHandler ToolWindowTableResize;

	/// <summary>
	/// Gets the decoding table viewport buddy.
	/// </summary>
	/// <value>
	/// The decoding table viewport buddy.
	/// </value>
	public GarraRio.GarraRioViewModelLib.DecodingTableToolWindow DecodingTableToolWindow
	{
		get
		{
			return viewportBuddy;
		}
	}

	/// <summary>
	/// Gets the view properties GUI.
	/// </summary>
	/// <value>
	/// The view properties GUI.
	/// </value>
	public PropertyToolWindowGui ViewPropertiesGui
	{
		get
		{
			return propertyVertical;
		}
	}

	/// <summary>
	/// Sets a value indicating whether the properties panel is visible.
	/// </summary>
	/// <value>
	/// <c>true</c> if visible; otherwise, <c>false</c>.
	/// </value>
	public bool PropertiesVisible
	{
		set
		{
			propertyVertical.VisibilityTrigger(value);
		}
	}

	/// <summary>
	/// Gets or sets the size of the minimum.
	/// </summary>
	/// <value>
	/// The size of the minimum.
	/// </value>
	public System.Drawing.Size MinimumSize
	{
		get
		{
			return new System.Drawing.Size(
				base.Allocation.Size.Width, 
				base.Allocation.Size.Height);
		}

		set
		{
		}
	}

	/// <summary>
	/// Gets the size.
	/// </summary>
	/// <value>
	/// The size.
	/// </value>
	public System.Drawing.Size Size
	{
		get
		{
			return new System.Drawing.Size(
				base.Allocation.Size.Width, 
				base.Allocation.Size.Height);
		}
	}

	/// <summary>
	/// Gets the size of the client.
	/// </summary>
	/// <value>
	/// The size of the client.
	/// </value>
	public System.Drawing.Size ClientSize
	{
		get
		{
			return new System.Drawing.Size(
				base.Allocation.Size.Width, 
				base.Allocation.Size.Height);
		}
	}

	/// <summary>
	/// X and Y are relative to the parent allocation, not to this widget's own origin.
	/// </summary>
	public System.Drawing.Rectangle GetClientRectangle()
	{
		return new System.Drawing.Rectangle(Allocation.X, Allocation.Y, Allocation.Width, Allocation.Height);
	}

	/// <summary>
	/// Adds the viewport grid GUI.
	/// </summary>
	/// <param name="grid">The grid.</param>
	public void AddViewportGridGui(object grid)
	{
		// Children returns an array, so removing children inside the loop is safe.
		foreach (Widget child in toolContainer.Children)
		{
			toolContainer.Remove(child);
		}
		toolContainer.Add((Widget)grid);
	}

	/// <summary>
	/// Forces the form to invalidate its client area and immediately redraw itself and any child controls.
	/// </summary>
	public void Refresh()
	{
		QueueDraw();
	}
}

internal class ViewportGridFactory : ViewportFactoryBase
{
	protected override IViewport GetViewportChildFactory()
	{
		return new ViewportGtk(this.interfaceManager);
	}

	/// <summary>
	/// The overload is given null for its sixth argument, and each grid gets a new shared info
	/// store.
	/// </summary>
	protected override IViewportGridSmartView GetViewportGridSmartView(CaptureWindowType windowType, IViewportDependancyControl viewportChildFactory, IViewportDataDispatcher captureDataHandler, IViewportGridAutoViewport viewportNewDataRedraw)
	{
		return new ViewportGridGtk(new ViewportGridSharedInfoStore(), this.interfaceManager, viewportChildFactory, captureDataHandler, windowType, null, viewportNewDataRedraw);
	}
}

internal class MaskOverlay : IPolygonBuddy
{
	/// <summary>
	/// Occurs when [on closed].
	/// </summary>
	public event System.Action OnClosed;

	/// <summary>
	/// Occurs when selection of polygon in polygon buddy happens.
	/// </summary>
	public event Action<int> PolygonSelectionChanged;

	/// <summary>
	/// Occurs when selection of point in polygon buddy happens.
	/// </summary>
	public event Action<int> PointSelectionChanged;

	/// <summary>
	/// Occurs when polygon changed.
	/// </summary>
	public event System.Action PolygonChanged;

	/// <summary>
	///  Sets the data mask.
	/// </summary>
	/// <param name="mask">The mask.</param>
	public void SetMask(ViewingWindowMask mask) {}

	/// <summary>
	/// Removes the mask.
	/// </summary>
	/// <param name="position">The position.</param>
	public void RemoveMask(int position) {}

	/// <summary>
	/// Clears the mask.
	/// </summary>
	public void ClearMask() {}

	/// <summary>
	/// Sets the visibility.
	/// </summary>
	/// <param name="visible">if set to <c>true</c> [visible].</param>
	public void SetVisible(bool visible) {}

	/// <summary>
	/// Selects the polygon.
	/// </summary>
	/// <param name="maskIndex">Index of the mask.</param>
	/// <param name="pointIndex">Index of the point.</param>
	public void SelectPolygon(uint maskIndex, uint? pointIndex) {}
}
