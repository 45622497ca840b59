// Stand-in for Xamarin.Forms on Android: Forms.Init installs the platform that Xamarin.Forms needs.
// The phone's main thread runs every tap, reply and timer in turn; nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static bool initialized;

        public static void Init(FormsAppCompatActivity activity, Bundle bundle)
        {
            if (initialized)
                return;
            initialized = true;
            Device.PlatformServices = new PlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != MainThread.Thread;

            /// <summary>
            /// The theme is always Light in this stub, unlike Android, where it follows the
            /// system's dark mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => MainThread.Post(action);

            public Ticker CreateTicker() => new MainThreadTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                var hash = new StringBuilder();
                foreach (byte b in MD5.HashData(Encoding.UTF8.GetBytes(input)))
                    hash.Append(b.ToString("x2"));
                return hash.ToString();
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                // These fixed sizes ignore targetElementType and useOldSizes in this stub; on
                // Android, both can change the size returned.
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Large: return 22;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 18;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            // Images are not drawn, so an image address gives an empty stream.
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                Task.FromResult<Stream>(new MemoryStream());

            public IIsolatedStorageFile GetUserStoreForApplication() => new UserStore();

            /// <summary>
            /// This only prints here, while Android hands the address to another app through an
            /// intent.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                System.Threading.Timer timer = null;
                timer = new System.Threading.Timer(_ => MainThread.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                    else
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                }), null, interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => Environment.Exit(0);

            /// <summary>
            /// Every native view measures 0 by 0 in this stub, whereas on Android the renderer
            /// measures the view as it is drawn.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(0, 0));
        }

        class MainThreadTicker : Ticker
        {
            System.Threading.Timer timer;

            protected override void EnableTimer() =>
                timer = new System.Threading.Timer(_ => MainThread.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        // The application's own storage, in a folder of the temporary directory.
        class UserStore : IIsolatedStorageFile
        {
            static readonly string root = Path.Combine(Path.GetTempPath(), "evdemex-phone");

            static string Full(string path) => Path.Combine(root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) =>
                Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The phone's main thread: posted work, replies and timers run on it one at a time, and
    /// awaits on it come back to it.
    /// </summary>
    public static class MainThread
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public static Thread Thread { get; }

        static MainThread()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public static void Post(Action action) => queue.Add(action);

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public static void Send(Action action)
        {
            if (Thread.CurrentThread == Thread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new Context());
            foreach (Action action in queue.GetConsumingEnumerable())
            {
                // An exception is printed here and the loop goes on, unlike Android, where an
                // exception left unhandled on the main thread ends the app.
                try { action(); }
                catch (Exception e) { Console.WriteLine("[crash] " + e.GetBaseException().Message); }
            }
        }

        class Context : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => MainThread.Send(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
