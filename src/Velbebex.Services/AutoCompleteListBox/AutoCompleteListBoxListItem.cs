namespace Velbebex.Services.AutoCompleteListBox
{
    /// <summary>
    /// One entry of an auto-complete list box: the text shown, an optional value it stands for,
    /// and whether the list shows its icon beside it.
    /// </summary>
    public class AutoCompleteListBoxListItem
    {
        public AutoCompleteListBoxListItem(string name, object tag = null, bool showIcon = false)
        {
            Name = name;
            Tag = tag;
            ShowIcon = showIcon;
        }

        public string Name { get; }

        public object Tag { get; }

        public bool ShowIcon { get; }

        public override string ToString() => Name;
    }
}
