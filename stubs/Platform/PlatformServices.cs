// Stand-in for the Xamarin.Forms platform (Device.PlatformServices and the DependencyService
// registrations a real platform makes) and the app's main thread. No renderer runs here: leaf views
// are measured plainly.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Mobile.DataGrid.Internal;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandInPlatform {
    class StandInServices : IPlatformServices {
        public bool IsInvokeRequired { get { return Thread.CurrentThread != Platform.MainThread.Thread; } }
        /// <summary>
        /// This value is fixed here; on a device, Xamarin.Forms reports the real platform name,
        /// such as iOS or Android.
        /// </summary>
        public string RuntimePlatform { get { return "StandIn"; } }
        public OSAppTheme RequestedTheme { get { return OSAppTheme.Light; } }
        public void BeginInvokeOnMainThread(Action action) {
            if(IsInvokeRequired) Platform.MainThread.Post(s => action(), null);
            else action();
        }
        public Ticker CreateTicker() { return new ImmediateTicker(); }
        public Assembly[] GetAssemblies() { return AppDomain.CurrentDomain.GetAssemblies(); }
        public string GetHash(string input) { return GetMD5Hash(input); }
        public string GetMD5Hash(string input) {
            using(var md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }
        // Indexed by NamedSize: Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption.
        static readonly double[] namedSizes = { 14, 10, 12, 16, 22, 16, 14, 20, 16, 12 };
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) { return namedSizes[(int)size]; }
        /// <summary>
        /// Gives Color.Default for every name, whereas a real platform looks the named color up.
        /// </summary>
        public Color GetNamedColor(string name) { return Color.Default; }
        /// <summary>
        /// Throws here, whereas the Xamarin.Forms platform services download the stream from the
        /// URI.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) { throw new NotSupportedException(); }
        public IIsolatedStorageFile GetUserStoreForApplication() { return new FolderStore(Path.Combine(Path.GetTempPath(), "StandInPlatform")); }
        public void OpenUriAction(Uri uri) { throw new NotSupportedException(); }
        /// <summary>
        /// Does nothing here, whereas a real platform ends the app.
        /// </summary>
        public void QuitApplication() { }
        public void StartTimer(TimeSpan interval, Func<bool> callback) {
            Timer timer = null;
            timer = new Timer(s => {
                if(callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            });
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) {
            Size size;
            if(view is Label label) size = Text(label.FormattedText != null ? label.FormattedText.ToString() : label.Text, label.FontSize, 0, widthConstraint);
            else if(view is Button button) size = Text(button.Text, button.FontSize, 16, widthConstraint);
            else if(view is Entry entry) size = Text(string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text, entry.FontSize, 12, widthConstraint);
            else if(view is Editor editor) size = Text(editor.Text, editor.FontSize, 12, widthConstraint);
            else if(view is Switch) size = new Size(51, 31);
            else if(view is CheckBox) size = new Size(24, 24);
            else if(view is ActivityIndicator) size = new Size(20, 20);
            else if(view is DatePicker || view is TimePicker || view is Picker) size = new Size(120, 40);
            else if(view is ProgressBar || view is Slider) size = new Size(double.IsInfinity(widthConstraint) ? 100 : widthConstraint, 4);
            else if(view is SegmentedButtonControl segmented && segmented.Buttons.Count > 0)
                size = new Size(segmented.Buttons.Sum(b => Text(b.Text, 14, 16, double.PositiveInfinity).Width), Text("", 14, 16, 0).Height);
            else size = new Size(40, 40);
            return new SizeRequest(size, size);
        }
        static Size Text(string text, double fontSize, double padding, double widthConstraint) {
            if(fontSize <= 0) fontSize = 14;
            string[] lines = (text ?? "").Split('\n');
            double width = lines.Max(l => l.Length) * fontSize * 0.6;
            int count = lines.Length;
            double available = widthConstraint - padding;
            if(width > available && available > 0) {
                count = lines.Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length * fontSize * 0.6 / available)));
                width = available;
            }
            return new Size(width + padding, count * fontSize * 1.3 + 4 + padding);
        }
    }

    // The app's main thread: what is posted to it waits until that thread runs it.
    class MainThread : SynchronizationContext {
        readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();
        public Thread Thread { get; private set; }
        public void Claim() {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
        }
        public override void Post(SendOrPostCallback callback, object state) { posted.Add(() => callback(state)); }
        public bool RunUntil(Func<bool> done, int timeoutMilliseconds) {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            Action action;
            while(!done() && posted.TryTake(out action, Math.Max(0, timeoutMilliseconds - (int)watch.ElapsedMilliseconds)))
                action();
            return done();
        }
    }

    // The app's store: files under a folder.
    class FolderStore : IIsolatedStorageFile {
        readonly string folder;
        public FolderStore(string folder) {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }
        string Full(string path) { return Path.Combine(folder, path); }
        public Task CreateDirectoryAsync(string path) { return Task.FromResult(Directory.CreateDirectory(Full(path))); }
        public Task<bool> GetDirectoryExistsAsync(string path) { return Task.FromResult(Directory.Exists(Full(path))); }
        public Task<bool> GetFileExistsAsync(string path) { return Task.FromResult(File.Exists(Full(path))); }
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) { return Task.FromResult((DateTimeOffset)File.GetLastWriteTime(Full(path))); }
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) { return OpenFileAsync(path, mode, access, FileShare.Read); }
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) { return Task.FromResult((Stream)new FileStream(Full(path), mode, access, share)); }
    }

    // Animations finish at once: there is no frame loop here.
    class ImmediateTicker : Ticker {
        protected override void EnableTimer() { SendFinish(); }
        protected override void DisableTimer() { }
    }

    class SystemResources : ISystemResourcesProvider {
        public IResourceDictionary GetSystemResources() { return new ResourceDictionary(); }
    }
}
