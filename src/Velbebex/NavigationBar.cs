/*
 * A horizontal navigation bar places previous and next arrow buttons around a label and serves as
 * the view for an IMenuSource presenter. Clicks call the presenter's Navigate, and the label is
 * rebuilt when the presenter raises PropertyChanged for one fixed property name. SetPost only
 * stores a suffix that the next rebuild appends.
 */
using System;
using System.ComponentModel;
using System.Resources;
using Gtk;
using Velbebex.GarraRio.Gui;

namespace Velbebex
{
    internal partial class NavigationBar : HBox, INavigationBarView
    {
        public IMenuSource GetPresenter()
        {
            return presenter;
        }

        /// <summary>
        /// Both buttons get the same Constants value for width and height and no relief, and
        /// children are added previous, label, next. The presenter is created and subscribed to
        /// last, so its PropertyChanged handler always finds postLabel built.
        /// </summary>
        public NavigationBar(ICaptureController controller)
        {
            postString = string.Empty;
            var num = Constants.Get(5);
            ResourceManager resourceManager = new ResourceManager(typeof(GarraRioForm));

            Image widget = new Image(ImageConverter.ToPixbuf(ISelectionAccumulator.ImageName.ArrowLeftBlack));
            Button button = new Button(widget);
            ((Widget)button).WidthRequest = num;
            ((Widget)button).HeightRequest = num;
            button.Relief = ReliefStyle.None;
            ((Widget)button).TooltipText = ResourceStrings.GetString(resourceManager, string.Intern("46076"));
            previousButton = button;
            base.Add(previousButton);
            previousButton.Clicked += OnPreviousClicked;

            Label label = new Label(string.Empty);
            label.TooltipText = ResourceStrings.GetString(resourceManager, string.Intern("47868"));
            postLabel = label;
            base.Add(postLabel);

            Image widget2 = new Image(ImageConverter.ToPixbuf(ISelectionAccumulator.ImageName.ArrowRightBlack));
            Button button2 = new Button(widget2);
            ((Widget)button2).WidthRequest = num;
            ((Widget)button2).HeightRequest = num;
            button2.Relief = ReliefStyle.None;
            ((Widget)button2).TooltipText = ResourceStrings.GetString(resourceManager, string.Intern("51154"));
            nextButton = button2;
            base.Add(nextButton);
            nextButton.Clicked += OnNextClicked;

            resourceManager.ReleaseAllResources();
            presenter = new IMenuSource(this, controller);
            presenter.PropertyChanged += OnPresenterPropertyChanged;
        }

        /// <summary>
        /// The label text is CurrentBuffer's ToString, then a fixed separator string, then the
        /// stored suffix. For a buffer of 3 and suffix s, that gives "3", the separator, then s.
        /// </summary>
        private void OnPresenterPropertyChanged(object c, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == string.Intern("52342"))
            {
                postLabel.Text = presenter.CurrentBuffer.ToString() + string.Intern("47869") + postString;
            }
        }

        private void OnPreviousClicked(object c, EventArgs e)
        {
            presenter.Navigate(NavigationDirection.Previous);
        }

        private void OnNextClicked(object c, EventArgs e)
        {
            presenter.Navigate(NavigationDirection.Next);
        }

        public bool Visible
        {
            get
            {
                return ((Widget)this).Visible;
            }
            set
            {
                ((Widget)this).Visible = value;
            }
        }

        public void EnableIndex(bool enabled)
        {
        }

        public void EnableNavigator(bool enabled)
        {
        }

        /// <summary>
        /// An insensitive button takes no clicks, so Navigate is not reached from it.
        /// </summary>
        public void EnablePrev(bool enabled)
        {
            ((Widget)previousButton).Sensitive = enabled;
        }

        public void EnableNext(bool enabled)
        {
            ((Widget)nextButton).Sensitive = enabled;
        }

        /// <summary>
        /// Only stores the suffix; the label shows it after the presenter next raises the matching
        /// property change.
        /// </summary>
        public void SetPost(string postString)
        {
            this.postString = postString;
        }

        public void SetMaximum(int numElements)
        {
        }
    }
}
