/*
 * These tests open Settings on the Ui thread and wait until its loading picture hides. They check
 * the device labels, the order and positions of the visible buttons, the IP refresh timer, and the
 * command each button launches, read from the calls file.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ZeroClientApp.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Settings hides its loading picture once loading ends, so a hidden picture marks the form
        /// as ready.
        /// </summary>
        private static Settings OpenLoaded()
        {
            var form = new Settings();
            form.Show();
            var loading = Ui.Field<PictureBox>(form, "loadingPictureBox");
            Ui.PumpUntil(() => !loading.Visible, "Settings to load");
            return form;
        }

        private static string Text(Settings form, string label) => Ui.Field<Label>(form, label).Text;

        /// <summary>
        /// Visible buttons are sorted top to bottom as "Text@Top", so a single comparison checks
        /// their order and their positions.
        /// </summary>
        private static string[] StackedButtons(Settings form) =>
            form.Controls.OfType<Button>().Where(b => b.Visible).OrderBy(b => b.Top).Select(b => b.Text + "@" + b.Top).ToArray();

        /// <summary>
        /// Opens Settings, clicks the named button and returns the first line it adds to the calls
        /// file.
        /// </summary>
        private static string Press(string button)
        {
            string line = null;
            Ui.Run(() =>
            {
                Settings form = OpenLoaded();
                int before = Ui.Calls().Length;
                Ui.Button(form, button).PerformClick();
                line = Ui.NextCall(before, button);
            });
            return line;
        }

        /// <summary>
        /// Splits PATH on ':' and checks that the first shutdown file found carries the marker
        /// text, so pressing the buttons cannot run the real command.
        /// </summary>
        private static void AssertShutdownIsTheStandIn()
        {
            string shutdown = Environment.GetEnvironmentVariable("PATH").Split(':')
                .Select(dir => Path.Combine(dir, "shutdown")).First(File.Exists);
            Assert.Contains("Stand-in for Windows' shutdown command", File.ReadAllText(shutdown));
        }

        [Fact]
        public void Settings_ShowsTheDeviceFacts_AndStacksAllButtonsOnADevice()
        {
            Ui.Run(() =>
            {
                Settings form = OpenLoaded();
                Assert.Equal("Sample Tenant", Text(form, "tenantNameLabel"));
                Assert.Equal("ZC-1001", Text(form, "serialNumberLabel"));
                Assert.Equal("Connected", Text(form, "statusValueLabel"));
                // Buttons are 51 pixels apart, starting at 20: 20, 71, 122, 173.
                Assert.Equal(new[] { "Admin Mode@20", "Gateway Status@71", "Shutdown@122", "Close@173" }, StackedButtons(form));
            });
        }

        [Fact]
        public void IpLabels_AreFilledOnLoad_AndAgainEveryFiveMinutes()
        {
            Ui.Run(() =>
            {
                Settings form = OpenLoaded();
                // Each label holds a dotted IPv4 address or N/A.
                var ip = new Regex(@"^(\d+\.\d+\.\d+\.\d+|N/A)$");
                Assert.Matches(ip, Text(form, "ipAddressLabel1"));
                Assert.Matches(ip, Text(form, "ipAddressLabel2"));

                var refresh = Ui.Field<Timer>(form, "ipRefreshTimer");
                Assert.True(refresh.Enabled);
                Assert.Equal(300000, refresh.Interval);
                Ui.Field<Label>(form, "ipAddressLabel1").Text = "";
                Ui.Field<Label>(form, "ipAddressLabel2").Text = "";
                // The labels are checked right after the tick without pumping, so the timer
                // handler fills them before it returns.
                Ui.Tick(refresh);
                Assert.Matches(ip, Text(form, "ipAddressLabel1"));
                Assert.Matches(ip, Text(form, "ipAddressLabel2"));
            });
        }

        [Fact]
        public void IsDeviceOtherThanTheTextTrue_HidesAdminModeAndGateway_AndShutdownMovesUp()
        {
            try
            {
                Ui.Run(() =>
                {
                    // The text "TRUE" still shows all four buttons.
                    using (RegistryKey key = Ui.Melviren()) key.SetValue("is_device", "TRUE");
                    Assert.Equal(4, StackedButtons(OpenLoaded()).Length);
                    // A DWord of 1 hides Admin Mode and Gateway Status, and the other two buttons
                    // move up one slot each.
                    using (RegistryKey key = Ui.Melviren()) key.SetValue("is_device", 1, RegistryValueKind.DWord);
                    Assert.Equal(new[] { "Shutdown@20", "Close@71" }, StackedButtons(OpenLoaded()));
                });
            }
            finally
            {
                // Puts back the string "true" whatever the test body left.
                using (RegistryKey key = Ui.Melviren()) key.SetValue("is_device", "true");
            }
        }

        [Fact]
        public void Shutdown_RunsShutdownNow()
        {
            AssertShutdownIsTheStandIn();
            Assert.Equal("shutdown /s /t 0", Press("Shutdown"));
        }

        [Fact]
        public void AdminMode_LogsOff()
        {
            AssertShutdownIsTheStandIn();
            Assert.Equal("shutdown /l", Press("Admin Mode"));
        }

        [Fact]
        public void GatewayStatus_StartsTheWireGuardGui()
        {
            Assert.Equal("wireguard", Press("Gateway Status"));
        }

        [Fact]
        public void Close_ClosesSettings()
        {
            Ui.Run(() =>
            {
                Settings form = OpenLoaded();
                Ui.Button(form, "Close").PerformClick();
                Assert.True(form.IsDisposed);
            });
        }
    }
}
