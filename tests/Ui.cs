using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZeroClientApp.Tests
{
    /// <summary>
    /// Runs the forms on a thread of their own with the Windows Forms synchronization context, pumps
    /// their events, and reads what the stand-ins of stubs/ were asked.
    /// </summary>
    internal static class Ui
    {
        // Mono's Windows Forms posts continuations to the thread that first made the synchronization
        // context, so every test runs on this one thread.
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static Ui()
        {
            // The test host runs from the SDK's folder, which is where Settings looks for its
            // loading picture; the picture is put there for the run.
            string spinner = Path.Combine(Application.StartupPath, "images", "spinner.gif");
            if (!File.Exists(spinner))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(spinner));
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", "spinner.gif"), spinner);
            }
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action action in work.GetConsumingEnumerable()) action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action body)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try { body(); }
                catch (Exception ex) { error = ex; }
                finally
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
                    done.Set();
                }
            });
            done.Wait();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static void PumpUntil(Func<bool> done, string what, int seconds = 20)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < until, "Timed out waiting for " + what);
                Pump(20);
            }
        }

        public static void Pump(int milliseconds)
        {
            DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
            do { Application.DoEvents(); Thread.Sleep(5); } while (DateTime.Now < until);
        }

        public static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        public static void Tick(System.Windows.Forms.Timer timer) =>
            typeof(System.Windows.Forms.Timer).GetMethod("OnTick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(timer, new object[] { EventArgs.Empty });

        public static Button Button(Form form, string text) =>
            form.Controls.OfType<Button>().Single(b => b.Text == text);

        /// <summary>Clicks the button and returns the text of the message box it opens, closing it.</summary>
        public static string ClickForMessage(Button button)
        {
            string message = null;
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null) return;
                timer.Stop();
                message = Field<string>(box, "msgbox_text");
                box.Close();
            };
            timer.Start();
            button.PerformClick();
            timer.Dispose();
            return message;
        }

        public static string[] Calls() => File.ReadAllLines(Environment.GetEnvironmentVariable("STUBS_CALLS"));

        public static string NextCall(int before, string what)
        {
            PumpUntil(() => Calls().Length > before, what);
            return Calls()[before];
        }

        public static RegistryKey Melviren() => Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Melviren");
    }
}
