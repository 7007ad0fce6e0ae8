// Stand-in for Xamarin.Forms (not served by any registry here): only the members PM Mobile calls.
// Navigation, alerts that wait for their answer, control events, bindings and DependencyService do their work;
// the device (stubs/Device) shows the pages as text and taps them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public readonly record struct Color(double R, double G, double B, double A = 1)
    {
        public static readonly Color Black = FromRgb(0, 0, 0), White = FromRgb(255, 255, 255), Red = FromRgb(255, 0, 0),
            Green = FromRgb(0, 128, 0), Blue = FromRgb(0, 0, 255), Gray = FromRgb(128, 128, 128);

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);

        /// <summary>
        /// Six digits give alpha 0 here: "#FF0000" reads as 0x00FF0000, so R is 1 and A is 0, where
        /// Forms reads #RRGGBB as opaque; "#F00" is read as the number 0xF00, not as the short form
        /// that Forms expands.
        /// </summary>
        public static Color FromHex(string hex)
        {
            uint argb = Convert.ToUInt32(hex.TrimStart('#'), 16);
            return new Color((argb >> 16 & 255) / 255.0, (argb >> 8 & 255) / 255.0, (argb & 255) / 255.0, (argb >> 24) / 255.0);
        }

        /// <summary>
        /// Gives #RRGGBB with alpha dropped, so Red prints as #FF0000; Forms' Color.ToString lists
        /// A, R, G, B, hue, saturation and luminosity instead, and the device's list rows print
        /// this text.
        /// </summary>
        public override string ToString() => $"#{(int)(R * 255):X2}{(int)(G * 255):X2}{(int)(B * 255):X2}";
    }

    public enum LayoutOptions { Start, Center, End, StartAndExpand, CenterAndExpand, FillAndExpand }
    [Flags] public enum FontAttributes { None, Bold }
    public enum NamedSize { Medium }
    public enum TargetIdiom { Phone, Tablet }
    public enum TargetPlatform { iOS, Android, WinPhone }
    public enum GridUnitType { Absolute, Star, Auto }
    public enum StackOrientation { Vertical, Horizontal }

    public struct Thickness
    {
        /// <summary>
        /// Both constructors drop their values, as GridLength's constructor and
        /// Font.SystemFontOfSize do; Forms keeps them.
        /// </summary>
        public Thickness(double uniformSize) { }
        public Thickness(double left, double top, double right, double bottom) { }
    }

    public struct GridLength
    {
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
        public GridLength(double value, GridUnitType type = GridUnitType.Absolute) { }
    }

    public struct Font
    {
        public static Font SystemFontOfSize(double size, FontAttributes attributes) => new Font();
    }

    public class RowDefinition { public GridLength Height { get; set; } }
    public class ColumnDefinition { public GridLength Width { get; set; } }
    public class RowDefinitionCollection : List<RowDefinition> { }
    public class ColumnDefinitionCollection : List<ColumnDefinition> { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ContentPropertyAttribute : Attribute { public ContentPropertyAttribute(string name) { } }

    public class BindableProperty
    {
        internal readonly string Name;
        internal BindableProperty(string name) { Name = name; }
    }

    public class BindableObject
    {
        readonly List<(BindableProperty Property, string Path)> bindings = new List<(BindableProperty, string)>();
        object bindingContext;

        // A binding context reaches the children, as in Forms; each binding reads its path from it.
        public object BindingContext
        {
            get { return bindingContext; }
            set
            {
                bindingContext = value;
                // Each binding is read once, when the context is set or the binding added; a later
                // change in the source object is never seen, where Forms bindings follow
                // INotifyPropertyChanged.
                bindings.ForEach(Apply);
                // Every logical child gets the new context, even one whose own context was set
                // before; in Forms a child keeps a context set on it and inherits only when it has
                // none.
                foreach (var child in LogicalChildren.Where(c => c != null)) child.BindingContext = value;
            }
        }

        public void SetBinding(BindableProperty property, string path)
        {
            bindings.Add((property, path));
            if (bindingContext != null) Apply(bindings[^1]);
        }

        void Apply((BindableProperty Property, string Path) binding) =>
            GetType().GetProperty(binding.Property.Name).SetValue(this, bindingContext?.GetType().GetProperty(binding.Path)?.GetValue(bindingContext));

        internal virtual IEnumerable<BindableObject> LogicalChildren => Enumerable.Empty<BindableObject>();
    }

    public class Element : BindableObject { }

    public class VisualElement : Element
    {
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public Color BackgroundColor { get; set; }
        public double HeightRequest { get; set; }
        public double WidthRequest { get; set; }
    }

    public class View : VisualElement
    {
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
        public IList<TapGestureRecognizer> GestureRecognizers { get; } = new List<TapGestureRecognizer>();
    }

    public class TapGestureRecognizer
    {
        public event EventHandler Tapped;
        internal void SendTapped(View view) => Tapped?.Invoke(view, EventArgs.Empty);
    }

    public class Layout : View { public Thickness Padding { get; set; } }

    public class StackLayout : Layout
    {
        public IList<View> Children { get; } = new List<View>();
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; }
        internal override IEnumerable<BindableObject> LogicalChildren => Children;
    }

    public class GridChildren : List<View>
    {
        public void Add(View view, int left, int top) => Add(view);
    }

    public class Grid : Layout
    {
        public GridChildren Children { get; } = new GridChildren();
        public RowDefinitionCollection RowDefinitions { get; set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; set; } = new ColumnDefinitionCollection();
        public double RowSpacing { get; set; }
        public double ColumnSpacing { get; set; }
        internal override IEnumerable<BindableObject> LogicalChildren => Children;
    }

    public class ContentView : Layout
    {
        public View Content { get; set; }
        internal override IEnumerable<BindableObject> LogicalChildren => new[] { Content };
    }

    public class ScrollView : ContentView { }

    public class FileImageSource
    {
        public string File { get; private set; }
        public static implicit operator FileImageSource(string file) => new FileImageSource { File = file };
        public override string ToString() => File;
    }

    public class Image : View { public FileImageSource Source { get; set; } }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = new BindableProperty("Text"),
            TextColorProperty = new BindableProperty("TextColor"), FontAttributesProperty = new BindableProperty("FontAttributes");
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public Font Font { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public string Image { get; set; }
        public event EventHandler Clicked;
        /// <summary>
        /// Clicked fires even when IsEnabled is false, and there is no Command to run; in Forms a
        /// disabled button takes no taps.
        /// </summary>
        internal void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class Entry : View
    {
        public string Text { get; set; }
        public bool IsPassword { get; set; }
        public Color TextColor { get; set; }
    }

    public class TextChangedEventArgs : EventArgs { }

    public class Picker : View
    {
        int selectedIndex = -1;

        public Picker()
        {
            var items = new ObservableCollection<string>();
            items.CollectionChanged += (s, e) => SelectedIndex = Math.Min(SelectedIndex, items.Count - 1);
            Items = items;
        }

        public string Title { get; set; }
        public IList<string> Items { get; }
        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // Any value is stored, where Forms coerces SelectedIndex into the range -1 to
                // Items.Count - 1.
                if (selectedIndex == value) return;
                selectedIndex = value;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class DateChangedEventArgs : EventArgs
    {
        public DateChangedEventArgs(DateTime oldDate, DateTime newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime OldDate { get; }
        public DateTime NewDate { get; }
    }

    public class DatePicker : View
    {
        DateTime date = DateTime.Today;
        public string Format { get; set; }
        public event EventHandler<DateChangedEventArgs> DateSelected;

        public DateTime Date
        {
            get { return date; }
            set
            {
                var old = date;
                // Any date is taken; Forms also keeps Date between MinimumDate and MaximumDate,
                // which this stub does not have.
                date = value.Date;
                if (old != date) DateSelected?.Invoke(this, new DateChangedEventArgs(old, date));
            }
        }
    }

    public class TimePicker : View { public TimeSpan Time { get; set; } }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item) { Group = group; Item = item; }
        public object Group { get; }
        public object Item { get; }
    }

    public class ListView : View
    {
        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public object SelectedItem { get; set; }
        public bool HasUnevenRows { get; set; }
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        internal void Tap(object item)
        {
            SelectedItem = item;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item));
        }
    }

    public class DataTemplate
    {
        readonly Type type;
        readonly List<(BindableProperty, string)> bindings = new List<(BindableProperty, string)>();

        public DataTemplate(Type type) { this.type = type; }

        public void SetBinding(BindableProperty property, string path) => bindings.Add((property, path));

        public object CreateContent()
        {
            var content = (BindableObject)Activator.CreateInstance(type);
            foreach (var (property, path) in bindings) content.SetBinding(property, path);
            return content;
        }
    }

    public class Cell : Element { }

    public class ViewCell : Cell
    {
        public View View { get; set; }
        internal override IEnumerable<BindableObject> LogicalChildren => new[] { View };
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = new BindableProperty("Text"), DetailProperty = new BindableProperty("Detail");
        public string Text { get; set; }
        public string Detail { get; set; }
        public Color TextColor { get; set; }
        public Color DetailColor { get; set; }
    }

    public class Command : ICommand
    {
        readonly Action execute;
        public Command(Action execute) { this.execute = execute; }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute();
    }

    public class ToolbarItem
    {
        public FileImageSource Icon { get; set; }
        public string Name { get; set; }
        public ICommand Command { get; set; }
    }

    // An open alert or prompt; the device answers it with a button (an alert) or a text (a prompt).
    internal class Dialog
    {
        internal string Title, Message, Accept, Cancel;
        internal bool IsPrompt;
        internal Action<string> Answer;
    }

    // What the device shows besides the page: open dialogs, loading indicators and the platform's events.
    internal static class Screen
    {
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static readonly List<string> Loading = new List<string>();
        internal static readonly List<string> Events = new List<string>();

        internal static Task<T> Open<T>(Dialog dialog, Func<string, T> result)
        {
            var answer = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            dialog.Answer = text => { Dialogs.Remove(dialog); answer.SetResult(result(text)); };
            Dialogs.Add(dialog);
            return answer.Task;
        }
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        Task PopToRootAsync();
        void RemovePage(Page page);
    }

    public class Page : VisualElement
    {
        public string Title { get; set; }
        public Thickness Padding { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();
        public INavigation Navigation { get; internal set; }

        protected virtual void OnAppearing() { }
        internal void SendAppearing() => OnAppearing();

        public Task DisplayAlert(string title, string message, string cancel) =>
            Screen.Open(new Dialog { Title = title, Message = message, Cancel = cancel }, button => true);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) =>
            Screen.Open(new Dialog { Title = title, Message = message, Accept = accept, Cancel = cancel }, button => button == accept);
    }

    public class ContentPage : Page
    {
        public View Content { get; set; }
        internal override IEnumerable<BindableObject> LogicalChildren => new[] { Content };
    }

    // The stack of pages: a page shown, by a push or by the pops above it, gets OnAppearing.
    public class NavigationPage : Page, INavigation
    {
        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage(Page root) { Add(root); }

        internal Page CurrentPage => Stack[^1];

        void Add(Page page)
        {
            page.Navigation = this;
            Stack.Add(page);
        }

        public Task PushAsync(Page page)
        {
            Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            if (Stack.Count < 2) return Task.FromResult<Page>(null);
            var top = CurrentPage;
            Stack.Remove(top);
            CurrentPage.SendAppearing();
            return Task.FromResult(top);
        }

        public Task PopToRootAsync()
        {
            if (Stack.Count > 1)
            {
                Stack.RemoveRange(1, Stack.Count - 1);
                CurrentPage.SendAppearing();
            }
            return Task.CompletedTask;
        }

        public void RemovePage(Page page) => Stack.Remove(page);
    }

    public class Application : Element
    {
        public static Application Current { get; internal set; }
        public Page MainPage { get; set; }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }

        internal void SendStart() => OnStart();
        internal void SendSleep() => OnSleep();
        internal void SendResume() => OnResume();
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementor) { Implementor = implementor; }
        internal Type Implementor { get; }
    }

    // Finds the class that an assembly registers with [assembly: Dependency(typeof(X))] and keeps one instance of it.
    public static class DependencyService
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static T Get<T>() where T : class
        {
            lock (services)
            {
                if (!services.TryGetValue(typeof(T), out object service))
                {
                    var implementor = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                        .Select(d => d.Implementor).FirstOrDefault(typeof(T).IsAssignableFrom);
                    services[typeof(T)] = service = implementor == null ? null : Activator.CreateInstance(implementor, true);
                }
                return (T)service;
            }
        }
    }

    public static class Device
    {
        internal static Action<Uri> PlatformOpenUri;

        /// <summary>
        /// Fixed values, always a phone and always Android, where Forms reports the idiom and
        /// platform of the device it runs on.
        /// </summary>
        public static TargetIdiom Idiom => TargetIdiom.Phone;
        public static TargetPlatform OS => TargetPlatform.Android;
        public static T OnPlatform<T>(T iOS, T Android, T WinPhone) => Android;
        public static double GetNamedSize(NamedSize size, Type targetElementType) => 18;
        public static void OpenUri(Uri uri) => PlatformOpenUri(uri);
    }
}
