/*
 * Builds the colour settings panel: a frame of colour selectors and picker buttons laid out in a
 * 4×4 table, a frame for line style and width, and a clear button, all backed by a ColourPresenter
 * created with this panel and the given ChannelLayout. The presenter pushes lists and selections
 * in through the public Populate and SetSelected methods. Every selector change and button click
 * is forwarded back to one of its methods. Picker buttons open a modal Gtk colour dialog seeded
 * with the presenter's current colour, and the two SetSelected colour calls switch which half of
 * the colour controls is usable.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Velbebex.Common;
using Velbebex.MVVM;

namespace Velbebex
{
  class PersistenceColourPanel : global::Gtk.VBox, IPersistenceColourView
    {
        private ColourPresenter _pViewModel;
        /// <summary>
        /// Window that the colour dialogs are kept above through TransientFor.
        /// </summary>
        private Gtk.Window _owner;
        /// <summary>
        /// Displays the image set through PersistenceGradiantImage; SetPersistenceControlsEnabled
        /// hides it whenever the persistence controls are off.
        /// </summary>
        private Gtk.Image _persistenceGradiantItem;
        private EnumSelector<string> _colourItemView;
        private EnumSelector<string> _origionalColourView;
        private EnumSelector<string> _persistenceHotColourView;
        private EnumSelector<string> _persistenceTepidColourView;
        private EnumSelector<string> _persistenceCoolColourView;
        private EnumSelector<string> _lineItemView;
        private EnumSelector<string> _lineWidthView;
        private Gtk.Button _setOriginalColourButton;
        private Gtk.Button _setPersistenceHotColourButton;
        private Gtk.Button _setPersistenceTepidColourButton;
        private Gtk.Button _setPersistenceCoolColourButton;

        public IColourPresenter GetPresenter()
        {
            return _pViewModel;
        }

        public PersistenceColourPanel(Gtk.Window owner, ChannelLayout layout)
        {
            _persistenceGradiantItem = new Gtk.Image();

            _owner = owner;

            global::System.Resources.ResourceManager resources = new global::System.Resources.ResourceManager(typeof(global::Velbebex.UiResources));
            Gtk.Frame colourFrame = new Gtk.Frame(resources.GetString("$this.Text"));
            this.PackStart(colourFrame, false, false, ((uint)(5)));
            // Four rows and four columns: column 0 holds the colour-item selector in row 0, column
            // 1 the gradient, column 2 the original, hot, tepid and cool selectors in rows 0 to 3,
            // and column 3 their matching buttons.
            Gtk.Table colourTable = new Gtk.Table(((uint)(4)), ((uint)(4)), false);
            colourFrame.Add(colourTable);

            _colourItemView = new EnumSelector<string>();
            _colourItemView.Changed += new System.EventHandler(this.colourItemView_SelectionChanged);
            // Attach takes the left, right, top and bottom cell edges, then fill options and
            // 2-pixel horizontal and vertical padding, so (0,1,0,1) is the single top-left cell.
            colourTable.Attach(_colourItemView, ((uint)(0)), ((uint)(1)), ((uint)(0)), ((uint)(1)), Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, ((uint)(2)), ((uint)(2)));
            // Fixes the width at 31 pixels, while -1 leaves the height unset so the image can take
            // the height of its cell.
            _persistenceGradiantItem.SetSizeRequest(31, -1);
            // Top edge 1 and bottom edge 4 span the hot, tepid and cool rows, so the gradient sits
            // beside those three selectors.
            colourTable.Attach(_persistenceGradiantItem, ((uint)(1)), ((uint)(2)), ((uint)(1)), ((uint)(4)), Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, ((uint)(2)), ((uint)(2)));

            _origionalColourView = new EnumSelector<string>();
            _origionalColourView.Changed += new System.EventHandler(this.colourView_SelectionChanged);
            colourTable.Attach(_origionalColourView, ((uint)(2)), ((uint)(3)), ((uint)(0)), ((uint)(1)), Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, ((uint)(2)), ((uint)(2)));
            _setOriginalColourButton = new Gtk.Button(resources.GetString("buttonSetOriginalColor.Text"));
            _setOriginalColourButton.Clicked += new System.EventHandler(this.buttonSetOriginalColorItem_Click);
            colourTable.Attach(_setOriginalColourButton, ((uint)(3)), ((uint)(4)), ((uint)(0)), ((uint)(1)), Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, ((uint)(2)), ((uint)(2)));

            _persistenceHotColourView = new EnumSelector<string>();
            _persistenceHotColourView.Changed += new System.EventHandler(this.colourView_HotPersistenceSelectionChanged);
            colourTable.Attach(_persistenceHotColourView, ((uint)(2)), ((uint)(3)), ((uint)(1)), ((uint)(2)), Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, ((uint)(2)), ((uint)(2)));
            _setPersistenceHotColourButton = new Gtk.Button(resources.GetString("buttonSetHotPersistenceColor.Text"));
            _setPersistenceHotColourButton.Clicked += new System.EventHandler(this.buttonSetHotPersistenceColorItem_Click);
            colourTable.Attach(_setPersistenceHotColourButton, ((uint)(3)), ((uint)(4)), ((uint)(1)), ((uint)(2)), Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, ((uint)(2)), ((uint)(2)));

            _persistenceTepidColourView = new EnumSelector<string>();
            _persistenceTepidColourView.Changed += new System.EventHandler(this.colourView_TepidPersistenceSelectionChanged);
            colourTable.Attach(_persistenceTepidColourView, ((uint)(2)), ((uint)(3)), ((uint)(2)), ((uint)(3)), Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, ((uint)(2)), ((uint)(2)));
            _setPersistenceTepidColourButton = new Gtk.Button(resources.GetString("buttonSetTepidPersistenceColor.Text"));
            _setPersistenceTepidColourButton.Clicked += new System.EventHandler(this.buttonSetTepidPersistenceColorItem_Click);
            colourTable.Attach(_setPersistenceTepidColourButton, ((uint)(3)), ((uint)(4)), ((uint)(2)), ((uint)(3)), Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, ((uint)(2)), ((uint)(2)));

            _persistenceCoolColourView = new EnumSelector<string>();
            _persistenceCoolColourView.Changed += new System.EventHandler(this.colourView_CoolPersistenceSelectionChanged);
            colourTable.Attach(_persistenceCoolColourView, ((uint)(2)), ((uint)(3)), ((uint)(3)), ((uint)(4)), Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, ((uint)(2)), ((uint)(2)));
            _setPersistenceCoolColourButton = new Gtk.Button(resources.GetString("buttonSetCoolPersistenceColor.Text"));
            _setPersistenceCoolColourButton.Clicked += new System.EventHandler(this.buttonSetCoolPersistenceColorItem_Click);
            colourTable.Attach(_setPersistenceCoolColourButton, ((uint)(3)), ((uint)(4)), ((uint)(3)), ((uint)(4)), Gtk.AttachOptions.Fill, Gtk.AttachOptions.Fill, ((uint)(2)), ((uint)(2)));

            // A second frame for the line selectors is packed below the colour frame with 5 pixels
            // of padding.
            Gtk.Frame lineFrame = new Gtk.Frame(resources.GetString("groupBoxLines.Text"));
            this.PackStart(lineFrame, false, false, ((uint)(5)));
            Gtk.HBox lineBox = new Gtk.HBox(false, 0);
            lineFrame.Add(lineBox);

            // Line style selector on the left; the width label and width selector stack in a
            // column to its right.
            _lineItemView = new EnumSelector<string>();
            _lineItemView.Changed += new System.EventHandler(this._lineItemView_SelectionChanged);
            lineBox.PackStart(_lineItemView, false, false, ((uint)(0)));
            Gtk.VBox lineWidthBox = new Gtk.VBox(false, 0);
            lineBox.Add(lineWidthBox);
            Gtk.Label lineWidthLabel = new Gtk.Label(resources.GetString("labelLineWidth.Text"));
            lineWidthBox.PackStart(lineWidthLabel, false, false, ((uint)(0)));
            _lineWidthView = new EnumSelector<string>();
            _lineWidthView.Changed += new System.EventHandler(this._lineWidthView_SelectionChanged);
            lineWidthBox.PackStart(_lineWidthView, false, false, ((uint)(0)));

            Gtk.Button clearButton = new Gtk.Button(resources.GetString("buttonClear.Text"));
            clearButton.Clicked += new System.EventHandler(this.buttonClear_Click);
            this.PackStart(clearButton, false, false, ((uint)(0)));

            // Created after every widget exists because the presenter is handed this panel; it is
            // assigned before Initialise, so any Changed raised while Initialise fills the
            // selectors reaches a non-null presenter instead of throwing NullReferenceException.
            _pViewModel = new ColourPresenter(this, layout);
            _pViewModel.Initialise();

            resources.ReleaseAllResources();
        }

        /// <summary>
        /// Each picker button reads the presenter's current colour, shows the dialog seeded with it
        /// and passes the result back, so on cancel the unchanged colour is still passed to the
        /// setter.
        /// </summary>
        private void buttonSetCoolPersistenceColorItem_Click(object sender, System.EventArgs e)
        {
            _pViewModel.SetPersistenceCoolColor(BuildColorDialog(_pViewModel.PersistenceCoolColor()));
        }

        private void buttonSetTepidPersistenceColorItem_Click(object sender, System.EventArgs e)
        {
            _pViewModel.SetPersistenceTepidColor(BuildColorDialog(_pViewModel.PersistenceTepidColor()));
        }

        private void buttonSetHotPersistenceColorItem_Click(object sender, System.EventArgs e)
        {
            _pViewModel.SetPersistenceHotColor(BuildColorDialog(_pViewModel.PersistenceHotColor()));
        }

        private void buttonSetOriginalColorItem_Click(object sender, System.EventArgs e)
        {
            _pViewModel.SetOriginalColor(BuildColorDialog(_pViewModel.OriginalColor()));
        }

        /// <summary>
        /// Returns the picked colour when the dialog ends with Ok and otherwise returns original,
        /// so a cancelled or closed dialog leaves the colour as it was.
        /// </summary>
        private System.Drawing.Color BuildColorDialog(System.Drawing.Color original)
        {
            Gdk.Color newColor = new Gdk.Color();
            Gtk.ColorSelectionDialog colorPicker = new Gtk.ColorSelectionDialog("buttonSetOriginalColor.Text");
            colorPicker.Parent = this;
            colorPicker.Modal = true;
            // Modal plus TransientFor keeps the dialog above the owner window and blocks input to
            // it while the dialog is open.
            colorPicker.TransientFor = _owner;

            // Seeds the dialog with the 8-bit red, green and blue of original; its alpha is not
            // carried over.
            colorPicker.ColorSelection.CurrentColor = new Gdk.Color(original.R, original.G, original.B);

            // Run blocks in a nested main loop until the dialog gives a response.
            if ((Gtk.ResponseType)colorPicker.Run() == Gtk.ResponseType.Ok) 
            {
                newColor = colorPicker.ColorSelection.CurrentColor;
                // Gdk channels are 16-bit, so shifting right by 8 keeps the high byte: 0xFFFF
                // becomes 255 and 0x8000 becomes 128. Alpha is always 255, so the result is fully
                // opaque.
                original = System.Drawing.Color.FromArgb(255, newColor.Red >> 8, newColor.Green >> 8, newColor.Blue >> 8);

            }
            // Destroyed on both paths, so the dialog window is removed whether or not a colour was
            // chosen.
            colorPicker.Destroy();

            return original;
        }

        /// <summary>
        /// Passes the selector's string value to the same presenter setter that the hot picker
        /// button calls with a Color; the tepid, cool and original handlers below follow the same
        /// pattern.
        /// </summary>
        private void colourView_HotPersistenceSelectionChanged(object sender, System.EventArgs e)
        {
            _pViewModel.SetPersistenceHotColor(_persistenceHotColourView.CurrentValue);
        }

        private void colourView_TepidPersistenceSelectionChanged(object sender, System.EventArgs e)
        {
            _pViewModel.SetPersistenceTepidColor(_persistenceTepidColourView.CurrentValue);
        }

        private void colourView_CoolPersistenceSelectionChanged(object sender, System.EventArgs e)
        {
            _pViewModel.SetPersistenceCoolColor(_persistenceCoolColourView.CurrentValue);
        }

        private void colourView_SelectionChanged(object sender, System.EventArgs e)
        {
            _pViewModel.SetOriginalColor(_origionalColourView.CurrentValue);
        }

        private void colourItemView_SelectionChanged(object sender, System.EventArgs e)
        {
            _pViewModel.SetColourItem(_colourItemView.CurrentValue);
        }

        private void _lineItemView_SelectionChanged(object sender, System.EventArgs e)
        {
            _pViewModel.SetLineItem(_lineItemView.CurrentValue);
        }

        private void _lineWidthView_SelectionChanged(object sender, System.EventArgs e)
        {
            _pViewModel.SetLineWidth(_lineWidthView.CurrentValue);
        }

        /// <summary>
        /// The cast needs ColourPresenter to implement IResettable; otherwise a click would throw
        /// InvalidCastException.
        /// </summary>
        private void buttonClear_Click(object sender, System.EventArgs e)
        {
            ((IResettable)_pViewModel).Reset();
        }

        /// <summary>
        /// Reports the size Gtk has allocated to the image, so it matches the real on-screen size
        /// only after layout has run.
        /// </summary>
        public System.Drawing.Size PersistenceGradiantImageSize
        {
            get
            {
                return new System.Drawing.Size(_persistenceGradiantItem.Allocation.Width, _persistenceGradiantItem.Allocation.Height);
            }
        }

        /// <summary>
        /// Converts the System.Drawing image to a Pixbuf through ImageConverter and replaces the
        /// one shown.
        /// </summary>
        public System.Drawing.Image PersistenceGradiantImage
        {
            set
            {
                _persistenceGradiantItem.Pixbuf = ImageConverter.ToPixbuf(value);
            }
        }

        public void ClearColourItems()
        {
            _colourItemView.LanguageItemsClear();
        }

        public void SetImageList(ImageList imageList)
        {
        }

        /// <summary>
        /// Appends each string in array order without clearing first, so call ClearColourItems
        /// beforehand to replace the list rather than extend it; an empty array adds nothing.
        /// </summary>
        public void PopulateColourItems(string group, string[] results, int firstImageIndex)
        {
            foreach (string item in results)
            {
                _colourItemView.LanguageItemsAdd(item);
            }
        }

        public void SetSelectedColourItem(string item)
        {
            _colourItemView.SelectValue(item);
        }

        /// <summary>
        /// The original-colour selector and the three persistence selectors each receive their
        /// whole array through SetItems, unlike the colour-item list, which is built one
        /// LanguageItemsAdd call at a time.
        /// </summary>
        public void PopulateColours(string[] colors, ImageList imageList)
        {
            _origionalColourView.SetItems(colors);
        }

        public void PopulatePersistenceColoursHot(string[] colors, ImageList imageList)
        {
            _persistenceHotColourView.SetItems(colors);
        }

        public void PopulatePersistenceColoursTepid(string[] colors, ImageList imageList)
        {
            _persistenceTepidColourView.SetItems(colors);
        }

        public void PopulatePersistenceColoursCool(string[] colors, ImageList imageList)
        {
            _persistenceCoolColourView.SetItems(colors);
        }

        /// <summary>
        /// Enables the persistence controls, which also disables the original-colour selector and
        /// its button, and then selects the hot, tepid and cool colours.
        /// </summary>
        public void SetSelectedPersistenceItemColour(string hot, string tepid, string cool)
        {
            SetPersistenceControlsEnabled(true);

            _persistenceHotColourView.SelectValue(hot);
            _persistenceTepidColourView.SelectValue(tepid);
            _persistenceCoolColourView.SelectValue(cool);
        }
        /// <summary>
        /// Disables and hides the persistence controls, re-enables the original-colour selector and
        /// button, and then selects the given colour.
        /// </summary>
        public void SetSelectedItemColour(string item)
        {
            SetPersistenceControlsEnabled(false);
            _origionalColourView.SelectValue(item);
        }

        public void PopulateLineItems(string[] result, ImageList imageList)
        {
            _lineItemView.SetItems(result);
        }

        /// <summary>
        /// Selects in the line-item selector; the width selector is set separately by
        /// SetSelectedLineWidth.
        /// </summary>
        public void SetSelectedLineThicknessItem(string item)
        {
            _lineItemView.SelectValue(item);
        }

        public void PopulateLines(string[] items, ImageList imageList)
        {
            _lineWidthView.SetItems(items);
        }

        public void SetSelectedLineWidth(string item)
        {
            _lineWidthView.SelectValue(item);
        }

        /// <summary>
        /// The two groups are mutually exclusive: true shows the gradient and makes the hot, tepid
        /// and cool selectors and buttons usable while greying out the original-colour pair, and
        /// false does the reverse and hides the gradient.
        /// </summary>
        private void SetPersistenceControlsEnabled(bool enabled)
        {
            _persistenceGradiantItem.Visible = enabled;
            _persistenceGradiantItem.Sensitive = enabled;
            _persistenceCoolColourView.Sensitive = enabled;
            _setPersistenceCoolColourButton.Sensitive = enabled;
            _persistenceTepidColourView.Sensitive = enabled;
            _setPersistenceTepidColourButton.Sensitive = enabled;
            _persistenceHotColourView.Sensitive = enabled;
            _setPersistenceHotColourButton.Sensitive = enabled;
            _origionalColourView.Sensitive = !enabled;
            _setOriginalColourButton.Sensitive = !enabled;
        }
    }

}
