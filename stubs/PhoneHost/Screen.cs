// Phone stand-in: the renderer. Writes the page on screen as text, one line a control, with a number on each
// control that takes a tap or input; list and collection rows are drawn from their templates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace PhoneHost
{
    public sealed partial class Phone
    {
        /// <summary>A numbered thing on the screen: a control, a row, a tab or a menu entry.</summary>
        public sealed class Target
        {
            public string Kind;
            public Element Element;
            public Element Owner;
            public object Item;
            public int Group;
            public int Index;
            /// <summary>The name a command may use instead of the number.</summary>
            public string Text;
        }

        /// <summary>Lines being written; in a row (Texts set) plain texts gather into the row's one-line summary.</summary>
        sealed class Out
        {
            public readonly List<string> Lines = new List<string>();
            public List<string> Texts;
            public string Indent = "";

            public void Text(string text)
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    return;
                }
                text = Regex.Replace(text.Trim(), @"\s*\n\s*", " / ");
                if (Texts != null)
                {
                    Texts.Add(text);
                }
                else
                {
                    Lines.Add(Indent + text);
                }
            }
        }

        sealed class ItemComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) => x is ValueType || x is string ? object.Equals(x, y) : ReferenceEquals(x, y);
            public int GetHashCode(object o) => o is ValueType || o is string ? o.GetHashCode() : RuntimeHelpers.GetHashCode(o);
        }

        /// <summary>
        /// Lists and collections stop after this many rows and print "(more rows)", whereas a
        /// platform list lets every row be reached by scrolling.
        /// </summary>
        static int MaxRows => Seconds("PHONEHOST_MAX_ROWS", 40);

        List<Target> targets = new List<Target>();
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, (DataTemplate Template, View View)>> itemViews
            = new ConditionalWeakTable<ItemsView, Dictionary<object, (DataTemplate, View)>>();

        /// <summary>Draws the screen and renumbers its controls (main thread).</summary>
        string Render()
        {
            targets = new List<Target>();
            var o = new Out();
            o.Lines.Add("----------------------------------------");
            var top = TopPage();
            if (top == null)
            {
                o.Lines.Add("(blank screen)");
            }
            else
            {
                DrawPage(top, o, App.MainPage.Navigation.ModalStack.Count > 0);
            }
            foreach (var popup in Popups())
            {
                o.Lines.Add($"-- popup: {Name(popup)} --");
                DrawContent(popup, o);
            }
            foreach (var dialog in Dialogs)
            {
                o.Lines.Add($"-- {dialog.Kind}{(string.IsNullOrEmpty(dialog.Title) ? "" : ": " + dialog.Title)} --");
                o.Text(dialog.Message);
                o.Lines.Add("answer: " + string.Join(" | ", dialog.Options.Select((option, i) => $"{i} = {option}")) + (dialog.TakesText ? " | or the text" : ""));
            }
            return string.Join(Environment.NewLine, o.Lines);
        }

        static string Name(Page page) => string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title;

        int Number(Target target)
        {
            targets.Add(target);
            return targets.Count;
        }

        string Numbered(Target target, string text) => $"[{Number(target)}] {text}";

        void DrawPage(Page top, Out o, bool modal)
        {
            var chain = new List<Page>();
            Chain(top, chain, false);
            var leaf = chain.Last();
            var shell = chain.OfType<Shell>().FirstOrDefault();
            var section = shell?.CurrentItem?.CurrentItem;
            var back = modal || chain.OfType<NavigationPage>().Any(n => n.Navigation.NavigationStack.Count > 1) || section?.Stack.Count > 1;

            o.Lines.Add(Name(leaf) + (leaf.IsBusy ? "  (busy)" : ""));
            var bar = new List<string>();
            if (back)
            {
                bar.Add("< back");
            }
            // A Shell whose item is a TabBar has no flyout on a phone.
            var menu = shell != null && shell.FlyoutBehavior == FlyoutBehavior.Flyout && shell.CurrentItem is not TabBar ? (Element)shell : chain.OfType<FlyoutPage>().FirstOrDefault();
            if (menu != null)
            {
                bar.Add(Numbered(new Target { Kind = "menu", Element = menu, Text = "menu" }, "menu"));
            }
            var tools = chain.SelectMany(p => p.ToolbarItems).Distinct().ToList();
            if (tools.Count > 0)
            {
                // An item with only an icon goes by the icon's file name.
                var toolText = tools.ToDictionary(t => t, t => string.IsNullOrEmpty(t.Text) ? (t.IconImageSource as FileImageSource)?.File : t.Text);
                bar.Add("toolbar: " + string.Join(" | ", tools.Select(t => Numbered(new Target { Kind = "control", Element = t, Text = toolText[t] }, toolText[t] + (t.IsEnabled ? "" : " (disabled)")))));
            }
            if (bar.Count > 0)
            {
                o.Lines.Add(string.Join("   ", bar));
            }
            var titleView = NavigationPage.GetTitleView(leaf) ?? Shell.GetTitleView(leaf);
            if (titleView != null)
            {
                Walk(titleView, o);
            }

            if (shell != null && shell.FlyoutIsPresented)
            {
                DrawShellFlyout(shell, o);
            }
            foreach (var flyout in chain.OfType<FlyoutPage>().Where(f => f.IsPresented && f.Flyout != null))
            {
                o.Lines.Add("-- menu --");
                DrawContent(flyout.Flyout, o);
                o.Lines.Add("-- end of menu --");
            }
            foreach (var tabbed in chain.OfType<TabbedPage>())
            {
                o.Lines.Add("tabs: " + string.Join(" | ", tabbed.Children.Select(p => Numbered(new Target { Kind = "pagetab", Element = p, Owner = tabbed, Text = Name(p) }, Name(p) + (p == tabbed.CurrentPage ? "*" : "")))));
            }
            if (section != null && section.Items.Count > 1)
            {
                o.Lines.Add("tabs: " + string.Join(" | ", section.Items.Select(c => Numbered(new Target { Kind = "toptab", Element = c, Text = c.Title }, c.Title + (c == section.CurrentItem ? "*" : "")))));
            }
            o.Lines.Add("");
            DrawContent(leaf, o);
            if (shell?.CurrentItem != null)
            {
                var sections = ((IShellItemController)shell.CurrentItem).GetItems();
                if (sections.Count > 1)
                {
                    o.Lines.Add("");
                    o.Lines.Add("tabs: " + string.Join(" | ", sections.Select(s => Numbered(new Target { Kind = "tab", Element = s, Text = s.Title }, s.Title + (s == section ? "*" : "")))));
                }
            }
        }

        void DrawShellFlyout(Shell shell, Out o)
        {
            var controller = (IShellController)shell;
            o.Lines.Add("-- menu --");
            if (controller.FlyoutHeader != null)
            {
                Walk(controller.FlyoutHeader, o);
            }
            foreach (var group in controller.GenerateFlyoutGrouping())
            {
                foreach (var element in group)
                {
                    var title = element is BaseShellItem item ? item.Title : (element as MenuItem)?.Text;
                    var current = element == shell.CurrentItem || element == shell.CurrentItem?.CurrentItem;
                    o.Lines.Add(Numbered(new Target { Kind = "flyout", Element = element, Text = title }, title + (current ? "*" : "")));
                }
            }
            if (controller.FlyoutFooter != null)
            {
                Walk(controller.FlyoutFooter, o);
            }
            o.Lines.Add("-- end of menu --");
        }

        void DrawContent(Page page, Out o)
        {
            if (page is ContentPage content && content.Content != null)
            {
                Walk(content.Content, o);
            }
            else if (page is TemplatedPage templated)
            {
                foreach (var child in ((IElementController)templated).LogicalChildren.ToList())
                {
                    Walk(child, o);
                }
            }
        }

        /// <summary>Draws an element and what it holds.</summary>
        void Walk(Element e, Out o)
        {
            if (e is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            switch (e)
            {
                case Label label:
                    DrawLabel(label, o);
                    return;
                case Button button:
                    Control(o, button, button.Text, $"<{button.Text}>");
                    return;
                case ImageButton image:
                    Control(o, image, Source(image.Source), $"<image button {Source(image.Source)}>");
                    return;
                case Entry entry:
                    Control(o, entry, entry.Placeholder, $"entry{Hint(entry.Placeholder)}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}");
                    return;
                case Editor editor:
                    Control(o, editor, editor.Placeholder, $"editor{Hint(editor.Placeholder)}: {editor.Text}");
                    return;
                case SearchBar search:
                    Control(o, search, search.Placeholder, $"search{Hint(search.Placeholder)}: {search.Text}");
                    return;
                case Picker picker:
                    var items = string.Join(" | ", picker.Items.Select((item, i) => $"{i} {item}"));
                    // Every item is listed with its index beside the selection, while a platform
                    // picker shows only the selection until it is opened.
                    Control(o, picker, picker.Title, $"picker{Hint(picker.Title)}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-")}   {{{items}}}");
                    return;
                case DatePicker date:
                    Control(o, date, null, "date: " + date.Date.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format));
                    return;
                case TimePicker time:
                    Control(o, time, null, "time: " + DateTime.Today.Add(time.Time).ToString(string.IsNullOrEmpty(time.Format) ? "t" : time.Format));
                    return;
                case Switch toggle:
                    Control(o, toggle, null, "switch: " + (toggle.IsToggled ? "on" : "off"));
                    return;
                case CheckBox check:
                    Control(o, check, null, "checkbox: " + (check.IsChecked ? "[x]" : "[ ]"));
                    return;
                case RadioButton radio:
                    Control(o, radio, radio.Content?.ToString(), $"radio: ({(radio.IsChecked ? "o" : " ")}) {radio.Content}");
                    return;
                case Slider slider:
                    Control(o, slider, null, $"slider: {slider.Value} ({slider.Minimum}..{slider.Maximum})");
                    return;
                case Stepper stepper:
                    Control(o, stepper, null, $"stepper: {stepper.Value}");
                    return;
                case WebView web:
                    Control(o, web, null, "web: " + WebUrl(web));
                    foreach (var line in browsers.TryGetValue(web, out var browser) ? PageLines(browser.Html, browser.Frames) : Enumerable.Empty<string>())
                    {
                        o.Lines.Add(o.Indent + "    " + line);
                    }
                    return;
                case ActivityIndicator busy:
                    if (busy.IsRunning)
                    {
                        o.Text("(loading...)");
                    }
                    return;
                case ProgressBar progress:
                    o.Text($"progress: {progress.Progress:P0}");
                    return;
                case ListView list:
                    DrawList(list, o);
                    return;
                case ItemsView itemsView:
                    DrawItems(itemsView, o);
                    return;
                case TableView table:
                    DrawTable(table, o);
                    return;
                // A tappable image becomes a numbered control. Otherwise only an image from a URI
                // or an absolute file path is written, and any other image writes nothing, though
                // a platform would show it.
                case Image image:
                    if (Taps(image).Any())
                    {
                        Control(o, image, Source(image.Source), $"tap: (image {Source(image.Source)})");
                    }
                    else if (image.Source is UriImageSource || image.Source is FileImageSource file && System.IO.Path.IsPathRooted(file.File))
                    {
                        var moved = image.Scale != 1 || image.TranslationX != 0 || image.TranslationY != 0;
                        o.Lines.Add($"image: {Source(image.Source)}" + (moved ? $" (zoom {image.Scale:0.##}x, moved {image.TranslationX:0},{image.TranslationY:0})" : ""));
                    }
                    return;
            }
            if (e is View zoomable && zoomable.GestureRecognizers.Any(g => g is PinchGestureRecognizer || g is PanGestureRecognizer))
            {
                Control(o, zoomable, "zoom", "zoom and pan: pinch N scale | pan N dx dy");
                WalkChildren(zoomable, o);
                return;
            }
            if (e is View view && Taps(view).Any())
            {
                Row(o, new Target { Kind = "control", Element = view }, "tap", sub => WalkChildren(view, sub));
                return;
            }
            WalkChildren(e, o);
        }

        void WalkChildren(Element e, Out o)
        {
            var children = ((IElementController)e).LogicalChildren.ToList();
            if (e is Grid)
            {
                // A grid is read as it shows: row by row, left to right.
                children = children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn).ToList();
            }
            foreach (var child in children)
            {
                Walk(child, o);
            }
        }

        static string Hint(string hint) => string.IsNullOrEmpty(hint) ? "" : $" ({hint})";

        static string Source(ImageSource source) => source switch
        {
            FileImageSource file => file.File,
            UriImageSource uri => uri.Uri?.ToString(),
            FontImageSource font => font.Glyph,
            null => "",
            _ => source.GetType().Name,
        };

        void Control(Out o, Element element, string name, string text)
        {
            var enabled = element is VisualElement v ? v.IsEnabled : !(element is Cell c) || c.IsEnabled;
            o.Lines.Add(o.Indent + Numbered(new Target { Kind = "control", Element = element, Text = name }, text + (enabled ? "" : "  (disabled)")));
        }

        void DrawLabel(Label label, Out o)
        {
            var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
            if (label.TextType == TextType.Html && text != null)
            {
                // HTML is reduced to text. Line breaks and paragraph ends become new lines, which
                // Out.Text joins with " / ". Every other tag is dropped with its formatting, where
                // a platform label renders the markup.
                text = System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(text, @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase), "<[^>]+>", ""));
            }
            if (Taps(label).Any())
            {
                Control(o, label, text, "link: " + text);
                return;
            }
            o.Text(text);
            foreach (var span in label.FormattedText?.Spans.Where(s => Taps(s).Any()) ?? Enumerable.Empty<Span>())
            {
                o.Lines.Add(o.Indent + Numbered(new Target { Kind = "span", Item = span, Owner = label, Text = span.Text }, "link: " + span.Text));
            }
        }

        /// <summary>A row (or tappable area): one line with its texts, then its own controls indented below.</summary>
        void Row(Out o, Target target, string kind, Action<Out> fill)
        {
            var line = o.Lines.Count;
            var number = target == null ? 0 : Number(target);
            var sub = new Out { Texts = new List<string>(), Indent = o.Indent + "    " };
            fill(sub);
            var text = string.Join(" | ", sub.Texts);
            if (target != null)
            {
                target.Text = text;
            }
            o.Lines.Insert(line, o.Indent + (number > 0 ? $"[{number}] {kind}: " : "- ") + text);
            o.Lines.AddRange(sub.Lines);
        }

        void DrawHeader(object header, DataTemplate template, Out o)
        {
            if (header is View view)
            {
                Walk(view, o);
            }
            else if (template?.CreateContent() is View made)
            {
                made.BindingContext = header;
                Walk(made, o);
            }
            else if (header != null)
            {
                o.Text(header.ToString());
            }
        }

        void DrawList(ListView list, Out o)
        {
            var controller = (IListViewController)list;
            if (controller.HeaderElement != null)
            {
                Walk(controller.HeaderElement, o);
            }
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var count = 0;
            for (var g = 0; g < (list.IsGroupingEnabled ? rows.Count : 1); g++)
            {
                var group = list.IsGroupingEnabled ? rows.GetGroup(g) : rows;
                if (list.IsGroupingEnabled)
                {
                    o.Lines.Add(o.Indent + "## " + CellText(group.HeaderContent));
                }
                for (var i = 0; i < group.Count; i++, count++)
                {
                    if (count == MaxRows)
                    {
                        o.Lines.Add(o.Indent + "(more rows)");
                        break;
                    }
                    var cell = group[i];
                    var selected = cell.BindingContext != null && cell.BindingContext == list.SelectedItem;
                    Row(o, new Target { Kind = "listrow", Owner = list, Element = cell, Group = g, Index = i }, selected ? "row*" : "row", sub => DrawCell(cell, sub));
                }
            }
            if (count == 0)
            {
                // An empty ListView writes "(empty list)", where a platform list simply shows no
                // rows.
                o.Text("(empty list)");
            }
            if (controller.FooterElement != null)
            {
                Walk(controller.FooterElement, o);
            }
        }

        string CellText(Cell cell)
        {
            var o = new Out { Texts = new List<string>() };
            if (cell != null)
            {
                DrawCell(cell, o);
            }
            return string.Join(" | ", o.Texts);
        }

        void DrawCell(Cell cell, Out o)
        {
            switch (cell)
            {
                case TextCell text:
                    o.Text(text.Text);
                    o.Text(text.Detail);
                    break;
                case SwitchCell toggle:
                    o.Text(toggle.Text);
                    Control(o, toggle, toggle.Text, "switch: " + (toggle.On ? "on" : "off"));
                    break;
                case EntryCell entry:
                    Control(o, entry, entry.Label, $"entry ({entry.Label}): {entry.Text}");
                    break;
                case ViewCell view when view.View != null:
                    Walk(view.View, o);
                    break;
            }
            // Context actions are listed under every row at once, where Android shows them only
            // after a long press on the row.
            foreach (var action in cell.ContextActions)
            {
                o.Lines.Add(o.Indent + Numbered(new Target { Kind = "control", Element = action, Text = action.Text }, "action: " + action.Text));
            }
        }

        void DrawTable(TableView table, Out o)
        {
            for (var s = 0; s < table.Root.Count; s++)
            {
                var section = table.Root[s];
                if (!string.IsNullOrEmpty(section.Title))
                {
                    o.Lines.Add(o.Indent + "## " + section.Title);
                }
                for (var i = 0; i < section.Count; i++)
                {
                    var cell = section[i];
                    Row(o, new Target { Kind = "tablerow", Owner = table, Element = cell, Group = s, Index = i }, "row", sub => DrawCell(cell, sub));
                }
            }
        }

        void DrawItems(ItemsView view, Out o)
        {
            var structured = view as StructuredItemsView;
            // As the platform renderers do, a header, footer or empty view joins the list and so takes its binding context.
            foreach (var part in new[] { structured?.Header, structured?.Footer, view.EmptyView }.OfType<View>().Where(v => v.Parent == null))
            {
                view.AddLogicalChild(part);
            }
            DrawHeader(structured?.Header, structured?.HeaderTemplate, o);
            var grouped = view is GroupableItemsView groupable && groupable.IsGrouped ? groupable : null;
            var sources = grouped != null ? view.ItemsSource?.Cast<object>().ToList() : new List<object> { view.ItemsSource };
            var cache = itemViews.GetValue(view, _ => new Dictionary<object, (DataTemplate, View)>(new ItemComparer()));
            var used = new HashSet<object>(new ItemComparer());
            var selectable = view as SelectableItemsView;
            var count = 0;
            foreach (var group in sources ?? new List<object>())
            {
                // As the platform renderers do, a group shows a header only through its template.
                if (grouped?.GroupHeaderTemplate != null)
                {
                    DrawHeader(group, grouped.GroupHeaderTemplate, o);
                }
                foreach (var item in (group as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                {
                    if (count++ == MaxRows)
                    {
                        o.Lines.Add(o.Indent + "(more rows)");
                        break;
                    }
                    used.Add(item);
                    var row = ItemView(view, item, cache);
                    var picked = selectable != null && (selectable.SelectionMode == SelectionMode.Single ? Equals(selectable.SelectedItem, item) : selectable.SelectedItems?.Contains(item) == true);
                    var numbered = selectable != null && selectable.SelectionMode != SelectionMode.None || Taps(row).Any();
                    Row(o, numbered ? new Target { Kind = "itemrow", Owner = view, Element = row, Item = item } : null, picked ? "row*" : "row", sub =>
                    {
                        if (row == null)
                        {
                            sub.Text(item?.ToString());
                        }
                        else if (Taps(row).Any())
                        {
                            WalkChildren(row, sub);
                        }
                        else
                        {
                            Walk(row, sub);
                        }
                    });
                }
            }
            foreach (var gone in cache.Keys.Where(k => !used.Contains(k)).ToList())
            {
                view.RemoveLogicalChild(cache[gone].View);
                cache.Remove(gone);
            }
            if (count == 0)
            {
                // With no EmptyView the text "(empty list)" is written, where a platform
                // collection shows nothing.
                DrawHeader(view.EmptyView ?? "(empty list)", view.EmptyViewTemplate, o);
            }
            DrawHeader(structured?.Footer, structured?.FooterTemplate, o);
        }

        /// <summary>The row view of an item, made from the item template once and kept while the item is shown.</summary>
        static View ItemView(ItemsView view, object item, Dictionary<object, (DataTemplate Template, View View)> cache)
        {
            // One view is made per shown item and kept in the cache, rather than being recycled
            // between items as the platform collection renderers do.
            var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : view.ItemTemplate;
            if (template == null || item == null)
            {
                return null;
            }
            if (cache.TryGetValue(item, out var kept) && kept.Template == template)
            {
                return kept.View;
            }
            if (kept.View != null)
            {
                view.RemoveLogicalChild(kept.View);
            }
            var content = template.CreateContent();
            var row = content as View ?? (content as ViewCell)?.View;
            if (row != null)
            {
                row.BindingContext = item;
                view.AddLogicalChild(row);
                cache[item] = (template, row);
            }
            return row;
        }
    }
}
