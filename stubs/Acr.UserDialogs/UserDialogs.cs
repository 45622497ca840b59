// Stand-in for Acr.UserDialogs (not served by any registry here): each dialog prints on standard
// output, one line each, what the phone would show.
using System;
using System.Drawing;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        void ShowLoading(string title = null);
        void HideLoading();
        IDisposable Loading(string title = null);
        IDisposable Toast(ToastConfig config);
    }

    public static class UserDialogs
    {
        /// <summary>
        /// Instance is usable before Init in this stub, unlike Acr.UserDialogs on Android, where
        /// reading Instance before Init throws.
        /// </summary>
        public static IUserDialogs Instance { get; private set; } = new ConsoleDialogs();

        public static void Init(object activity)
        {
            Instance = new ConsoleDialogs();
        }
    }

    public class ToastConfig
    {
        public string Message { get; }

        public ToastConfig(string message)
        {
            Message = message;
        }

        // A printed toast has no duration or colours; these are kept for the callers only.
        public ToastConfig SetDuration(int millis) => this;

        public ToastConfig SetBackgroundColor(Color color) => this;

        public ToastConfig SetMessageTextColor(Color color) => this;
    }

    class ConsoleDialogs : IUserDialogs
    {
        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Console.WriteLine("[" + (title ?? "") + "] " + message);
            // Disposing this result does nothing here, whereas in Acr.UserDialogs disposing it
            // closes the alert.
            return new Closer(null);
        }

        public void ShowLoading(string title = null)
        {
            Console.WriteLine("[loading] " + title);
        }

        public void HideLoading()
        {
            Console.WriteLine("[loading done]");
        }

        public IDisposable Loading(string title = null)
        {
            ShowLoading(title);
            return new Closer(HideLoading);
        }

        public IDisposable Toast(ToastConfig config)
        {
            Console.WriteLine("[toast] " + config.Message);
            return new Closer(null);
        }

        class Closer : IDisposable
        {
            readonly Action close;

            public Closer(Action close)
            {
                this.close = close;
            }

            public void Dispose()
            {
                close?.Invoke();
            }
        }
    }
}
