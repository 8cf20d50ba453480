// Stand-in for the DotNetProjects.Input toolkit's AutoCompleteBox, written for this project: an editable ComboBox whose drop-down lists the items matching the text.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public enum AutoCompleteFilterMode { Contains }

    public class AutoCompleteBox : ComboBox
    {
        public AutoCompleteBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            StaysOpenOnEdit = true;
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler((s, e) => Refilter()));
        }

        public AutoCompleteFilterMode FilterMode { get; set; }

        // The items containing the text, without regard to case, are listed; the list opens while the box has the focus and something matches.
        private void Refilter()
        {
            var text = Text ?? "";
            Items.Filter = text == "" ? null : new Predicate<object>(o => (o?.ToString() ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            IsDropDownOpen = IsKeyboardFocusWithin && text != "" && !Items.IsEmpty;
        }
    }
}
