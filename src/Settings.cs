/*
 * Shows a borderless device panel. On load it reads a hardware serial on a background thread,
 * looks up device info with it, and checks a registry flag to decide which buttons appear. It then
 * reveals every label and stacks the visible buttons into a column. A Windows Forms timer rewrites
 * the two IP labels every five minutes, and the same handler runs once when loading ends. The
 * buttons shut the machine down, log the user off, or launch an external program. UUIDFetcher gets
 * the serial by running a PowerShell script and writes its output, errors or exception message to
 * files in a fixed directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ZeroClientApp
{
    public partial class Settings : Form
    {
        /// <summary>
        /// This is a Windows Forms timer, so Tick fires on the UI thread and RefreshLocalIPs can
        /// set label text directly. It is created with the components container, so the designer's
        /// Dispose also disposes it.
        /// </summary>
        private Timer ipRefreshTimer;

        public Settings()
        {
            InitializeComponent();
            // The spinner shows while InitializeAsync runs and is hidden as that method's last
            // step.
            loadingPictureBox.Visible = true;

            // Initialize the IP refresh timer
            ipRefreshTimer = new Timer(components);
            // 300000 ms is five minutes. The first tick comes only after a full interval, so the
            // first IP values come from the direct call at the end of InitializeAsync.
            ipRefreshTimer.Interval = 300000; // 5 minutes
            ipRefreshTimer.Tick += RefreshLocalIPs;
            ipRefreshTimer.Start();
        }

        /// <summary>
        /// The handler is async void because event handlers must return void. Awaiting keeps the
        /// message loop running while the serial and device info are fetched.
        /// </summary>
        private async void Settings_Load(object sender, EventArgs e)
        {
            // Hide the buttons initially
            closeButton.Visible = false;
            shutdownButton.Visible = false;
            adminModeButton.Visible = false;
            gatewayStatusButton.Visible = false;

            // Fetch device info
            await InitializeAsync(); // UI will still display
        }

        /// <summary>
        /// Fetches device info and shows the UI, reporting a status if no info is found
        /// </summary>
        private async Task InitializeAsync()
        {
            // This is set only when a device-info lookup returns a non-null result, and it decides
            // the final status text.
            bool connectivitySuccess = false;

            // The serial fetch waits on a child process, so it runs on the thread pool. The await
            // resumes on the UI thread, so the labels below can be set safely.
            try
            {
                // Fetch device info and update the tenant and serial number
                string serialNumber = await Task.Run(() => UUIDFetcher.GetWindowsUUID());

                // GetWindowsUUID returns an empty string when its script fails or prints nothing.
                // In that case the lookup is skipped.
                if (!string.IsNullOrEmpty(serialNumber))
                {
                    // A null result is treated the same as an unreachable server.
                    DeviceInfo deviceInfo = await DeviceInfoFetcher.FetchDeviceInfo(serialNumber);

                    if (deviceInfo != null)
                    {
                        // A null tenant name is replaced by a fixed placeholder, but the lookup
                        // still counts as a success.
                        tenantNameLabel.Text = deviceInfo.tenantName ?? "Unknown Tenant";
                        serialNumberLabel.Text = serialNumber; // Show the fetched serial number
                        connectivitySuccess = true;
                    }
                    else
                    {
                        statusValueLabel.Text = "Unable to reach Melviren.";
                        // Do not shut down, proceed to display UI
                    }
                }
                else
                {
                    statusValueLabel.Text = "Unable to reach Melviren.";
                    // Do not shut down, proceed to display UI
                }
            }
            catch (Exception)
            {
                // Any exception from the serial fetch or the lookup gives the same status message,
                // and the form still appears.
                statusValueLabel.Text = "Unable to reach Melviren.";
                // Do not shut down, proceed to display UI
            }

            // Check if the is_device key is "true" to show the buttons
            bool isDevice = false;

            // The registry read has its own try block, so a failure there does not undo the
            // connectivity result. If it fails, a message box appears and isDevice stays false.
            try
            {
                // OpenSubKey returns null for a missing key, which leaves isDevice false.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Melviren"))
                {
                    if (key != null)
                    {
                        object isDeviceValue = key.GetValue("is_device");
                        // The value is compared as text, ignoring case, so "TRUE" counts. A DWORD
                        // 1 does not count, because its ToString is "1".
                        if (isDeviceValue != null && isDeviceValue.ToString().Equals("true", StringComparison.OrdinalIgnoreCase))
                        {
                            isDevice = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error reading registry: " + ex.Message);
            }

            // Show buttons only if is_device is "true"
            adminModeButton.Visible = isDevice;
            // Admin Mode and Gateway Status appear only on a flagged device. Shutdown and Close
            // always appear.
            gatewayStatusButton.Visible = isDevice;

            // Now make all UI elements visible
            closeButton.Visible = true;
            shutdownButton.Visible = true;
            tenantLabel.Visible = true;
            tenantNameLabel.Visible = true;
            serialLabel.Visible = true;
            serialNumberLabel.Visible = true;
            buildLabel.Visible = true;
            buildInfoLabel.Visible = true;
            ipLabel1.Visible = true;
            ipAddressLabel1.Visible = true;
            ipLabel2.Visible = true;
            ipAddressLabel2.Visible = true;
            statusLabel.Visible = true;
            statusValueLabel.Visible = true;

            // "Connected" replaces any earlier text. The else branch makes sure the status label
            // is never left blank.
            if (connectivitySuccess)
            {
                statusValueLabel.Text = "Connected";
            }
            else if (string.IsNullOrEmpty(statusValueLabel.Text))
            {
                // Fall back if no status was set
                statusValueLabel.Text = "Unable to reach Melviren.";
            }

            // This must run after the visibility flags are final, because the layout skips hidden
            // buttons.
            AdjustButtonPositions();
            RefreshLocalIPs(null, null);

            // Hide the loading image as everything is loaded
            loadingPictureBox.Visible = false;
        }

        /// <summary>
        /// Stacks the visible buttons top-down in list order, each 400 − 2·20 = 360 wide and 10
        /// apart. With the 41-pixel buttons on a device this puts Admin at y=20, Gateway at 71,
        /// Shutdown at 122 and Close at 173; otherwise Shutdown is at 20 and Close at 71.
        /// </summary>
        private void AdjustButtonPositions()
        {
            // List of visible buttons
            List<Button> visibleButtons = new List<Button>
            {
                adminModeButton,
                gatewayStatusButton,
                shutdownButton,
                closeButton
            };

            int left = 20; // Left margin
            int spacing = 10; // Spacing between buttons

            int totalWidth = this.ClientSize.Width - 2 * left;
            // The top margin reuses the left margin of 20.
            int top = left;

            foreach (Button btn in visibleButtons)
            {
                if (btn.Visible)
                {
                    btn.Size = new System.Drawing.Size(totalWidth, btn.Height);
                    btn.Location = new System.Drawing.Point(left, top);
                    top += btn.Height + spacing;
                }
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// "/s /t 0" asks for a shutdown with no delay. A failure to start the process is shown in
        /// a message box.
        /// </summary>
        private void shutdownButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Initiate shutdown
                ProcessStartInfo startInfo = new ProcessStartInfo("shutdown", "/s /t 0")
                {
                    CreateNoWindow = true,
                    UseShellExecute = false
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error shutting down: " + ex.Message);
            }
        }

        /// <summary>
        /// "/l" logs off the current user instead of shutting down.
        /// </summary>
        private void adminModeButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Log out the user
                ProcessStartInfo startInfo = new ProcessStartInfo("shutdown", "/l")
                {
                    CreateNoWindow = true,
                    UseShellExecute = false
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error logging out: " + ex.Message);
            }
        }

        /// <summary>
        /// The executable at this fixed path is started through the shell. If the file is missing,
        /// Process.Start throws and the error is shown in a message box.
        /// </summary>
        private void gatewayStatusButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Launch WireGuard GUI directly
                ProcessStartInfo startInfo = new ProcessStartInfo(@"C:\Program Files\WireGuard\wireguard.exe")
                {
                    CreateNoWindow = false,
                    UseShellExecute = true
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error launching WireGuard GUI: " + ex.Message);
            }
        }

        #region IP Address Retrieval

        /// <summary>
        /// Handles the Timer.Tick event by refreshing the local IP addresses.
        /// </summary>
        private void RefreshLocalIPs(object sender, EventArgs e)
        {
            // Only the first two addresses, in enumeration order, are shown; any others are
            // ignored.
            string[] ipAddresses = GetLocalIPv4Addresses();

            // With one address, the first label shows it and the second shows "N/A". An empty
            // array gives "N/A" in both.
            ipAddressLabel1.Text = ipAddresses.Length > 0 ? ipAddresses[0] : "N/A";
            ipAddressLabel2.Text = ipAddresses.Length > 1 ? ipAddresses[1] : "N/A";

            // Refresh the labels to ensure the text updates immediately
            ipAddressLabel1.Refresh();
            // Refresh repaints the labels at once instead of waiting for the next paint message.
            ipAddressLabel2.Refresh();
        }

        /// <summary>
        /// Retrieves all local IPv4 addresses.
        /// </summary>
        private string[] GetLocalIPv4Addresses()
        {
            try
            {
                // Interfaces are not filtered by status or type, so a loopback or inactive
                // interface's IPv4 address can appear if it has one.
                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                List<string> ipAddresses = new List<string>();

                foreach (NetworkInterface networkInterface in networkInterfaces)
                {
                    IPInterfaceProperties ipProps = networkInterface.GetIPProperties();
                    foreach (UnicastIPAddressInformation ipInfo in ipProps.UnicastAddresses)
                    {
                        // InterNetwork means IPv4, so IPv6 addresses are skipped.
                        if (ipInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ipAddresses.Add(ipInfo.Address.ToString());
                        }
                    }
                }

                return ipAddresses.ToArray();
            }
            catch
            {
                // Any exception gives an empty array, which the caller shows as "N/A" in both
                // labels.
                return new string[0];
            }
        }

        #endregion
    }

    public class UUIDFetcher
    {
        /// <summary>
        /// Returns the trimmed script output, or an empty string if the process could not be run.
        /// It never throws to the caller, because all failures end up in a log file.
        /// </summary>
        public static string GetWindowsUUID()
        {
            string serialNumber = string.Empty;
            // The log directory is created when missing, before any log is written.
            string logDirectory = @"C:\ZeroClientApp";
            try
            {
                // Ensure the directory exists
                if (!System.IO.Directory.Exists(logDirectory))
                {
                    System.IO.Directory.CreateDirectory(logDirectory);
                }

                // PowerShell script to fetch UUID
                string script = @"$ErrorActionPreference = 'Stop'; $serialNumber = (Get-WmiObject -Class Win32_BIOS).SerialNumber; if ($serialNumber -eq 'System Serial Number' -or $serialNumber -eq '' -or $serialNumber -eq $null) { $serialNumber = (Get-WmiObject -Class Win32_BaseBoard).SerialNumber; if ($serialNumber -eq '' -or $serialNumber -eq $null) { $serialNumber = (Get-WmiObject -Class Win32_ComputerSystemProduct).UUID } }; $serialNumber";

                // The script tries the BIOS serial first. If that is empty or the generic
                // placeholder, it tries the baseboard serial, and if that is empty too, it uses
                // the product UUID.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "powershell",
                    Arguments = script,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                using (Process process = Process.Start(startInfo))
                {
                    // All of standard output is read before standard error, and the trimmed output
                    // becomes the return value.
                    serialNumber = process.StandardOutput.ReadToEnd().Trim();
                    string error = process.StandardError.ReadToEnd().Trim();
                    process.WaitForExit();

                    // error.log is written only when standard error has text. output.log is
                    // overwritten on each run, even when empty.
                    if (!string.IsNullOrEmpty(error))
                    {
                        System.IO.File.WriteAllText(System.IO.Path.Combine(logDirectory, "error.log"), error);
                    }

                    System.IO.File.WriteAllText(System.IO.Path.Combine(logDirectory, "output.log"), serialNumber);
                }
            }
            catch (Exception ex)
            {
                // The exception message goes to exception.log, and serialNumber keeps whatever
                // value it had, which is empty if the failure came before the output was read.
                System.IO.File.WriteAllText(System.IO.Path.Combine(logDirectory, "exception.log"), ex.Message);
            }

            return serialNumber;
        }
    }
}
