// Stand-in for the phone: runs the app on the Android stand-in's main thread, prints what is on
// screen as text and turns commands into taps, typing and the back button.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;

namespace Phone
{
    public class Phone
    {
        static readonly ConditionalWeakTable<CarouselView, object> scrolledTo = new ConditionalWeakTable<CarouselView, object>();
        static readonly ConditionalWeakTable<WebView, string> loaded = new ConditionalWeakTable<WebView, string>();

        /// <summary>
        /// Creates the activity marked MainLauncher in the Android head and calls its OnCreate on
        /// the main thread, then points the app at the server given and the database at this machine.
        /// </summary>
        public static Phone Start(string serverUrl)
        {
            var phone = new Phone();
            Type launcher = Assembly.Load("EvdeMex.Droid").GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            MainThread.Send(() =>
            {
                object activity = Activator.CreateInstance(launcher);
                launcher.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activity, new object[] { null });
                Application.Current.DescendantAdded += phone.Attached;
            });
            EvdeMex.App.url = serverUrl;
            // No database server runs on this machine: fail in seconds, not in a minute.
            EvdeMex.App.connstring = Regex.Replace(Regex.Replace(EvdeMex.App.connstring,
                "data source=[^;]*", "data source=127.0.0.1"), "Connect Timeout=[0-9]*", "Connect Timeout=3");
            return phone;
        }

        /// <summary>Runs one command line; what it shows goes to standard output.</summary>
        public void Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            string arg = words.Length > 1 ? words[1] : null;
            string rest = words.Length > 2 ? words[2] : null;
            if (words[0] == "wait")
            {
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg ?? "1")));
                return;
            }
            MainThread.Send(() =>
            {
                try
                {
                    switch (words[0])
                    {
                        case "show": Show(); break;
                        case "tap": Tap(arg, rest); break;
                        case "type": Type(arg, rest ?? ""); break;
                        case "pick": Pick(Find<ListView>(arg), rest); break;
                        case "menu": Menu(arg == null ? null : line.Trim().Substring(5)); break;
                        case "back": Back(); break;
                        default: Console.WriteLine("commands: show, tap, type, pick, menu, back, wait, quit"); break;
                    }
                }
                catch (InvalidOperationException e)
                {
                    Console.WriteLine(e.Message);
                }
            });
        }

        // What a renderer would do when an element comes on screen: follow a carousel's scrolling
        // and load a web view's address.
        void Attached(object sender, ElementEventArgs e)
        {
            if (e.Element is CarouselView carousel)
                carousel.ScrollToRequested += (s, a) =>
                {
                    // Only the index is kept in this stub, so Position and CurrentItem do not
                    // change, whereas a scroll on Android moves them to that item.
                    scrolledTo.AddOrUpdate(carousel, a.Index);
                };
            if (e.Element is WebView web)
            {
                Load(web);
                web.PropertyChanged += (s, a) =>
                {
                    if (a.PropertyName == WebView.SourceProperty.PropertyName)
                        Load(web);
                };
            }
        }

        /// <summary>
        /// Loads a web view's address: each address, redirects included, is first offered to the
        /// page's Navigating handler, which may cancel it; then Navigated is raised.
        /// </summary>
        async void Load(WebView web)
        {
            if (!(web.Source is UrlWebViewSource source) || string.IsNullOrEmpty(source.Url))
                return;
            string url = source.Url;
            // A new client for each load means cookies set by one page are not sent on the next
            // load, whereas an Android WebView keeps its cookies across loads.
            var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            for (int hop = 0; hop < 10; hop++)
            {
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                ((IWebViewController)web).SendNavigating(navigating);
                if (navigating.Cancel)
                    return;
                var result = WebNavigationResult.Success;
                try
                {
                    HttpResponseMessage response = await client.GetAsync(url);
                    if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400 && response.Headers.Location != null)
                    {
                        url = new Uri(new Uri(url), response.Headers.Location).ToString();
                        continue;
                    }
                    // Only the page's text is kept here, with its tags stripped, so no script runs
                    // and no form can be sent, unlike an Android WebView, which renders the page
                    // and runs its scripts.
                    loaded.AddOrUpdate(web, url + " " + Text(await response.Content.ReadAsStringAsync()));
                }
                catch (HttpRequestException e)
                {
                    loaded.AddOrUpdate(web, url + " " + e.Message);
                    result = WebNavigationResult.Failure;
                }
                ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, result));
                return;
            }
        }

        static string Text(string html) => Regex.Replace(Regex.Replace(html, "<[^>]*>", " "), @"\s+", " ").Trim();

        static Page Screen()
        {
            Page page = Application.Current.MainPage;
            while (true)
            {
                if (page is FlyoutPage flyout)
                    page = flyout.Detail;
                else if (page is NavigationPage navigation)
                    page = navigation.CurrentPage;
                else
                    return page;
            }
        }

        /// <summary>The visible elements of the screen in order, list rows included.</summary>
        static IEnumerable<Element> Elements(Element root)
        {
            if (root is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return root;
            IEnumerable<Element> children = root is ListView list
                ? Rows(list).Select(row => (Element)row.View)
                : ((IElementController)root).LogicalChildren;
            foreach (Element child in children.Where(c => c != null))
                foreach (Element element in Elements(child))
                    yield return element;
        }

        static IEnumerable<ViewCell> Rows(ListView list) =>
            ((ITemplatedItemsView<Cell>)list).TemplatedItems.OfType<ViewCell>();

        static string Name(Element element)
        {
            if (!string.IsNullOrEmpty(element.StyleId))
                return element.StyleId;
            for (Element owner = element.Parent; owner != null; owner = owner.Parent)
            {
                FieldInfo field = owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .FirstOrDefault(f => typeof(Element).IsAssignableFrom(f.FieldType) && f.GetValue(owner) == element);
                if (field != null)
                    return field.Name;
            }
            return null;
        }

        static string FileName(ImageSource source) =>
            source is UriImageSource uri ? uri.Uri.Segments.Last()
            : source is FileImageSource file ? file.File
            : null;

        static void Show()
        {
            Page page = Screen();
            Console.WriteLine("== " + page.GetType().Name + " ==");
            string title = NavigationPage.GetTitleView(page) is View view ? Flat(view) : "";
            if (title.Length > 0)
                Console.WriteLine("title: " + title);
            if (page is ContentPage content && content.Content != null)
                Print(content.Content);
        }

        /// <summary>
        /// Prints an element and what it holds, a line each; a grid's row or a horizontal stack
        /// goes on one line, and a list's rows are numbered.
        /// </summary>
        static void Print(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            if (element is Grid grid)
            {
                foreach (var row in grid.Children.Where(c => c.IsVisible).GroupBy(Grid.GetRow).OrderBy(r => r.Key))
                    WriteLine(string.Join(" | ", row.Select(Flat).Where(t => t.Length > 0)));
                return;
            }
            if (element is StackLayout stack && stack.Orientation == StackOrientation.Horizontal)
            {
                WriteLine(Flat(stack));
                return;
            }
            WriteLine(Describe(element));
            if (element is ListView list)
            {
                int number = 0;
                foreach (ViewCell row in Rows(list))
                    Console.WriteLine("  " + ++number + ". " + Line(row));
                return;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
                Print(child);
        }

        static void WriteLine(string text)
        {
            if (!string.IsNullOrEmpty(text))
                Console.WriteLine(text);
        }

        static string Flat(Element element) =>
            string.Join(" ", Elements(element).Select(Describe).Where(d => d != null));

        static string Line(ViewCell row) => Flat(row.View);

        static string Describe(Element element)
        {
            string disabled = element is VisualElement visual && !visual.IsEnabled ? " (disabled)" : "";
            switch (element)
            {
                case Label label:
                    return string.IsNullOrEmpty(label.Text) ? null : label.Text;
                case Entry entry:
                    return "[entry " + Name(entry) + ": " + entry.Text + " (" + entry.Placeholder + ")]" + disabled;
                case Editor editor:
                    return "[editor " + Name(editor) + ": " + editor.Text + "]" + disabled;
                case Button button:
                    return "[button " + button.Text + "]" + disabled;
                case ImageButton imageButton:
                    return "[imagebutton " + (Name(imageButton) ?? FileName(imageButton.Source))
                        + (imageButton.CommandParameter != null ? " " + imageButton.CommandParameter : "") + "]" + disabled;
                case RadioButton radio:
                    return (radio.IsChecked ? "(x) " : "( ) ") + Name(radio) + disabled;
                case Stepper stepper:
                    return "[stepper " + Name(stepper) + ": " + stepper.Value + "]" + disabled;
                case ZXingBarcodeImageView barcode:
                    return "qr " + barcode.BarcodeFormat + ": " + barcode.BarcodeValue + Environment.NewLine + Draw(barcode);
                case Image image:
                    return FileName(image.Source) is string file ? "image " + file : null;
                case ListView list:
                    return "list " + Name(list) + ":" + disabled;
                case CarouselView carousel:
                    string items = string.Join(", ", (carousel.ItemsSource ?? new object[0]).Cast<object>()
                        .Select<object, string>(i => Uri.TryCreate(i.ToString(), UriKind.Absolute, out Uri u) ? u.Segments.Last() : i.ToString()));
                    return "carousel " + Name(carousel) + ": " + items
                        + (scrolledTo.TryGetValue(carousel, out object at) ? "; at " + at : "");
                case WebView web:
                    if (web.Source is HtmlWebViewSource html)
                        return "web: " + Text(html.Html ?? "");
                    return "web: " + (loaded.TryGetValue(web, out string page) ? page : (web.Source as UrlWebViewSource)?.Url);
                default:
                    return null;
            }
        }

        static string Draw(ZXingBarcodeImageView barcode)
        {
            if (string.IsNullOrEmpty(barcode.BarcodeValue))
                return "";
            var matrix = new ZXing.MultiFormatWriter().encode(barcode.BarcodeValue, barcode.BarcodeFormat, 0, 0);
            var lines = new List<string>();
            for (int y = 0; y < matrix.Height; y++)
            {
                var line = new System.Text.StringBuilder();
                for (int x = 0; x < matrix.Width; x++)
                    line.Append(matrix[x, y] ? "██" : "  ");
                lines.Add(line.ToString());
            }
            return string.Join(Environment.NewLine, lines);
        }

        static T Find<T>(string target, string parameter = null) where T : Element
        {
            T found = Elements(Screen()).OfType<T>().FirstOrDefault(e => Matches(e, target)
                && (parameter == null || ((e as ImageButton)?.CommandParameter ?? (e as Button)?.CommandParameter)?.ToString() == parameter));
            return found ?? throw new InvalidOperationException("not on screen: " + target + (parameter != null ? " " + parameter : ""));
        }

        static bool Matches(Element element, string target) =>
            Name(element) == target
            || (element is Button button && button.Text == target)
            || (element is ImageButton imageButton && FileName(imageButton.Source) == target);

        static void Refuse(VisualElement element, string target)
        {
            // Here a disabled element stops the command with a message; on a phone, a touch on a
            // disabled element simply has no effect.
            if (!element.IsEnabled)
                throw new InvalidOperationException("disabled: " + target);
        }

        static void Tap(string target, string parameter)
        {
            VisualElement element = Find<VisualElement>(target, parameter);
            Refuse(element, target);
            // Only Clicked is raised here, through SendClicked, whereas a real touch on Android
            // also raises Pressed and Released.
            if (element is Button button)
                ((IButtonController)button).SendClicked();
            else if (element is ImageButton imageButton)
                ((IButtonController)imageButton).SendClicked();
            else if (element is RadioButton radio)
                radio.IsChecked = true;
            else
                throw new InvalidOperationException("cannot tap: " + target);
        }

        static void Type(string target, string text)
        {
            VisualElement element = Find<VisualElement>(target);
            Refuse(element, target);
            // Here the whole text replaces the old one in a single change and Completed is never
            // raised, unlike typing on a phone, which changes Text one key at a time and raises
            // Completed on the return key.
            if (element is InputView input)
                input.Text = text;
            else if (element is Stepper stepper)
                stepper.Value = double.Parse(text);
            else
                throw new InvalidOperationException("cannot type into: " + target);
        }

        /// <summary>Taps a list row as a finger does: selection, the cell's Tapped and ItemTapped.</summary>
        static void Pick(ListView list, string row)
        {
            Refuse(list, Name(list));
            List<ViewCell> rows = Rows(list).ToList();
            int index = int.TryParse(row, out int number) ? number - 1 : rows.FindIndex(r => Line(r).Contains(row ?? ""));
            if (index < 0 || index >= rows.Count)
                throw new InvalidOperationException("no such row: " + row);
            list.NotifyRowTapped(index, rows[index]);
        }

        /// <summary>Lists the flyout menu, or taps the entry with the title given.</summary>
        static void Menu(string title)
        {
            Page page = Application.Current.MainPage;
            while (!(page is FlyoutPage) && page is NavigationPage navigation)
                page = navigation.CurrentPage;
            if (!(page is FlyoutPage flyout))
                throw new InvalidOperationException("no menu on this screen");
            ListView list = Elements(flyout.Flyout).OfType<ListView>().First();
            if (title != null)
            {
                Pick(list, title);
                return;
            }
            foreach (ViewCell row in Rows(list))
                Console.WriteLine("  " + Line(row));
        }

        static void Back()
        {
            if (!Application.Current.MainPage.SendBackButtonPressed())
                Console.WriteLine("(the app goes to the background)");
        }
    }
}
