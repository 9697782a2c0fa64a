// Stand-in for the phone: starts the Android head's launcher activity, shows the screen as text and acts like a user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Syncfusion.SfBarcode.XForms;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.SfPicker.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Application = Xamarin.Forms.Application;
using SfDataGrid = Syncfusion.SfDataGrid.XForms.SfDataGrid;
using SfListView = Syncfusion.ListView.XForms.SfListView;

namespace talreZa.Commerce.Device
{
    public class Phone
    {
        /// <summary>
        /// Redirects are off so that Load sees each hop and raises Navigating for it.
        /// </summary>
        private static readonly HttpClient _http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        private readonly UiThread _ui = new UiThread();
        private readonly ConditionalWeakTable<WebView, string> _pages = new ConditionalWeakTable<WebView, string>();
        /// <summary>
        /// Counts of the toasts and launcher openings Show has already printed, so that each one
        /// appears only once.
        /// </summary>
        private int _toasts;
        private int _opened;

        public bool Closed => Activity.Current == null;

        public void Start()
        {
            Xamarin.Forms.Device.MainThreadContext = _ui;
            WebView.Loader = (view, url) => Load(view, url);
            // An activity the app starts is launched later on the UI thread, not inside the call
            // that asked for it.
            Activity.StartRequested += (type, intent) => _ui.Post(_ => Activity.Launch(type, intent), null);
            var launcher = typeof(talreZa.Commerce.Mobile.App.Droid.MainActivity).Assembly.GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            _ui.Post(_ => Activity.Launch(launcher), null);
            Settle();
        }

        public string Execute(string line)
        {
            var parts = line.Trim().Split(' ', 2);
            var arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            string result;
            try
            {
                result = Act(parts[0].ToLowerInvariant(), arg);
            }
            catch (Exception exception)
            {
                result = "! " + exception.GetType().Name + ": " + exception.Message;
            }
            Settle();
            var screen = Show();
            return result == null ? screen : result + Environment.NewLine + screen;
        }

        private string Act(string command, string arg)
        {
            // While any alert is open, every command except show and answer is refused.
            if (WaitingForUser() && command != "show" && command != "answer")
            {
                return "an alert is open: answer it first";
            }
            switch (command)
            {
                case "show":
                    return null;
                case "tap":
                    return _ui.Invoke(() => Tap(arg));
                case "enter":
                    // A leading quote lets the target contain spaces: enter "Post code" 2000
                    // targets Post code and types 2000; otherwise the first word is the target.
                    var enter = arg.StartsWith("\"") ? arg.Substring(1).Split('"', 2) : arg.Split(' ', 2);
                    return _ui.Invoke(() => Enter(enter[0], enter.Length > 1 ? enter[1].Trim() : string.Empty));
                case "answer":
                    return _ui.Invoke(() => Answer(arg));
                case "back":
                    _ui.Post(_ => Activity.Current?.PressBack(), null);
                    return null;
                case "open":
                    return _ui.Invoke(() => Open(arg));
                case "notify":
                    _ui.Post(_ => Activity.Current?.DeliverNewIntent(new Intent().PutExtra("message", arg)), null);
                    return null;
                default:
                    return "unknown command: " + command;
            }
        }

        public string Show()
        {
            return _ui.Invoke(() =>
            {
                var lines = new List<string>();
                if (Closed)
                {
                    return "(app closed)";
                }
                lock (Alerts.Open)
                {
                    foreach (var alert in Alerts.Open)
                    {
                        lines.Add($"ALERT {alert.Title}: {alert.Message} [{string.Join("] [", new[] { alert.Accept, alert.Cancel }.Where(b => b != null))}]");
                    }
                }
                var popups = new List<string>();
                var screen = new List<string>();
                if (Application.Current?.MainPage != null)
                {
                    Render(Application.Current.MainPage, 0, screen, popups);
                }
                lines.AddRange(popups);
                lines.AddRange(screen);
                lock (Android.Widget.Toast.Shown)
                {
                    lines.AddRange(Android.Widget.Toast.Shown.Skip(_toasts).Select(t => "TOAST " + t));
                    _toasts = Android.Widget.Toast.Shown.Count;
                }
                lines.AddRange(Xamarin.Essentials.Launcher.Opened.Skip(_opened).Select(u => "OPENED " + u));
                _opened = Xamarin.Essentials.Launcher.Opened.Count;
                return string.Join(Environment.NewLine, lines);
            });
        }

        // Lets posted work run, walks the tree once (controls raise their Loaded events then) and waits again.
        private void Settle()
        {
            _ui.WaitIdle(WaitingForUser);
            _ui.Invoke(() => Visible(Application.Current?.MainPage).Count());
            _ui.WaitIdle(WaitingForUser);
        }

        private static bool WaitingForUser()
        {
            lock (Alerts.Open)
            {
                return Alerts.Open.Count > 0;
            }
        }

        #region Screen

        private void Render(Element element, int depth, List<string> lines, List<string> popups)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            // An open popup is drawn into the popup list, which Show prints above the page, while
            // the layout's own content stays in place.
            if (element is SfPopupLayout layout)
            {
                if (layout.Content != null)
                {
                    Render(layout.Content, depth, lines, popups);
                }
                if (layout.IsOpen && layout.PopupView != null)
                {
                    popups.Add("POPUP" + Id(layout));
                    foreach (var child in layout.PopupView.LogicalChildren)
                    {
                        Render(child, 1, popups, popups);
                    }
                }
                return;
            }
            var text = Describe(element);
            if (text != null)
            {
                lines.Add(new string(' ', depth * 2) + text);
                // Only described elements indent their children; layouts and other silent wrappers
                // add no depth.
                depth++;
            }
            foreach (var child in element.LogicalChildren.ToList())
            {
                Render(child, depth, lines, popups);
            }
        }

        private string Describe(Element element)
        {
            switch (element)
            {
                case Label label:
                    return string.IsNullOrEmpty(label.Text) ? null : label.Text + Id(element);
                case Entry entry:
                    return $"[{entry.Text ?? string.Empty}]{(string.IsNullOrEmpty(entry.Text) ? " " + entry.Placeholder : string.Empty)}{Id(element)}";
                case Button button:
                    return $"({button.Text}){Id(element)}";
                case SfCheckBox check:
                    return $"[{(check.IsChecked ? "x" : " ")}] {check.Text}{Id(element)}";
                case SfButton button:
                    return $"({button.Text}){Id(element)}";
                case ImageButton _:
                    return Id(element) == string.Empty ? null : "(image)" + Id(element);
                case SfTabItem tab:
                    return $"TAB {tab.Title}{(((SfTabView)tab.Parent).SelectedIndex == ((SfTabView)tab.Parent).Items.IndexOf(tab) ? " *" : string.Empty)}";
                case SfBarcode barcode:
                    return "BARCODE " + barcode.Text;
                case SfNumericUpDown numeric:
                    return $"<{numeric.Value}>{Id(element)}";
                case SfCalendar calendar:
                    return $"CALENDAR {calendar.SelectedDate:dd/MM/yyyy}{Id(element)}";
                case SfPicker picker:
                    return picker.IsOpen ? "PICKER" + Id(element) + string.Concat((picker.ItemsSource as System.Collections.IEnumerable)?.Cast<object>()
                        .Select(c => " [" + (c is System.Collections.IEnumerable column && !(c is string) ? string.Join(" ", column.Cast<object>()) : c) + "]") ?? Enumerable.Empty<string>()) : null;
                case WebView web:
                    var html = Html(web);
                    return html == null ? null : "WEB " + PlainText(html) + string.Concat(Links(html).Select(l => $" <{l.Text} -> {l.Href}>"));
                default:
                    return null;
            }
        }

        private static string Id(Element element)
        {
            var id = element.AutomationId ?? element.StyleId;
            return string.IsNullOrEmpty(id) ? string.Empty : " #" + id;
        }

        /// <summary>
        /// Open popup contents come first, then the element, then its visible children depth first,
        /// so Find prefers what sits in a popup.
        /// </summary>
        private IEnumerable<Element> Visible(Element element)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible))
            {
                yield break;
            }
            var children = element.LogicalChildren.ToList();
            if (element is SfPopupLayout layout && layout.IsOpen && layout.PopupView != null)
            {
                foreach (var child in layout.PopupView.LogicalChildren.SelectMany(Visible))
                {
                    yield return child;
                }
                children.Remove(layout.PopupView);
            }
            yield return element;
            foreach (var child in children.SelectMany(Visible))
            {
                yield return child;
            }
        }

        #endregion Screen

        #region Actions

        /// <summary>
        /// Tries, in order, automation or style id, exact text, case-ignoring text prefix and type
        /// name; the first match in Visible order wins.
        /// </summary>
        private Element Find(string target)
        {
            var all = Visible(Application.Current?.MainPage).ToList();
            return all.FirstOrDefault(e => e.AutomationId == target || e.StyleId == target)
                ?? all.FirstOrDefault(e => Text(e) == target)
                ?? all.FirstOrDefault(e => Text(e)?.StartsWith(target, StringComparison.OrdinalIgnoreCase) == true)
                ?? all.FirstOrDefault(e => e.GetType().Name == target);
        }

        private static string Text(Element element)
        {
            switch (element)
            {
                case Label label: return label.Text;
                case Button button: return button.Text;
                case SfButton button: return button.Text;
                case SfTabItem tab: return tab.Title;
                case Entry entry: return entry.Placeholder;
                default: return null;
            }
        }

        private string Tap(string target) => Tap(Find(target), target);

        private string Tap(Element element, string target = null)
        {
            switch (element)
            {
                case null:
                    return "not found: " + target;
                case Button button:
                    button.SendClicked();
                    return null;
                case ImageButton button:
                    button.SendClicked();
                    return null;
                case SfButton button:
                    button.SendClicked();
                    return null;
                case SfTabItem tab:
                    var header = tab.HeaderContent;
                    var recognizer = (header as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                    if (recognizer != null)
                    {
                        recognizer.SendTapped((View)header);
                        return null;
                    }
                    ((SfTabView)tab.Parent).SelectedIndex = ((SfTabView)tab.Parent).Items.IndexOf(tab);
                    return null;
            }
            // Walks up from the element until an ancestor can take the tap: a tap recognizer, a
            // list or segmented item, a tab, or the first button in a tapped layout or grid cell.
            for (var current = element; current != null; current = current.Parent)
            {
                var tap = (current as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    tap.SendTapped((View)current);
                    return null;
                }
                if (current.Parent is SfListView list)
                {
                    list.TapItem(current.BindingContext);
                    return null;
                }
                if (current.Parent is SfSegmentedControl segments)
                {
                    segments.SelectedIndex = segments.LogicalChildren.ToList().IndexOf(current);
                    return null;
                }
                if (current is SfTabItem tab)
                {
                    return Tap(tab.Title);
                }
                if ((current == element && current is Layout) || current.Parent is SfDataGrid)
                {
                    var inner = Visible(current).FirstOrDefault(e => e is Button || e is SfButton);
                    if (inner != null)
                    {
                        return Tap(inner);
                    }
                }
            }
            return "nothing to tap: " + target;
        }

        private string Enter(string target, string text)
        {
            switch (Find(target))
            {
                case Entry entry:
                    entry.Text = text;
                    return null;
                case SfNumericUpDown numeric:
                    numeric.Enter(double.Parse(text));
                    return null;
                case SfCalendar calendar:
                    return calendar.SelectDate(DateTime.Parse(text)) ? null : "date refused: " + text;
                case SfPicker picker:
                    if (!picker.Select(text.Split(new[] { ' ', ',', ':' }, StringSplitOptions.RemoveEmptyEntries)))
                    {
                        return "value refused: " + text;
                    }
                    picker.PressOk();
                    return null;
                default:
                    return "no input: " + target;
            }
        }

        /// <summary>
        /// Answers the newest alert; any word other than its accept text, ignoring case, counts as
        /// cancel.
        /// </summary>
        private static string Answer(string button)
        {
            Alert alert;
            lock (Alerts.Open)
            {
                alert = Alerts.Open.LastOrDefault();
            }
            if (alert == null)
            {
                return "no alert";
            }
            alert.Answer(string.Equals(button, alert.Accept, StringComparison.OrdinalIgnoreCase));
            return null;
        }

        private string Open(string link)
        {
            foreach (var web in Visible(Application.Current?.MainPage).OfType<WebView>())
            {
                var html = Html(web);
                var href = html == null ? null : Links(html).FirstOrDefault(l => l.Text == link || l.Href == link).Href;
                if (href != null || link.Contains("://"))
                {
                    var baseUrl = (web.Source as HtmlWebViewSource)?.BaseUrl ?? (web.Source as UrlWebViewSource)?.Url;
                    var url = href ?? link;
                    // A link with no colon is resolved against the page's base or source address.
                    if (!url.Contains(":") && Uri.TryCreate(baseUrl, UriKind.Absolute, out var root))
                    {
                        url = new Uri(root, url).ToString();
                    }
                    Load(web, url);
                    return null;
                }
            }
            return "no link: " + link;
        }

        #endregion Actions

        #region Web

        private string Html(WebView web)
        {
            if (_pages.TryGetValue(web, out var page))
            {
                return page;
            }
            return (web.Source as HtmlWebViewSource)?.Html;
        }

        // The page as a reader sees it: no styles or scripts, images by their address, tags dropped, spaces collapsed.
        private static string PlainText(string html)
        {
            var text = Regex.Replace(html, "<(style|script)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<img[^>]*src=[\"']([^\"']*)[^>]*>", " [image $1] ", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]+>", " "));
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        private static IEnumerable<(string Text, string Href)> Links(string html)
        {
            return Regex.Matches(html, "<a[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase)
                .Select(m => (Regex.Replace(m.Groups[2].Value, "<[^>]+>", string.Empty).Trim(), WebUtility.HtmlDecode(m.Groups[1].Value)));
        }

        // Loads a page the way a browser does: Navigating (cancellable) for each address, redirects followed, then Navigated.
        private void Load(WebView web, string url)
        {
            // After ten redirects the loop stops, and Navigated is raised for the last address
            // without fetching it.
            for (var hops = 0; hops < 10; hops++)
            {
                if (!web.SendNavigating(url))
                {
                    return;
                }
                // A non-http address drops the fetched page, so Html falls back to the view's own
                // HTML source.
                if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    _pages.Remove(web);
                    break;
                }
                var response = _http.GetAsync(url).GetAwaiter().GetResult();
                if (response.Headers.Location == null)
                {
                    _pages.AddOrUpdate(web, response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                    break;
                }
                url = new Uri(new Uri(url), response.Headers.Location).ToString();
            }
            web.SendNavigated(url);
        }

        #endregion Web
    }
}
