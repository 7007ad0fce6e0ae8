// Stand-in for Acr.UserDialogs (its Android build is not served by any registry here): the prompt, which waits
// for the device's answer, and the loading indicator, shown until it is disposed.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum InputType { Default, Number, NumericPassword }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public bool IsCancellable { get; set; } = true;
        public InputType InputType { get; set; }

        public PromptConfig SetInputMode(InputType inputType)
        {
            InputType = inputType;
            return this;
        }
    }

    public class PromptResult
    {
        public PromptResult(string text) { Text = text; }
        public string Text { get; }
    }

    public interface IUserDialogs
    {
        Task<PromptResult> PromptAsync(PromptConfig config);
        IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, object maskType = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; private set; }

        /// <summary>
        /// The top-activity factory is ignored.
        /// </summary>
        public static void Init(Func<Android.App.Activity> topActivityFactory) => Instance = new DeviceDialogs();

        class DeviceDialogs : IUserDialogs
        {
            /// <summary>
            /// IsCancellable and InputType are not used, and the result has no Ok flag;
            /// Acr.UserDialogs can show a cancel button and reports Ok.
            /// </summary>
            public Task<PromptResult> PromptAsync(PromptConfig config) =>
                Screen.Open(new Dialog { Title = config.Title, Message = config.Message, Accept = config.OkText, IsPrompt = true }, text => new PromptResult(text));

            public IDisposable Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, object maskType = null)
            {
                var shown = new Shown(title);
                if (show) Screen.Loading.Add(title);
                return shown;
            }
        }

        class Shown : IDisposable
        {
            readonly string title;
            public Shown(string title) { this.title = title; }
            public void Dispose() => Screen.Loading.Remove(title);
        }
    }
}
