// The phone stand-in program's host: it plays the phone's part for the app. It creates App on its
// own UI thread, raises Launching, opens the manifest's start page and then carries out typed
// gestures and device changes, one command at a time, while the UI thread pumps the app's queue.
// The tests drive this same class in-process.
using System;
using System.Globalization;
using System.Threading;
using HuaYin;
using PhoneStandIn;

namespace PhoneHost
{
    public sealed class Host
    {
        readonly Thread ui;
        volatile bool stopped;

        public Host(string picturesFolder, bool fresh, Action<string> output)
        {
            PhoneDevice.Output = output;
            PhoneDevice.PicturesFolder = picturesFolder;
            PhoneDevice.Reset(fresh);
            ui = new Thread(() =>
            {
                PhoneDevice.Post(() => PhoneDevice.Launch(new App().RootFrame));
                while (!stopped && !PhoneDevice.Ended)
                    PhoneDevice.RunOne(50);
            });
            ui.Start();
            Flush();
        }

        public bool Ended { get { return PhoneDevice.Ended; } }

        /// <summary>Carries out one command and the UI work it queues; false once the app has ended.</summary>
        public bool Send(string line)
        {
            string[] words = line.Trim().Split(' ');
            if (words[0] == "exit") { Stop(); return false; }
            if (words[0] == "wait")
                PhoneDevice.EndedSignal.Wait(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
            else
            {
                PhoneDevice.Post(() => PhoneDevice.Execute(line));
                Flush();
            }
            return !Ended;
        }

        /// <summary>Waits until the UI queue is empty (or the app has ended).</summary>
        void Flush()
        {
            var done = new ManualResetEventSlim();
            Action check = null;
            check = () => { if (PhoneDevice.Pending > 0) PhoneDevice.Post(check); else done.Set(); };
            PhoneDevice.Post(check);
            WaitHandle.WaitAny(new[] { done.WaitHandle, PhoneDevice.EndedSignal.WaitHandle });
        }

        public void Stop()
        {
            stopped = true;
            ui.Join();
        }
    }
}
