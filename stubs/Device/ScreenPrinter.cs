// Stand-in for the phone's screen and touch input: prints the Xamarin.Forms pages on view as text
// and finds the element a typed command names (its x:Name, or the text it shows). Runs on the
// app's main thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace TaskFlow.Device
{
    class ScreenPrinter
    {
        /// <summary>An element on screen: where a row's cells came from, and its name.</summary>
        class Shown
        {
            public Element Element;
            public string Name;
            public ListView List;
            public int Group = -1;
            public int Index;
        }

        readonly List<Shown> _shown = new List<Shown>();
        readonly Dictionary<Element, string> _fieldNames = new Dictionary<Element, string>();
        readonly HashSet<object> _namedOwners = new HashSet<object>();

        #region printing

        public string Print()
        {
            var lines = new List<string>();
            Scan(lines);
            return string.Join("\n", lines);
        }

        /// <summary>Walks the screen: fills _shown and, when lines is given, the text of each element.</summary>
        void Scan(List<string> lines)
        {
            _shown.Clear();
            _fieldNames.Clear();
            _namedOwners.Clear();
            lines = lines ?? new List<string>();
            var top = AndroidPlatform.TopPage;
            if (top == null)
            {
                lines.Add("(no page)");
                return;
            }
            var chain = new List<Page>();
            for (var page = top; page != null; page = Inner(page))
                chain.Add(page);
            var leaf = chain[chain.Count - 1];
            foreach (var page in chain)
                AddFieldNames(page);

            lines.Add("page: " + leaf.GetType().Name + (string.IsNullOrEmpty(leaf.Title) ? "" : " \"" + leaf.Title + "\""));
            var menu = chain.OfType<FlyoutPage>().FirstOrDefault(m => m.IsPresented);
            if (menu != null)
            {
                lines.Add("menu:");
                Walk(menu.Flyout, 1, lines, null);
            }
            Walk(leaf, 0, lines, null);

            var toolbar = new List<string>();
            foreach (var page in chain)
                foreach (var item in page.ToolbarItems)
                {
                    _shown.Add(new Shown { Element = item, Name = NameOf(item) });
                    toolbar.Add("[" + (item.Text ?? NameOf(item)) + "]");
                }
            if (toolbar.Count > 0)
                lines.Add("toolbar: " + string.Join(" ", toolbar));
        }

        static Page Inner(Page page)
        {
            if (page is FlyoutPage masterDetail)
                return masterDetail.Detail;
            if (page is FlyoutPage flyout)
                return flyout.Detail;
            if (page is IPageContainer<Page> container)
                return container.CurrentPage;
            return null;
        }

        void Walk(Element element, int depth, List<string> lines, Shown row)
        {
            if (element == null)
                return;
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            AddFieldNames(element);
            var shown = new Shown { Element = element, Name = NameOf(element), List = row?.List, Group = row?.Group ?? -1, Index = row?.Index ?? 0 };
            _shown.Add(shown);
            var indent = new string(' ', depth * 2);
            var name = shown.Name == null ? "" : " " + shown.Name;
            var tap = HasTap(element) ? " (tap)" : "";
            var disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : "";

            switch (element)
            {
                case Label label:
                    var text = TextOf(label);
                    if (!string.IsNullOrWhiteSpace(text) || shown.Name != null)
                        lines.Add(indent + "label" + name + tap + ": " + text);
                    return;
                case Entry entry:
                    lines.Add(indent + "entry" + name + disabled + ": \"" + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text) + "\"" + Placeholder(entry.Placeholder));
                    return;
                case Editor editor:
                    lines.Add(indent + "editor" + name + disabled + ": \"" + editor.Text + "\"" + Placeholder(editor.Placeholder));
                    return;
                case SearchBar search:
                    lines.Add(indent + "search" + name + disabled + ": \"" + search.Text + "\"" + Placeholder(search.Placeholder));
                    return;
                case Button button:
                    lines.Add(indent + "button" + name + disabled + ": " + button.Text);
                    return;
                case ImageButton imageButton:
                    lines.Add(indent + "button" + name + disabled);
                    return;
                case Switch toggle:
                    lines.Add(indent + "switch" + name + disabled + ": " + (toggle.IsToggled ? "on" : "off"));
                    return;
                case CheckBox check:
                    lines.Add(indent + "checkbox" + name + disabled + ": " + (check.IsChecked ? "on" : "off"));
                    return;
                case Picker picker:
                    lines.Add(indent + "picker" + name + disabled + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(" + picker.Title + ")")
                        + " [" + string.Join(" | ", picker.Items) + "]");
                    return;
                case DatePicker date:
                    lines.Add(indent + "date" + name + disabled + ": " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    return;
                case TimePicker time:
                    lines.Add(indent + "time" + name + disabled + ": " + new DateTime(time.Time.Ticks).ToString("HH:mm", CultureInfo.InvariantCulture));
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        lines.Add(indent + "busy" + name);
                    return;
                case ListView list:
                    lines.Add(indent + "list" + name + ":");
                    WalkList(list, depth + 1, lines);
                    return;
            }

            if (element.GetType().Name == "ZXingScannerView")
                lines.Add(indent + "scanner" + name);
            else if (tap.Length > 0 || (shown.Name != null && element is Image))
                lines.Add(indent + (element is Image ? "image" : "view") + name + tap + (element is Image image && image.Source is FileImageSource file ? " [" + file.File + "]" : ""));

            foreach (var child in Children(element))
                Walk(child, depth, lines, row);
        }

        void WalkList(ListView list, int depth, List<string> lines)
        {
            var indent = new string(' ', depth * 2);
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            int number = 0;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    var header = group.HeaderContent;
                    if (header != null)
                        lines.Add(indent + "-- " + string.Join(" | ", CellTexts(header, new Shown { List = list, Group = g, Index = -1 })) + " --");
                    for (int i = 0; i < group.Count; i++)
                        Row(list, group[i], g, i, number++, indent, lines);
                }
            }
            else
            {
                for (int i = 0; i < items.Count; i++)
                    Row(list, items[i], -1, i, number++, indent, lines);
            }
        }

        void Row(ListView list, Cell cell, int group, int index, int number, string indent, List<string> lines)
        {
            var row = new Shown { Element = cell, List = list, Group = group, Index = index, Name = number.ToString(CultureInfo.InvariantCulture) };
            _shown.Add(row);
            var texts = CellTexts(cell, row);
            lines.Add(indent + "[" + number + "] " + string.Join(" | ", texts));
        }

        /// <summary>The texts a cell shows; its views are added to what is on screen.</summary>
        List<string> CellTexts(Cell cell, Shown row)
        {
            var texts = new List<string>();
            switch (cell)
            {
                case TextCell textCell:
                    texts.Add(textCell.Text);
                    if (!string.IsNullOrEmpty(textCell.Detail))
                        texts.Add(textCell.Detail);
                    break;
                case SwitchCell switchCell:
                    texts.Add(switchCell.Text + ": " + (switchCell.On ? "on" : "off"));
                    break;
                case EntryCell entryCell:
                    texts.Add(entryCell.Label + ": " + entryCell.Text);
                    break;
                case ViewCell viewCell:
                    var lines = new List<string>();
                    Walk(viewCell.View, 0, lines, row);
                    foreach (var line in lines)
                    {
                        var colon = line.IndexOf(": ", StringComparison.Ordinal);
                        var value = line.Trim();
                        if (line.TrimStart().StartsWith("label") && colon >= 0)
                            value = line.Substring(colon + 2);
                        if (!string.IsNullOrWhiteSpace(value))
                            texts.Add(value);
                    }
                    break;
            }
            return texts;
        }

        static IEnumerable<Element> Children(Element element)
        {
            if (element is TableView table)
            {
                foreach (var section in table.Root)
                    foreach (var cell in section)
                        yield return cell;
                yield break;
            }
            if (element is ViewCell viewCell)
            {
                yield return viewCell.View;
                yield break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                yield return child;
        }

        static string TextOf(Label label)
        {
            if (label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text;
        }

        static string Placeholder(string placeholder) => string.IsNullOrEmpty(placeholder) ? "" : " (" + placeholder + ")";

        static bool HasTap(Element element) => element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        public static string Describe(OpenDialog dialog)
        {
            var text = new StringBuilder(dialog.Kind);
            if (!string.IsNullOrEmpty(dialog.Title))
                text.Append(" \"").Append(dialog.Title).Append('"');
            if (!string.IsNullOrEmpty(dialog.Message))
                text.Append(": ").Append(dialog.Message);
            if (dialog.Kind == "prompt")
                text.Append(" \"").Append(dialog.InitialValue).Append('"').Append(Placeholder(dialog.Placeholder));
            foreach (var choice in dialog.Choices)
                text.Append(" [").Append(choice).Append(']');
            return text.ToString();
        }

        #endregion

        #region names

        /// <summary>An element's x:Name (XAML stores it as StyleId), else the field that holds it.</summary>
        string NameOf(Element element)
        {
            // The field first: the app uses StyleId as state (checked or not), so it can change after the XAML set it.
            if (_fieldNames.TryGetValue(element, out var name))
                return name;
            return string.IsNullOrEmpty(element.StyleId) ? null : element.StyleId;
        }

        /// <summary>Names the elements an app class (page, view, cell) keeps in its fields.</summary>
        void AddFieldNames(object owner)
        {
            if (owner == null || owner.GetType().Assembly == typeof(Element).Assembly || !_namedOwners.Add(owner))
                return;
            for (var type = owner.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(Element).IsAssignableFrom(field.FieldType) && !field.Name.Contains("<") && field.GetValue(owner) is Element value && !_fieldNames.ContainsKey(value))
                        _fieldNames[value] = field.Name;
        }

        /// <summary>What is on screen that the name or text names, in screen order (names first).</summary>
        List<Shown> Find(string key, Func<Shown, bool> accept)
        {
            Scan(null);
            var candidates = _shown.Where(accept).ToList();
            var byName = candidates.Where(s => string.Equals(s.Name, key, StringComparison.OrdinalIgnoreCase)).ToList();
            if (byName.Count > 0)
                return byName;
            return candidates.Where(s => string.Equals(DisplayText(s.Element)?.Trim(), key.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
        }

        static string DisplayText(Element element)
        {
            switch (element)
            {
                case Label label:
                    return TextOf(label);
                case Button button:
                    return button.Text;
                case ToolbarItem item:
                    return item.Text;
                case Entry entry:
                    return entry.Placeholder;
                case Editor editor:
                    return editor.Placeholder;
                case SearchBar search:
                    return search.Placeholder;
                case Picker picker:
                    return picker.Title;
                case TextCell cell:
                    return cell.Text;
                default:
                    return null;
            }
        }

        T One<T>(string key) where T : Element
        {
            var found = Find(key, s => s.Element is T).FirstOrDefault();
            if (found == null)
                throw new DeviceException("no " + typeof(T).Name.ToLowerInvariant() + " \"" + key + "\" on screen");
            return (T)found.Element;
        }

        public bool IsShown(Element element)
        {
            Scan(null);
            return _shown.Any(s => s.Element == element);
        }

        #endregion

        #region touches

        public string Tap(string key)
        {
            var matches = Find(key, s => true);
            foreach (var match in matches)
            {
                var result = TapElement(match);
                if (result != "untappable")
                    return result;
            }
            throw new DeviceException("nothing to tap named \"" + key + "\" on screen");
        }

        string TapElement(Shown shown)
        {
            switch (shown.Element)
            {
                case Button button:
                    if (!button.IsEnabled)
                        return "button \"" + (shown.Name ?? button.Text) + "\" is disabled";
                    ((IButtonController)button).SendClicked();
                    return null;
                case ImageButton imageButton:
                    if (!imageButton.IsEnabled)
                        return "button \"" + shown.Name + "\" is disabled";
                    ((IButtonController)imageButton).SendClicked();
                    return null;
                case ToolbarItem item:
                    ((IMenuItemController)item).Activate();
                    return null;
                case Switch toggle:
                    // A Switch or CheckBox is flipped here without looking at IsEnabled, so a
                    // disabled one still changes. On a real Android screen, a disabled control
                    // ignores the touch.
                    toggle.IsToggled = !toggle.IsToggled;
                    return null;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    return null;
                case Cell cell when shown.List != null:
                    TapRow(shown);
                    return null;
            }
            // A view with a tap gesture, or the nearest one around it, or else the row it is in.
            for (Element element = shown.Element; element != null; element = element.Parent)
            {
                if (element is View view && HasTap(view))
                {
                    if (!view.IsEnabled)
                        return "\"" + (shown.Name ?? DisplayText(shown.Element)) + "\" is disabled";
                    foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        gesture.SendTapped(view);
                    return null;
                }
                if (element is Cell || element is Page)
                    break;
            }
            if (shown.List != null && shown.Index >= 0)
            {
                TapRow(shown);
                return null;
            }
            return "untappable";
        }

        void TapRow(Shown row)
        {
            var items = ((ITemplatedItemsView<Cell>)row.List).TemplatedItems;
            var cell = row.Group >= 0 ? items.GetGroup(row.Group)[row.Index] : items[row.Index];
            if (!cell.IsEnabled || !row.List.IsEnabled)
                throw new DeviceException("the row is disabled");
            if (row.Group >= 0)
                row.List.NotifyRowTapped(row.Group, row.Index, cell);
            else
                row.List.NotifyRowTapped(row.Index, cell);
            if (cell is TextCell textCell && textCell.Command != null && textCell.Command.CanExecute(textCell.CommandParameter))
                textCell.Command.Execute(textCell.CommandParameter);
        }

        public string TapItem(string listKey, string number)
        {
            if (!int.TryParse(number, out var n))
                throw new DeviceException("item LIST INDEX takes a number");
            // A list without a name is "list": the first one on screen (the menu's when it is open).
            var list = Find(listKey, x => x.Element is ListView).FirstOrDefault()?.Element as ListView
                ?? (string.Equals(listKey, "list", StringComparison.OrdinalIgnoreCase) ? _shown.Select(x => x.Element).OfType<ListView>().FirstOrDefault() : null);
            if (list == null)
                throw new DeviceException("no list \"" + listKey + "\" on screen");
            var row = _shown.FirstOrDefault(s => s.List == list && s.Element is Cell && s.Name == n.ToString(CultureInfo.InvariantCulture));
            if (row == null)
                throw new DeviceException("list \"" + listKey + "\" has no row " + n);
            TapRow(row);
            return null;
        }

        public string Type(string key, string text)
        {
            var found = Find(key, s => s.Element is InputView || s.Element is SearchBar).FirstOrDefault();
            if (found == null)
                throw new DeviceException("no entry \"" + key + "\" on screen");
            var view = (View)found.Element;
            if (!view.IsEnabled)
                return "\"" + key + "\" is disabled";
            switch (view)
            {
                case Entry entry:
                    // The whole text is set in one assignment, so TextChanged fires once with the
                    // final value. Typing on a real keyboard raises it once for each keystroke.
                    entry.Text = text;
                    break;
                case Editor editor:
                    editor.Text = text;
                    break;
                case SearchBar search:
                    // Setting the text and then calling OnSearchButtonPressed also runs the
                    // SearchCommand and raises SearchButtonPressed on every Type. Typing on a real
                    // keyboard only changes the text until the user presses search.
                    search.Text = text;
                    ((ISearchBarController)search).OnSearchButtonPressed();
                    break;
            }
            return null;
        }

        public string Toggle(string key)
        {
            var found = Find(key, s => s.Element is Switch || s.Element is CheckBox || s.Element is SwitchCell).FirstOrDefault();
            if (found == null)
                throw new DeviceException("no switch \"" + key + "\" on screen");
            // Toggle flips a Switch, CheckBox or SwitchCell without checking IsEnabled. Unlike a
            // touch on the device, it still acts on a disabled control.
            switch (found.Element)
            {
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case CheckBox check:
                    check.IsChecked = !check.IsChecked;
                    break;
                case SwitchCell cell:
                    cell.On = !cell.On;
                    break;
            }
            return null;
        }

        public string Pick(string key, string choice)
        {
            var picker = One<Picker>(key);
            int index;
            if (!int.TryParse(choice, out index))
                index = picker.Items.ToList().FindIndex(i => string.Equals(i?.Trim(), choice.Trim(), StringComparison.OrdinalIgnoreCase));
            if (index < 0 || index >= picker.Items.Count)
                throw new DeviceException("picker \"" + key + "\" has no choice \"" + choice + "\"");
            picker.SelectedIndex = index;
            return null;
        }

        public string SetDate(string key, string value)
        {
            var picker = One<DatePicker>(key);
            if (!DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                throw new DeviceException("date takes yyyy-MM-dd");
            picker.Date = date;
            return null;
        }

        public string SetTime(string key, string value)
        {
            var picker = One<TimePicker>(key);
            if (!TimeSpan.TryParseExact(value, "hh\\:mm", CultureInfo.InvariantCulture, out var time))
                throw new DeviceException("time takes HH:mm");
            picker.Time = time;
            return null;
        }

        /// <summary>Opens or closes the flyout menu of the page on screen.</summary>
        public string ToggleMenu()
        {
            for (var page = AndroidPlatform.TopPage; page != null; page = Inner(page))
            {
                if (page is FlyoutPage masterDetail)
                {
                    masterDetail.IsPresented = !masterDetail.IsPresented;
                    return null;
                }
            }
            throw new DeviceException("this page has no menu");
        }

        #endregion
    }
}
