// Stand-in for the DotNetProjects.Input toolkit's AutoCompleteBox, written for this project: an editable ComboBox whose drop-down lists the items matching the text.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public enum AutoCompleteFilterMode { None, StartsWith, Contains }

    public class AutoCompleteBox : ComboBox
    {
        public AutoCompleteBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            StaysOpenOnEdit = true;
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler((s, e) => Refilter()));
        }

        public AutoCompleteFilterMode FilterMode { get; set; } = AutoCompleteFilterMode.StartsWith;

        // Items are matched to the text without regard to case; the list opens while the box has the focus and something matches.
        private void Refilter()
        {
            var text = Text ?? "";
            Items.Filter = text == "" || FilterMode == AutoCompleteFilterMode.None ? null : new Predicate<object>(o =>
            {
                var s = o?.ToString() ?? "";
                return FilterMode == AutoCompleteFilterMode.Contains ? s.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0 : s.StartsWith(text, StringComparison.OrdinalIgnoreCase);
            });
            IsDropDownOpen = IsKeyboardFocusWithin && text != "" && !Items.IsEmpty;
        }
    }
}
