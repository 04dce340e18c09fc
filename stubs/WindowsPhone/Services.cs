// Stand-in for the phone SDK's device services: location (System.Device.Location), the app's
// settings store (IsolatedStorageSettings, kept in the app's real isolated store), the picture
// library (Microsoft.Xna.Framework.Media, a folder of the host's) and the Coding4Fun toolkit's
// prompts, which are handed to the host that prints and answers them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text.Json;
using PhoneStandIn;

namespace System.Device.Location
{
    public enum GeoPositionAccuracy { Default, High }
    public enum GeoPositionStatus { Ready, Initializing, NoData, Disabled }
    public enum GeoPositionPermission { Unknown, Granted, Denied }

    public class GeoCoordinate
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate(double.NaN, double.NaN);
        /// <summary>
        /// Coordinates are stored unchecked here, while the phone's GeoCoordinate throws
        /// ArgumentOutOfRangeException for a latitude outside -90 to 90 or a longitude outside -180
        /// to 180.
        /// </summary>
        public GeoCoordinate(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class GeoPosition<T>
    {
        /// <summary>
        /// The timestamp is dropped and there is no Timestamp property, unlike the phone's
        /// GeoPosition, which keeps it.
        /// </summary>
        public GeoPosition(DateTimeOffset timestamp, T location) { Location = location; }
        public T Location { get; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status) { Status = status; }
        public GeoPositionStatus Status { get; }
    }

    /// <summary>
    /// Start() raises Initializing, then, unless Stop() was called meanwhile, Ready (location on)
    /// or Disabled with permission Denied (off). Position is the device's position from the host
    /// once the watcher is Ready, GeoCoordinate.Unknown before that (as on the phone).
    /// </summary>
    public class GeoCoordinateWatcher
    {
        bool started, ready;
        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy) { }
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        public GeoPositionPermission Permission
        {
            get { return PhoneDevice.Location == null ? GeoPositionPermission.Denied : GeoPositionPermission.Granted; }
        }

        public GeoPosition<GeoCoordinate> Position
        {
            get { return new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, (ready ? PhoneDevice.Location : null) ?? GeoCoordinate.Unknown); }
        }

        public void Start()
        {
            started = true;
            ready = false;
            // Both status changes are raised synchronously inside Start, while the phone's watcher
            // raises them later, so handlers here run before Start returns.
            StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(GeoPositionStatus.Initializing));
            if (!started) return;
            ready = PhoneDevice.Location != null;
            StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(ready ? GeoPositionStatus.Ready : GeoPositionStatus.Disabled));
        }

        public void Stop() { started = false; }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>The application's settings, saved as one file in the app's isolated store.</summary>
    public sealed class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings applicationSettings;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings ?? (applicationSettings = Load()); }
        }

        internal static void Forget() { applicationSettings = null; }

        public object this[string key] { get { return values[key]; } set { values[key] = value; } }
        public bool Contains(string key) { return values.ContainsKey(key); }
        public void Add(string key, object value) { values.Add(key, value); }

        public void Save()
        {
            // Each value is kept as its type name and invariant string and rebuilt with
            // Convert.ChangeType, so only convertible types survive a reload. The phone's store
            // serializes values with a data contract serializer instead.
            var stored = new Dictionary<string, string[]>();
            foreach (var pair in values)
                stored[pair.Key] = pair.Value == null ? new string[] { null, null }
                    : new[] { pair.Value.GetType().FullName, Convert.ToString(pair.Value, CultureInfo.InvariantCulture) };
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.CreateFile(FileName))
                JsonSerializer.Serialize(stream, stored);
        }

        static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return settings;
                using (var stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                    foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string[]>>(stream))
                        settings.values[pair.Key] = pair.Value[0] == null ? null
                            : Convert.ChangeType(pair.Value[1], Type.GetType(pair.Value[0]), CultureInfo.InvariantCulture);
            }
            return settings;
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Picture
    {
        internal Picture(string path) { FilePath = path; }
        internal string FilePath { get; }
    }

    /// <summary>The phone's picture library: a folder of the host's (--pictures).</summary>
    public class MediaLibrary
    {
        public Picture SavePicture(string name, Stream source) { return Save(name, source, "picture saved: "); }
        public Picture SavePictureToCameraRoll(string name, Stream source) { return Save(name, source, "picture saved to camera roll: "); }

        static Picture Save(string name, Stream source, string what)
        {
            Directory.CreateDirectory(PhoneDevice.PicturesFolder);
            string path = Path.GetFullPath(Path.Combine(PhoneDevice.PicturesFolder, name + ".jpg"));
            using (var file = File.Create(path))
                source.CopyTo(file);
            PhoneDevice.Print(what + path);
            return new Picture(path);
        }
    }
}

namespace Microsoft.Xna.Framework.Media.PhoneExtensions
{
    public static class MediaLibraryExtensions
    {
        public static string GetPath(this Picture picture) { return picture.FilePath; }
    }
}

namespace Coding4Fun.Toolkit.Controls
{
    public class PopUpEventArgs<T> : EventArgs
    {
        public T Result { get; internal set; }
    }

    /// <summary>A text prompt; the host's "answer TEXT" completes it.</summary>
    public class InputPrompt
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public event EventHandler<PopUpEventArgs<string>> Completed;
        public void Show() { PhoneDevice.OpenPrompt(this, "prompt: " + Title + " / " + Message); }

        internal void Complete(string text)
        {
            Completed?.Invoke(this, new PopUpEventArgs<string> { Result = text });
        }
    }

    public class MessagePrompt
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public void Show() { PhoneDevice.Print("message prompt: " + Title + "\n" + Message); }
    }

    public class ToastPrompt
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public void Show() { PhoneDevice.Print("toast: " + Title + ": " + Message); }
    }
}
