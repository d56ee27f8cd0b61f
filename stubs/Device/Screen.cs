// The stand-in phone's screen: what the app shows, as numbered lines of text, and the things on
// it that can be tapped, typed into or picked (the targets of the phone's commands).
using System.Collections.Specialized;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Maps = Xamarin.Forms.GoogleMaps;

namespace StandInPhone
{
    // One numbered line of the screen.
    class Target
    {
        public string Text;             // what it shows: label or button text, placeholder, row text
        public string Name;             // its x:Name
        public bool Enabled = true;
        public Action Tap;
        public Action<string> Type;
        public Action<string> Pick;
    }

    class Screen
    {
        // A date picker whose dialog the app opened with Focus().
        public static VisualElement OpenPicker;
        static readonly ConditionalWeakTable<VisualElement, object> hooked = new ConditionalWeakTable<VisualElement, object>();
        // The views made from a CollectionView's ItemTemplate, kept per item as a real list recycles them.
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> rows = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        readonly StringBuilder text = new StringBuilder();
        public readonly List<Target> Targets = new List<Target>();
        public readonly List<ItemsView> Lists = new List<ItemsView>();     // the lists on screen that can be scrolled
        bool numbered = true;   // false for what a dialog or popup covers: shown, but out of reach
        bool inGroup;           // inside a tappable row or frame, whose line already holds its labels
        View rowTap;            // the view whose tap gesture is its row's tap
        string indent = "";

        public override string ToString() => text.ToString();

        // Top to bottom: alert dialogs, an open date picker, popups (top last in the stack), the page.
        public static Screen Show(Xamarin.Forms.Application app, List<AlertArguments> alerts, IReadOnlyList<PopupPage> popups)
        {
            var s = new Screen();
            if (app?.MainPage == null)
            {
                s.text.AppendLine("(nothing on the screen)");
                return s;
            }
            foreach (var alert in Enumerable.Reverse(alerts))
            {
                s.text.AppendLine("=== alert: " + Show(alert.Title) + " ===");
                s.Line(Show(alert.Message));
                foreach (var (button, result) in new[] { (alert.Accept, true), (alert.Cancel, false) })
                    if (button != null)
                        s.Add("button [" + Show(button) + "]", button, () => { alerts.Remove(alert); alert.SetResult(result); });
                s.numbered = false;
            }
            if (OpenPicker != null)
            {
                s.text.AppendLine("=== picker ===");
                s.Inside(OpenPicker);
                s.numbered = false;
            }
            for (int i = popups.Count - 1; i >= 0; i--)
            {
                s.text.AppendLine("=== popup " + popups[i].GetType().Name + " ===");
                s.Walk(popups[i]);
                if (s.numbered)
                    s.Add("(outside the popup)", "outside", () => PopupNavigation.Instance.BackgroundClicked());
                s.numbered = false;
            }
            s.Page(app);
            return s;
        }

        // The page on screen and its enclosing pages: modal top (or main page), flyout, navigation page, current page.
        public static List<Page> Chain(Xamarin.Forms.Application app)
        {
            var chain = new List<Page>();
            for (var p = app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage; p != null; )
            {
                chain.Add(p);
                p = p is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail) : (p as NavigationPage)?.CurrentPage;
            }
            return chain;
        }

        // Whether the page or popup on top shows the app's Loading overlay.
        public static bool ShowsLoading(Element e)
        {
            if (e is VisualElement v && (!v.IsVisible || v.Opacity <= 0))
                return false;
            return e.GetType().Name == "Loading" || ((IElementController)e).LogicalChildren.Any(ShowsLoading);
        }

        void Page(Xamarin.Forms.Application app)
        {
            var chain = Chain(app);
            var top = chain.Last();
            bool menu = chain.OfType<FlyoutPage>().Any(f => f.IsPresented);
            text.AppendLine("=== " + (menu ? "menu " : "") + top.GetType().Name + (string.IsNullOrEmpty(top.Title) ? "" : " \"" + Show(top.Title) + "\"") + (numbered ? "" : " (covered)") + " ===");
            if (NavigationPage.GetTitleView(top) is View titleView)
                Walk(titleView);
            foreach (var item in chain.SelectMany(p => p.ToolbarItems))
            {
                string t = Show(item.Text ?? "");
                Add("toolbar [" + (t.Length > 0 ? t : Source(item.IconImageSource)) + "]", t, () => ((IMenuItemController)item).Activate(), enabled: item.IsEnabled);
            }
            Walk(top);
        }

        void Walk(Element e)
        {
            if (e is DatePicker d)
                Hook(d);
            if (e is VisualElement v && (!v.IsVisible || v.Opacity <= 0))
                return;
            if (e.GetType().Name == "Loading")
                Line("(loading...)");
            else if (e is View view && !(e is Label) && view != rowTap && Tapper(view) is Action tap)
                Group("", view, tap);
            else
                Inside(e);
        }

        void Inside(Element e)
        {
            switch (e)
            {
                case Label l:
                    Label(l);
                    break;
                case InputView i:
                    string kind = i is Editor ? "editor" : i is SearchBar ? "search" : "entry";
                    string value = i is Entry en && en.IsPassword && !string.IsNullOrEmpty(i.Text) ? "****" : "\"" + Show(i.Text) + "\"";
                    Add(kind + Named(i) + " " + value + " (" + Show(i.Placeholder) + ")" + (i.IsReadOnly ? " read-only" : ""), i.Placeholder, null, i, type: t => Type(i, t));
                    break;
                case Button b:
                    Add("button [" + Show(b.Text) + "]", b.Text, () => b.SendClicked(), b);
                    break;
                case CheckBox c:
                    Add("checkbox" + Named(c) + (c.IsChecked ? " [x] " : " [ ] ") + Show(Beside(c)), Beside(c), () => c.IsChecked = !c.IsChecked, c);
                    break;
                case Switch sw:
                    Add("switch" + Named(sw) + (sw.IsToggled ? " on " : " off ") + Show(Beside(sw)), Beside(sw), () => sw.IsToggled = !sw.IsToggled, sw);
                    break;
                case RadioButton r:
                    string says = string.IsNullOrEmpty(r.ContentAsString()) ? Beside(r) : r.ContentAsString();
                    Add("radio" + Named(r) + (r.IsChecked ? " (o) " : " ( ) ") + Show(says), says, () => r.IsChecked = true, r);
                    break;
                case DatePicker d:
                    Add("date" + Named(d) + " " + d.Date.ToString("yyyy-MM-dd"), d.StyleId, null, d,
                        pick: item => { d.Date = DateTime.Parse(item, CultureInfo.InvariantCulture); Closed(d); });
                    break;
                case ListView lv:
                    ListRows(lv);
                    break;
                case ItemsView iv:
                    Rows(iv);
                    break;
                case Maps.Map m:
                    var centre = m.VisibleRegion?.Center ?? default;
                    Add("map" + Named(m) + " (" + m.Pins.Count + " pins" + (m.VisibleRegion == null ? "" : ", around " + At(centre)) + ")", "map", () => m.SendMapClicked(centre), m);
                    foreach (var pin in m.Pins)
                        Line("pin " + Show(pin.Label) + " at " + At(pin.Position));
                    break;
                case WebView w:
                    Line("web " + (w.Source is UrlWebViewSource u ? u.Url : "-"));
                    break;
                case Image img:
                    if (!inGroup && img.Source != null)
                        Line("image " + Source(img.Source));
                    break;
                case ActivityIndicator a:
                    if (a.IsRunning)
                        Line("(busy)");
                    break;
                case SwipeView sv:
                    if (sv.Content != null)
                        Walk(sv.Content);
                    foreach (var item in new[] { sv.LeftItems, sv.RightItems, sv.TopItems, sv.BottomItems }.Where(x => x != null).SelectMany(x => x))
                    {
                        string t = item is MenuItem mi ? mi.Text : Join((View)item);
                        if (item.IsVisible)
                            Add("swipe [" + Show(t) + "]", t, () => item.OnInvoked());
                    }
                    break;
                case RefreshView rv:
                    Add(rv.IsRefreshing ? "(refreshing)" : "pull to refresh", "refresh", () => rv.IsRefreshing = true, rv);
                    if (rv.Content != null)
                        Walk(rv.Content);
                    break;
                default:
                    foreach (var child in ((IElementController)e).LogicalChildren.ToList())
                        if (child is VisualElement)
                            Walk(child);
                    break;
            }
        }

        void Label(Label l)
        {
            string t = Show(LabelText(l));
            var tap = Tapper(l);
            if (tap == null && (inGroup || t.Length == 0 || IsIcon(LabelText(l))))
                return;
            Add((t.Length > 0 ? t : "label") + Named(l) + (tap != null ? " (tap)" : ""), LabelText(l), tap, l);
            foreach (var span in l.FormattedText?.Spans ?? Enumerable.Empty<Span>())
                if (span.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer g)
                    Add("link \"" + Show(span.Text) + "\" (tap)", span.Text, () => g.SendTapped(l), l);
        }

        // A tappable row or frame: one line with its labels (a list row's icons too), then what else can be used in it.
        void Group(string head, View view, Action tap, View tapView = null)
        {
            string t = Join(view, icons: head.Length > 0);
            if (t.Length == 0)
                t = view is Image i ? "image " + Source(i.Source) : view.GetType().Name.ToLowerInvariant();
            Add(head + Show(t) + Named(view) + (tap != null ? " (tap)" : ""), head + Show(t), tap, view);
            var (g, r, ind) = (inGroup, rowTap, indent);
            (inGroup, rowTap, indent) = (true, tapView, indent + "   ");
            Inside(view);
            (inGroup, rowTap, indent) = (g, r, ind);
        }

        void Rows(ItemsView iv)
        {
            var items = iv.ItemsSource?.Cast<object>().Where(x => x != null).ToList() ?? new List<object>();
            var made = rows.GetOrCreateValue(iv);
            if (numbered)
                Lists.Add(iv);
            foreach (var gone in made.Keys.Where(k => !items.Contains(k)).ToList())
            {
                iv.RemoveLogicalChild(made[gone]);
                made.Remove(gone);
            }
            if (items.Count == 0)
            {
                if (iv.EmptyView is View ev)
                {
                    if (ev.Parent == null)
                        iv.AddLogicalChild(ev);
                    Walk(ev);
                }
                else if (iv.EmptyView != null)
                    Line(Show(iv.EmptyView.ToString()));
                return;
            }
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (!made.TryGetValue(item, out var view))
                {
                    // A view is made for every item in the source, not only the rows that would
                    // fit on a phone's screen the way a real CollectionView makes them.
                    view = iv.ItemTemplate?.CreateContent() as View ?? new Label { Text = item.ToString() };
                    view.BindingContext = item;
                    iv.AddLogicalChild(view);
                    made[item] = view;
                }
                if (!view.IsVisible)
                    continue;
                if (iv is SelectableItemsView s && s.SelectionMode == SelectionMode.Single)
                    Group("row " + (i + 1) + ": ", view, () => s.SelectedItem = item);
                else
                {
                    var tapView = FirstTappable(view);
                    Group("row " + (i + 1) + ": ", view, tapView == null ? null : Tapper(tapView), tapView);
                }
            }
        }

        void ListRows(ListView lv)
        {
            if (lv.HeaderElement is View header)
                Walk(header);
            var cells = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                int index = i;
                Action tap = () => lv.NotifyRowTapped(index, cell);
                if (cell is ViewCell vc && vc.View != null)
                {
                    // A row whose view has a tap gesture takes the tap itself, as on a phone.
                    var tapView = FirstTappable(vc.View);
                    if (vc.View.IsVisible)
                        Group("row " + (i + 1) + ": ", vc.View, tapView == null ? tap : Tapper(tapView), tapView);
                }
            }
            if (lv.FooterElement is View footer)
                Walk(footer);
        }

        // The last row reached by scrolling, per items source (a new source, or one cleared, starts at the top).
        static readonly ConditionalWeakTable<object, StrongBox<int>> reached = new ConditionalWeakTable<object, StrongBox<int>>();

        // A drag to the end of the list: while it moves, the list reports every row that comes into
        // view as the last visible one, as a real list does, up to its last row; at the last row it reports nothing.
        public static void ScrollToEnd(ItemsView iv)
        {
            var items = iv.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var last = iv.ItemsSource == null ? new StrongBox<int>(-1) : reached.GetValue(iv.ItemsSource, Mark);
            // Each scroll event gives the row index as VerticalOffset and a fixed five-row window
            // ending at that row. On a device, Xamarin.Forms gives VerticalOffset as a distance in
            // device units and takes the visible indexes from the real layout.
            for (int i = last.Value + 1; i < items.Count; i++)
                iv.SendScrolled(new ItemsViewScrolledEventArgs { VerticalDelta = 1, VerticalOffset = i, FirstVisibleItemIndex = Math.Max(0, i - 4), CenterItemIndex = Math.Max(0, i - 2), LastVisibleItemIndex = i });
            last.Value = Math.Max(last.Value, items.Count - 1);
        }

        // A source's mark, taken back to the top when the list is reset (cleared to be filled again).
        static StrongBox<int> Mark(object source)
        {
            var mark = new StrongBox<int>(-1);
            if (source is INotifyCollectionChanged changing)
                changing.CollectionChanged += (s, e) =>
                {
                    if (e.Action == NotifyCollectionChangedAction.Reset)
                        mark.Value = -1;
                };
            return mark;
        }

        static void Type(InputView i, string text)
        {
            if (i.IsReadOnly)
                throw new PhoneError("that field is read-only");
            if (text.Length > i.MaxLength)
                text = text.Substring(0, i.MaxLength);
            var controller = (IElementController)i;
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            // The whole text is set in one assignment, which replaces what the field held and
            // raises TextChanged at most once. Typing on a phone's keyboard changes the text one
            // keystroke at a time.
            i.Text = text;
            controller.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        static void Closed(VisualElement picker)
        {
            if (OpenPicker == picker)
                OpenPicker = null;
        }

        // Focus() on a date picker opens its dialog on a phone.
        static void Hook(VisualElement picker)
        {
            if (hooked.TryGetValue(picker, out _))
                return;
            hooked.Add(picker, null);
            picker.FocusChangeRequested += (s, a) =>
            {
                if (a.Focus)
                    OpenPicker = picker;
                else
                    Closed(picker);
                a.Result = true;
            };
        }

        static Action Tapper(View v)
        {
            var g = v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            return g == null ? (Action)null : () => g.SendTapped(v);
        }

        static View FirstTappable(Element e)
        {
            if (e is VisualElement v && !v.IsVisible)
                return null;
            if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                return view;
            return ((IElementController)e).LogicalChildren.Select(FirstTappable).FirstOrDefault(x => x != null);
        }

        // The visible labels' text in a row or frame (icon-only labels only when icons is set).
        static string Join(Element e, bool icons = false)
        {
            var texts = new List<string>();
            void Collect(Element x)
            {
                if (x is VisualElement v && (!v.IsVisible || v.Opacity <= 0) || x is ItemsView)
                    return;
                if (x is Label l && !string.IsNullOrWhiteSpace(LabelText(l)) && (icons || !IsIcon(LabelText(l))))
                    texts.Add(LabelText(l));
                foreach (var child in ((IElementController)x).LogicalChildren)
                    Collect(child);
            }
            Collect(e);
            return string.Join(" | ", texts);
        }

        static string At(Maps.Position p) => p.Latitude.ToString("0.#####", CultureInfo.InvariantCulture) + ", " + p.Longitude.ToString("0.#####", CultureInfo.InvariantCulture);

        // What a check box, switch or radio button says: the labels beside it.
        static string Beside(View v) => v.Parent is Layout<View> layout
            ? string.Join(" ", layout.Children.OfType<Label>().Where(l => l.IsVisible && !IsIcon(LabelText(l))).Select(LabelText)) : "";

        // A label of TextType Html shows its text without the tags, as a phone does.
        static string LabelText(Label l) => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text))
            : l.TextType == TextType.Html && l.Text != null ? Regex.Replace(Regex.Replace(l.Text, "<[^>]*>", " "), @"\s+", " ") : l.Text;

        static string Named(Element e) => string.IsNullOrEmpty(e.StyleId) ? "" : " #" + e.StyleId;

        // Font icons (private use and the other code points icon fonts take) show as <icon f004>.
        static string Show(string s) => s == null ? "" : string.Concat(s.EnumerateRunes().Select(r => Icon(r) ? "<icon " + r.Value.ToString("x") + ">" : r.ToString()))
            .Replace("\r", "").Replace("\n", " / ").Trim();

        static bool Icon(Rune r) => r.Value >= 0xE000 && r.Value <= 0xFAFF || r.Value >= 0xFFD0 && r.Value <= 0xFFDF || r.Value >= 0xF0000;

        static bool IsIcon(string s) => !string.IsNullOrWhiteSpace(s) && s.EnumerateRunes().All(r => Icon(r) || Rune.IsWhiteSpace(r));

        static string Source(ImageSource source) => source switch
        {
            null => "-",
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            FontImageSource f => Show(f.Glyph),
            _ => "(picture)",
        };

        void Line(string line) => text.AppendLine("     " + indent + line);

        void Add(string line, string match, Action tap, VisualElement view = null, Action<string> type = null, Action<string> pick = null, bool enabled = true)
        {
            enabled &= view?.IsEnabled ?? true;
            if (!numbered)
            {
                Line(line + (enabled ? "" : " (disabled)"));
                return;
            }
            Targets.Add(new Target { Text = match, Name = view?.StyleId, Enabled = enabled, Tap = tap, Type = type, Pick = pick });
            text.AppendLine(Targets.Count.ToString().PadLeft(3) + ". " + indent + line + (enabled ? "" : " (disabled)"));
        }
    }

    // A command the phone cannot carry out (unknown target, disabled button ...).
    class PhoneError : Exception
    {
        public PhoneError(string message) : base(message) { }
    }
}
