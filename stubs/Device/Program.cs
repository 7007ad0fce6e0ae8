// Stand-in for the Android phone that runs PM Mobile: it starts the head's activity marked MainLauncher = true,
// runs the app on one main thread, shows the top page as text and takes typed commands, one a line:
// tap TEXT, type N TEXT, pick N ITEM, date N MM/dd/yyyy, time N HH:mm, answer BUTTON, prompt TEXT,
// back, sleep, resume, show, quit. Started activities and sent texts show as "device:" lines.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Activity = Android.App.Activity;
using ActivityAttribute = Android.App.ActivityAttribute;
using Flurl.Http;
using Xamarin.Forms;

namespace AndroidDevice
{
    // The main thread: runs posted work one item at a time and counts the app's async operations.
    class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Work, object State)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        int operations, httpCalls;

        public MainThread() => FlurlHttp.Configure(s =>
        {
            s.BeforeCall = call => Interlocked.Increment(ref httpCalls);
            s.AfterCall = call => Interlocked.Decrement(ref httpCalls);
        });

        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        // Runs work until the app has nothing left to do, or only waits on a dialog; false when it stops answering.
        public bool RunUntilIdle()
        {
            while (true)
            {
                while (queue.TryTake(out var item)) item.Work(item.State);
                if (operations == 0) return true;
                bool waitsOnDialog = Screen.Dialogs.Count > 0 && httpCalls == 0;
                if (!queue.TryTake(out var next, waitsOnDialog ? 300 : 60000)) return waitsOnDialog;
                next.Work(next.State);
            }
        }
    }

    record Shown(string Line, string Text, object Target, object Item = null);

    static class Program
    {
        static readonly MainThread main = new MainThread();

        static Page CurrentPage => Application.Current.MainPage is NavigationPage navigation ? navigation.CurrentPage : Application.Current.MainPage;

        static int Main()
        {
            // Every thread formats as en-US whatever culture the host has, where a phone would use
            // the culture set in its own settings.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en-US");
            SynchronizationContext.SetSynchronizationContext(main);
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            var launcher = Assembly.Load("NorvoVik.Droid").GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(launcher);
            var line = "";
            Action command = () =>
            {
                // Only OnCreate runs, with an empty bundle; Android would follow it with OnStart
                // and OnResume, which this Activity does not have.
                activity.Create(new Android.OS.Bundle());
                Application.Current.SendStart();
                CurrentPage.SendAppearing();
            };
            do
            {
                if (Console.IsInputRedirected && line != "") Console.WriteLine("> " + line);
                try
                {
                    main.Post(_ => command(), null);
                    if (!main.RunUntilIdle()) Screen.Events.Add("the app does not answer");
                }
                catch (Exception e)
                {
                    Console.WriteLine("device: PM Mobile has stopped: " + e);
                    return 1;
                }
                Show();
                line = Console.ReadLine();
                var words = (line ?? "quit").Split(' ', 3);
                command = () => Run(words);
            }
            while (line != null && line != "quit");
            return 0;
        }

        static void Run(string[] words)
        {
            var shown = Collect(CurrentPage);
            string rest = string.Join(" ", words.Skip(1));
            if (Screen.Dialogs.Count > 0 && new[] { "tap", "type", "pick", "date", "time" }.Contains(words[0]))
            {
                Screen.Events.Add("a dialog is open: answer it first");
                return;
            }
            switch (words[0])
            {
                case "tap":
                    Tap(shown.FirstOrDefault(s => s.Text == rest || s.Text?.Split(" | ").Contains(rest) == true) ?? Missing(rest));
                    break;
                case "type":
                    Numbered<Entry>(shown, words)?.Invoke(entry => entry.Text = words.Length > 2 ? words[2] : "");
                    break;
                case "pick":
                    Numbered<Picker>(shown, words)?.Invoke(picker => picker.SelectedIndex = picker.Items.IndexOf(words[2]));
                    break;
                case "date":
                    Numbered<DatePicker>(shown, words)?.Invoke(picker => picker.Date = DateTime.ParseExact(words[2], "MM/dd/yyyy", CultureInfo.InvariantCulture));
                    break;
                case "time":
                    Numbered<TimePicker>(shown, words)?.Invoke(picker => picker.Time = TimeSpan.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                case "answer":
                    Answer(Screen.Dialogs.LastOrDefault(d => !d.IsPrompt && (d.Accept == rest || d.Cancel == rest)), rest, rest);
                    break;
                case "prompt":
                    Answer(Screen.Dialogs.LastOrDefault(d => d.IsPrompt), rest, "a prompt");
                    break;
                case "back":
                    // Back only pops the navigation stack, so on the root page PopAsync gives null
                    // and the app stays on screen, where Android's back key on the root page would
                    // leave the app.
                    CurrentPage.Navigation.PopAsync();
                    break;
                // Sleep and resume reach only the Forms Application's OnSleep and OnResume; the
                // activity gets no call, where Android would pause or stop it and later resume it.
                case "sleep":
                    Application.Current.SendSleep();
                    break;
                case "resume":
                    Application.Current.SendResume();
                    break;
                case "show":
                    break;
                default:
                    Screen.Events.Add("no such command: " + words[0]);
                    break;
            }
        }

        static Shown Missing(string text)
        {
            Screen.Events.Add("nothing shown as " + text);
            return null;
        }

        static void Answer(Dialog dialog, string answer, string wanted)
        {
            if (dialog == null) Missing(wanted);
            else dialog.Answer(answer);
        }

        // The Nth shown control of a kind, as the screen numbers them.
        static Action<Action<T>> Numbered<T>(List<Shown> shown, string[] words) where T : View
        {
            var controls = shown.Select(s => s.Target).OfType<T>().ToList();
            int number = words.Length > 2 && int.TryParse(words[1], out number) ? number : 0;
            if (number < 1 || number > controls.Count)
            {
                Missing(typeof(T).Name + " " + (words.Length > 1 ? words[1] : ""));
                return null;
            }
            return change => change(controls[number - 1]);
        }

        // A finger's tap: gesture recognizers, Clicked, a toolbar item's Command, or a list row's ItemTapped.
        static void Tap(Shown shown)
        {
            switch (shown?.Target)
            {
                case ToolbarItem item:
                    item.Command?.Execute(null);
                    break;
                case Button button:
                    button.SendClicked();
                    break;
                case ListView list:
                    list.Tap(shown.Item);
                    break;
                case View view:
                    foreach (var gesture in view.GestureRecognizers.ToList()) gesture.SendTapped(view);
                    break;
            }
        }

        static void Show()
        {
            foreach (var e in Screen.Events) Console.WriteLine("device: " + e);
            Screen.Events.Clear();
            var page = CurrentPage;
            Console.WriteLine("== " + page.Title + " ==");
            if (page.ToolbarItems.Count > 0) Console.WriteLine("toolbar: " + string.Join(" | ", page.ToolbarItems.Select(t => t.Name)));
            foreach (var shown in Collect(page).Where(s => s.Line != null)) Console.WriteLine(shown.Line);
            foreach (var d in Screen.Dialogs)
                Console.WriteLine(d.IsPrompt ? "prompt: " + d.Title : "alert: " + d.Title + " | " + d.Message + " | " + (d.Accept == null ? "" : "[" + d.Accept + "] ") + "[" + d.Cancel + "]");
            foreach (var title in Screen.Loading) Console.WriteLine("loading: " + title);
        }

        // What the page shows, in tree order: the line the screen prints and what a tap on that text reaches.
        static List<Shown> Collect(Page page)
        {
            var shown = page.ToolbarItems.Select(t => new Shown(null, t.Name, t)).ToList();
            var counts = new Dictionary<Type, int>();
            void Walk(BindableObject element)
            {
                switch (element)
                {
                    case VisualElement hidden when !hidden.IsVisible:
                        break;
                    case Label label when !string.IsNullOrWhiteSpace(label.Text):
                        shown.Add(new Shown("label: " + label.Text, label.Text, label));
                        break;
                    case Button button:
                        shown.Add(new Shown("button: " + button.Text + (button.Image == null ? "" : " (" + button.Image + ")"), button.Text, button));
                        break;
                    case Image image:
                        shown.Add(new Shown("image: " + image.Source, image.Source?.File, image));
                        break;
                    case Entry entry:
                        shown.Add(new Shown(Kind(entry, "entry") + ": " + (entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "****" : entry.Text), null, entry));
                        break;
                    case Picker picker:
                        shown.Add(new Shown(Kind(picker, "picker") + " " + picker.Title + ": " + (picker.SelectedIndex < 0 ? "" : picker.Items[picker.SelectedIndex]), null, picker));
                        break;
                    case DatePicker date:
                        shown.Add(new Shown(Kind(date, "date") + ": " + date.Date.ToString(date.Format ?? "MM/dd/yyyy"), null, date));
                        break;
                    case TimePicker time:
                        shown.Add(new Shown(Kind(time, "time") + ": " + time.Time.ToString(@"hh\:mm"), null, time));
                        break;
                    case ListView list:
                        foreach (var item in list.ItemsSource ?? new object[0])
                        {
                            var texts = Row(list, item);
                            shown.Add(new Shown("row: " + string.Join(" | ", texts), string.Join(" | ", texts), list, item));
                        }
                        break;
                    default:
                        foreach (var child in element.LogicalChildren.Where(c => c != null)) Walk(child);
                        break;
                }
            }

            string Kind(View control, string kind)
            {
                var type = new[] { typeof(Entry), typeof(Picker), typeof(DatePicker), typeof(TimePicker) }.First(t => t.IsInstanceOfType(control));
                counts[type] = counts.GetValueOrDefault(type) + 1;
                return kind + " " + counts[type];
            }

            if (page is ContentPage content && content.Content != null) Walk(content.Content);
            return shown;
        }

        // A list row's texts, from a cell made by the list's template and bound to the item; a coloured text says its colour.
        static List<string> Row(ListView list, object item)
        {
            var cell = (Cell)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            if (cell is TextCell textCell) return new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)).ToList();
            var texts = new List<string>();
            void Walk(BindableObject element)
            {
                if (element is Label label && !string.IsNullOrEmpty(label.Text))
                    texts.Add(label.Text + (label.TextColor == Color.Black || label.TextColor == default ? "" : " (" + label.TextColor + ")"));
                foreach (var child in element.LogicalChildren.Where(c => c != null)) Walk(child);
            }
            Walk(cell);
            return texts;
        }
    }
}
