/*
 * Drives one app run in a PhoneHost Host: commands go in, and every line the phone shows comes
 * back through the host's callback. Helpers read the current page, build test photos and decode
 * the picture the app reports saving. The web services start once per process and are reached
 * through the default web proxy. Each session gets its own pictures folder, and Dispose stops the
 * host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using PhoneHost;
using SkiaSharp;

namespace HuaYin.Tests
{
    /// <summary>One run of the app in the phone stand-in host, as the start command runs it.</summary>
    sealed class Session : IDisposable
    {
        /// <summary>
        /// Set once by StartServices and shared by all sessions; null means the services have not
        /// started.
        /// </summary>
        static string servicesUrl;
        /// <summary>
        /// Filled from the host's callback, so every read and write happens under a lock on this
        /// list.
        /// </summary>
        readonly List<string> lines = new List<string>();
        readonly Host host;
        /// <summary>
        /// A new GUID per session keeps picture folders apart.
        /// </summary>
        public readonly string Pictures = Path.Combine(Path.GetTempPath(), "huayin-pictures-" + Guid.NewGuid().ToString("N"));

        public Session(bool fresh = true)
        {
            // The callback only appends shown text; fresh is passed to the host as is.
            host = new Host(Pictures, fresh, text => { lock (lines) lines.Add(text); });
        }

        /// <summary>Starts the stand-in web services once and points the app's requests at them (the proxy setting).</summary>
        public static void StartServices()
        {
            if (servicesUrl != null) return;
            // Port 0 lets the system pick a free port, so the real address is read back from Urls.
            var app = Services.StandInServices.Start("http://127.0.0.1:0");
            servicesUrl = app.Urls.First();
            WebRequest.DefaultWebProxy = new WebProxy(servicesUrl);
        }

        /// <summary>Runs the commands; returns what the phone showed meanwhile.</summary>
        public string Run(params string[] commands)
        {
            int start;
            // The count before sending marks where this run's output starts, so only lines shown
            // during these commands are returned.
            lock (lines) start = lines.Count;
            foreach (var command in commands) host.Send(command);
            lock (lines) return string.Join("\n", lines.Skip(start));
        }

        public string Output { get { lock (lines) return string.Join("\n", lines); } }
        public bool Ended { get { return host.Ended; } }

        public PhoneApplicationPage Page
        {
            // The casts require the root visual to be a frame whose content is a page; anything
            // else throws.
            get { return (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content; }
        }

        public T Find<T>(string name) { return (T)Page.FindName(name); }

        public IEnumerable<TextBlock> Texts(string panel) { return Find<Panel>(panel).Children.OfType<TextBlock>(); }

        public static string Photo(int width, int height)
        {
            // The file name depends only on the size, so another call with the same size
            // overwrites it.
            string path = Path.Combine(Path.GetTempPath(), "huayin-photo-" + width + "x" + height + ".jpg");
            using (var bitmap = new SKBitmap(width, height))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.SteelBlue);
                // Paints an orange top-left quarter over steel blue, then encodes the picture as
                // JPEG at quality 90.
                canvas.DrawRect(0, 0, width / 2, height / 2, new SKPaint { Color = SKColors.Orange });
                using (var file = File.Create(path))
                    bitmap.Encode(file, SKEncodedImageFormat.Jpeg, 90);
            }
            return path;
        }

        public static SKBitmap Saved(string output)
        {
            // The last "picture saved" line wins, and the path is the text after its first ": ".
            // With no such line, Last throws.
            var line = output.Split('\n').Last(l => l.StartsWith("picture saved"));
            return SKBitmap.Decode(line.Substring(line.IndexOf(": ") + 2));
        }

        public void Dispose()
        {
            host.Stop();
        }
    }
}
