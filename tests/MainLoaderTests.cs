/*
 * These tests drive MainLoader on the Ui thread and reach its private controls by field name.
 * OpenLoaded waits until the device lookup has filled the machine combo. Type enters credentials
 * and waits out the input debounce. Each launch shows up as a new line in the calls file, so the
 * tests count lines before they act and then read the first new one.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ZeroClientApp.Tests
{
    public class MainLoaderTests
    {
        /// <summary>
        /// Fails after the PumpUntil timeout of 20 seconds if the machine list never fills.
        /// </summary>
        private static MainLoader OpenLoaded()
        {
            var form = new MainLoader();
            form.Show();
            var machines = Ui.Field<ComboBox>(form, "comboMachines");
            Ui.PumpUntil(() => machines.Items.Count > 0, "the machine list");
            return form;
        }

        private static void Type(MainLoader form, string username, string password = "secret")
        {
            Ui.Field<TextBox>(form, "txtUsername").Text = username;
            Ui.Field<TextBox>(form, "txtPassword").Text = password;
            Ui.Pump(500); // past the 300 ms debounce
        }

        [Fact]
        public void Start_OpensMainLoaderWithItsControls()
        {
            string controls = null;
            Ui.Run(() =>
            {
                // Invoking the entry point blocks until the app's form closes, so a timer polls
                // for the form, records its controls and closes it to let Main return.
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    MainLoader form = Application.OpenForms.OfType<MainLoader>().FirstOrDefault();
                    if (form == null) return;
                    timer.Stop();
                    // Buttons appear by their text, a PictureBox that has an image appears as
                    // Logo, and any other control appears by its type name. This fixes both the
                    // order and the kind of every control.
                    controls = string.Join(",", form.Controls.Cast<Control>().Select(c =>
                        c is Button ? c.Text : c is PictureBox p && p.Image != null ? "Logo" : c.GetType().Name));
                    form.Close();
                };
                timer.Start();
                typeof(MainLoader).Assembly.EntryPoint.Invoke(null, null);
            });
            Assert.Equal("Logo,TextBox,TextBox,ComboBox,Connect,Manual Selection,Settings", controls);
        }

        [Fact]
        public void DeviceLookup_FillsTheDisabledListFromTheSerial_AndAgainOnTheTimer()
        {
            Ui.Run(() =>
            {
                MainLoader form = OpenLoaded();
                var machines = Ui.Field<ComboBox>(form, "comboMachines");
                // Machines from the lookup arrive in a disabled combo with nothing selected.
                Assert.Equal(new[] { "Desk-01", "Desk-02", "Lab-01" }, machines.Items.Cast<string>());
                Assert.False(machines.Enabled);
                Assert.Equal(-1, machines.SelectedIndex);

                var refresh = Ui.Field<Timer>(form, "uuidFetchTimer");
                Assert.Equal(300000, refresh.Interval);
                // Clearing the items first makes the refill after the tick prove that the timer
                // fetched again.
                machines.Items.Clear();
                Ui.Tick(refresh);
                Ui.PumpUntil(() => machines.Items.Count == 3, "the refreshed machine list");

                // A refresh that cannot reach the endpoint keeps the machines known so far.
                using (RegistryKey key = Ui.Melviren())
                {
                    string api = (string)key.GetValue("api_url");
                    // The refresh sent here cannot reach an endpoint, so it fails.
                    key.SetValue("api_url", "http://127.0.0.1:9");
                    try
                    {
                        Ui.Tick(refresh);
                        // The failure is observed through the logged status, because the combo is
                        // expected not to change.
                        Ui.PumpUntil(() => Logger.LastStatus.StartsWith("Error fetching device or tenant info"), "the failed refresh");
                    }
                    finally
                    {
                        key.SetValue("api_url", api);
                    }
                }
                int before = Ui.Calls().Length;
                Type(form, "bob");
                // A null result means no message box opened. The user bob still resolves to
                // desk-01, so the machines survived the failed refresh.
                Assert.Null(Ui.ClickForMessage(Ui.Button(form, "Connect")));
                Assert.StartsWith("dcvviewer --host=desk-01.sample.test --user=bob ", Ui.NextCall(before, "the viewer"));
            });
        }

        [Fact]
        public void UserLookup_IgnoresCase_AndAnUnknownNameClearsTheSelection()
        {
            Ui.Run(() =>
            {
                MainLoader form = OpenLoaded();
                var machines = Ui.Field<ComboBox>(form, "comboMachines");
                // CAROL matches a user stored in another case and selects Desk-02.
                Type(form, "CAROL");
                Assert.Equal("Desk-02", machines.SelectedItem);
                // An unknown name resets the selection to -1.
                Type(form, "mallory");
                Assert.Equal(-1, machines.SelectedIndex);
            });
        }

        [Fact]
        public void Connect_LaunchesTheViewerForTheUsersMachine_AndClearsTheFields()
        {
            Ui.Run(() =>
            {
                MainLoader form = OpenLoaded();
                int before = Ui.Calls().Length;
                Type(form, "Bob", "pass word");
                Assert.Null(Ui.ClickForMessage(Ui.Button(form, "Connect")));
                // The host is lower-cased and gets the domain appended, and the space in the
                // password is escaped with a backslash.
                Assert.Equal(@"dcvviewer --host=desk-01.sample.test --user=Bob --password=pass\ word --fullscreen --no-tearing --enable-fullscreen-grip",
                    Ui.NextCall(before, "the viewer"));
                Assert.Equal("", Ui.Field<TextBox>(form, "txtUsername").Text);
                Assert.Equal("", Ui.Field<TextBox>(form, "txtPassword").Text);
            });
        }

        [Fact]
        public void Connect_WithAnUnknownUser_ShowsAnErrorAndLaunchesNothing()
        {
            Ui.Run(() =>
            {
                MainLoader form = OpenLoaded();
                int before = Ui.Calls().Length;
                Type(form, "mallory");
                Assert.Equal("Username not found in device data.", Ui.ClickForMessage(Ui.Button(form, "Connect")));
                // Extra pumping gives a late launch time to appear before the assertion that none
                // occurred.
                Ui.Pump(500);
                Assert.Equal(before, Ui.Calls().Length);
            });
        }

        [Fact]
        public void ManualSelection_ConnectsAnyUserToTheChosenMachine()
        {
            Ui.Run(() =>
            {
                MainLoader form = OpenLoaded();
                var machines = Ui.Field<ComboBox>(form, "comboMachines");
                int before = Ui.Calls().Length;
                // Manual Selection enables the combo, which the device lookup left disabled.
                Ui.Button(form, "Manual Selection").PerformClick();
                Assert.True(machines.Enabled);
                Type(form, "zed");
                // zed matches no device user, yet Connect uses the machine picked by hand.
                machines.SelectedItem = "Lab-01";
                Assert.Null(Ui.ClickForMessage(Ui.Button(form, "Connect")));
                Assert.StartsWith("dcvviewer --host=lab-01.sample.test --user=zed ", Ui.NextCall(before, "the viewer"));
            });
        }

        [Fact]
        public void ManualSelection_WithNoMachineChosen_AsksForOne()
        {
            Ui.Run(() =>
            {
                MainLoader form = OpenLoaded();
                Ui.Button(form, "Manual Selection").PerformClick();
                Type(form, "zed");
                Assert.Equal("Please select a machine.", Ui.ClickForMessage(Ui.Button(form, "Connect")));
            });
        }
    }
}
