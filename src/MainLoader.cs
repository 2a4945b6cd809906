/*
 * Builds a borderless login window in code, keeps the machine list current and starts a remote
 * viewer process for the chosen machine. On load and every five minutes, it gets a UUID through
 * UUIDFetcher, fetches device data through DeviceInfoFetcher and refills the machine dropdown,
 * keeping the previous data when a fetch returns null. Typing a user name, debounced by 300 ms,
 * selects and locks the machine assigned to that user. Connect repeats that lookup and launches
 * the viewer with the host and credentials. Manual Selection unlocks the dropdown and turns off
 * the automatic lookup.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Threading.Tasks;

namespace ZeroClientApp
{
    public partial class MainLoader : Form
    {
        private TextBox txtUsername;
        private TextBox txtPassword;
        private ComboBox comboMachines;
        private Button btnOverride;
        private Button btnSettings;
        /// <summary>
        /// Holds the last successfully fetched data, shared by search, connect and refresh; it
        /// stays null until the first fetch succeeds.
        /// </summary>
        private DeviceInfo deviceInfo;
        /// <summary>
        /// Restarted on each keystroke, so the search runs once typing pauses.
        /// </summary>
        private System.Windows.Forms.Timer debounceTimer;
        private System.Windows.Forms.Timer uuidFetchTimer;
        /// <summary>
        /// Once set to true, nothing in this class sets it back to false.
        /// </summary>
        private bool overrideMode = false;
        private PictureBox logoPictureBox;

        public MainLoader()
        {
            InitializeComponent();

            // With AutoScaleMode.Font, WinForms derives the scale factor from this font's size
            // measured against the AutoScaleDimensions set in InitializeComponent.
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Font = new Font("Neue Montreal", 11f);

            // The controls are created in code here, after InitializeComponent, rather than in the
            // designer file.
            ConfigureUI();

            Load += MainLoader_Load;

            // Initialize debounce timer
            debounceTimer = new System.Windows.Forms.Timer();
            debounceTimer.Interval = 300; // 300ms debounce interval
            debounceTimer.Tick += DebounceTimer_Tick;
        }

        /// <summary>
        /// Scales each direct child's font by the vertical factor in addition to the bounds
        /// scaling; for example, a factor of 1.25 turns 11 pt into 13.75 pt. Nested controls are
        /// not visited.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            foreach (Control control in Controls)
            {
                control.Font = new Font(
                    control.Font.FontFamily,
                    control.Font.Size * factor.Height,
                    control.Font.Style
                );
            }
        }

        private async void MainLoader_Load(object sender, EventArgs e)
        {
            // Lets Load return to the message loop for 100 ms before the first fetch begins.
            await Task.Delay(100);
            // Not awaited, because FetchAndHandleUUID is async void, so the timer below starts
            // while the first fetch is still running.
            FetchAndHandleUUID();

            uuidFetchTimer = new System.Windows.Forms.Timer();
            // 300000 ms is 5 minutes between refreshes.
            uuidFetchTimer.Interval = 300000;
            uuidFetchTimer.Tick += UuidFetchTimer_Tick;
            uuidFetchTimer.Start();
        }

        private void UuidFetchTimer_Tick(object sender, EventArgs e)
        {
            FetchAndHandleUUID();
        }

        private async void FetchAndHandleUUID()
        {
            string uuid = null;

            try
            {
                // Runs on a thread-pool thread so the UI thread is not blocked. The continuation
                // returns to the UI thread, which the dropdown update below needs.
                uuid = await Task.Run(() => UUIDFetcher.GetWindowsUUID());
                if (string.IsNullOrWhiteSpace(uuid))
                {
                    // A blank result is thrown and swallowed, and the check after the try block
                    // then skips the fetch for this round.
                    throw new Exception("UUID could not be retrieved.");
                }

                // Log the UUID for visibility (optional)
                Console.WriteLine("Windows UUID: " + uuid);
            }
            catch
            {
                // Silently ignore any exceptions during UUID retrieval
            }

            if (!string.IsNullOrWhiteSpace(uuid))
            {
                try
                {
                    // The "?? deviceInfo" keeps the previous data when a refresh returns null, so
                    // a failed refresh does not empty the dropdown.
                    deviceInfo = await DeviceInfoFetcher.FetchDeviceInfo(uuid) ?? deviceInfo;
                    if (deviceInfo != null && deviceInfo.machines != null)
                    {
                        // The dropdown is refilled only when a machine list is present; otherwise
                        // it keeps its old items.
                        PopulateMachinesDropdown(deviceInfo.machines);
                    }
                }
                catch
                {
                    // Ignore any errors while fetching device information
                }
            }
            else
            {
                // Ignore if UUID is missing
            }
        }

        private void DebounceTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the tick fire once per pause instead of every 300 ms.
            debounceTimer.Stop();
            PerformSearch();
        }

        private void TxtUsername_TextChanged(object sender, EventArgs e)
        {
            // Reset and start debounce timer
            debounceTimer.Stop();
            // Stop followed by Start resets the countdown; for example, keys at 0, 200 and 350 ms
            // trigger a single search at 650 ms.
            debounceTimer.Start();
        }

        private void PerformSearch()
        {
            string enteredUsername = txtUsername.Text;

            // Skipped in manual mode, for blank input, and before any data has arrived.
            if (!overrideMode && !string.IsNullOrWhiteSpace(enteredUsername) && deviceInfo?.machines != null)
            {
                // Picks the first machine whose assignedUsers contains the name, ignoring case; a
                // user listed on several machines always gets the first one.
                var matchingMachine = deviceInfo.machines.FirstOrDefault(m =>
                    m.assignedUsers.Contains(enteredUsername, StringComparer.OrdinalIgnoreCase));

                if (matchingMachine != null)
                {
                    comboMachines.SelectedItem = matchingMachine.machineName;
                    // Locks the dropdown so the auto-selected machine cannot be changed without
                    // Manual Selection.
                    comboMachines.Enabled = false;
                }
                else
                {
                    // No match clears the selection but leaves the enabled state as it was.
                    comboMachines.SelectedIndex = -1;
                }
            }
        }

        private void PopulateMachinesDropdown(List<Machine> machines)
        {
            // The selection is remembered by name so that a refresh keeps the user's choice when
            // that machine is still listed.
            string selectedMachineName = comboMachines.SelectedItem?.ToString();
            comboMachines.Items.Clear();
            foreach (var machine in machines)
            {
                comboMachines.Items.Add(machine.machineName);
            }
            // The dropdown can be changed only in manual mode.
            comboMachines.Enabled = overrideMode;
            comboMachines.SelectedItem = selectedMachineName;
        }

        private void BtnConnect_Click(object sender, EventArgs e)
        {
            string enteredUsername = txtUsername.Text;
            string enteredPassword = txtPassword.Text;

            // Manual mode connects to whatever the dropdown shows, without checking the user name
            // against the data.
            if (overrideMode)
            {
                ConnectToMachine(enteredUsername, enteredPassword);
            }
            else
            {
                // Repeats PerformSearch's case-insensitive first-match lookup, so Connect works
                // even if the debounced search has not run yet.
                var matchingMachine = deviceInfo?.machines?.FirstOrDefault(m =>
                    m.assignedUsers.Contains(enteredUsername, StringComparer.OrdinalIgnoreCase));

                if (matchingMachine != null)
                {
                    comboMachines.SelectedItem = matchingMachine.machineName;
                    ConnectToMachine(enteredUsername, enteredPassword);
                }
                else
                {
                    MessageBox.Show("Username not found in device data.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void ConnectToMachine(string enteredUsername, string enteredPassword)
        {
            // Finds the machine by an exact, case-sensitive name match in the current data, then
            // builds the viewer command line from its host.
            string selectedMachineName = comboMachines.SelectedItem?.ToString();

            if (selectedMachineName != null)
            {
                Machine targetMachine = deviceInfo.machines.FirstOrDefault(m => m.machineName == selectedMachineName);

                if (targetMachine != null)
                {
                    string targethost = targetMachine.dns;
                    // With two or more screens, the all-monitors flag is appended after the other
                    // arguments.
                    string allMonitors = Screen.AllScreens.Length > 1 ? "--use-all-monitors" : string.Empty;

                    ProcessStartInfo startInfo = new ProcessStartInfo
                    {
                        FileName = @"C:\Program Files (x86)\NICE\DCV\Client\bin\dcvviewer.exe",
                        Arguments = $"--host=\"{targethost}\" --user=\"{enteredUsername}\" --password=\"{enteredPassword}\" --fullscreen --no-tearing --enable-fullscreen-grip",
                        UseShellExecute = false,
                        RedirectStandardOutput = false,
                        RedirectStandardError = false,
                        CreateNoWindow = true
                    };
                    if (!string.IsNullOrEmpty(allMonitors))
                    {
                        startInfo.Arguments += " " + allMonitors;
                    }

                    try
                    {
                        // Process.Start can return null, hence the null-conditional call below.
                        // Waiting on a pool thread disposes the Process object after it exits
                        // without blocking the UI.
                        Process process = Process.Start(startInfo);
                        Task.Run(() =>
                        {
                            using (process)
                            {
                                process?.WaitForExit();
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Failed to start the connection process: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show("Selected machine not found in device data.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("Please select a machine.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Clear the input fields after attempting to connect
            txtPassword.Text = string.Empty;
            // Runs on every path, including errors. Clearing the user name raises TextChanged, and
            // the search that follows does nothing for empty text.
            txtUsername.Text = string.Empty;
        }

        private void BtnOverride_Click(object sender, EventArgs e)
        {
            // Unlocks the dropdown; from now on PerformSearch ignores typing.
            comboMachines.Enabled = true;
            overrideMode = true;
        }

        private void BtnSettings_Click(object sender, EventArgs e)
        {
            // Shown modally; the using block disposes the dialog after it closes.
            using (Settings settingsWindow = new Settings())
            {
                settingsWindow.ShowDialog();
            }
        }

        private void ConfigureUI()
        {
            // With no border and no control box, the window has no title bar.
            Text = "";
            BackColor = System.Drawing.Color.White;
            FormBorderStyle = FormBorderStyle.None;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            // The width of 400 set here is what the centering below uses; the height is replaced
            // at the end.
            ClientSize = new System.Drawing.Size(400, 600);

            int controlWidth = 360;
            int controlHeight = 41;
            int spacing = 20;
            int startY = 150;
            int bottomMargin = 50;

            //Logo
            string logoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "melviren-black.png");
            logoPictureBox = new PictureBox();
            logoPictureBox.Size = new System.Drawing.Size(200, 100);
            logoPictureBox.Location = new System.Drawing.Point((ClientSize.Width - logoPictureBox.Width) / 2, 30);
            logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            // Image.FromFile throws if the file is missing, which makes the form's constructor
            // fail.
            logoPictureBox.Image = Image.FromFile(logoPath);
            Controls.Add(logoPictureBox);

            // Username input
            txtUsername = new TextBox();
            txtUsername.Font = new Font("Neue Montreal", 11f);
            txtUsername.Size = new System.Drawing.Size(controlWidth, controlHeight);
            // x = (400 - 360) / 2 = 20 for every control, so they all share a left edge.
            txtUsername.Location = new System.Drawing.Point((ClientSize.Width - controlWidth) / 2, startY);
            txtUsername.TextChanged += TxtUsername_TextChanged; // Attach event handler
            Controls.Add(txtUsername);

            // Password input
            txtPassword = new TextBox();
            txtPassword.Font = new Font("Neue Montreal", 11f);
            txtPassword.Size = new System.Drawing.Size(controlWidth, controlHeight);
            txtPassword.UseSystemPasswordChar = true;
            // Each control sits 20 px below the previous control's Bottom, so the order of
            // creation sets the layout.
            txtPassword.Location = new System.Drawing.Point((ClientSize.Width - controlWidth) / 2, txtUsername.Bottom + spacing);
            Controls.Add(txtPassword);

            // Machine selection
            comboMachines = new ComboBox();
            comboMachines.Font = new Font("Neue Montreal", 11f);
            comboMachines.Size = new System.Drawing.Size(controlWidth, controlHeight);
            comboMachines.Location = new System.Drawing.Point((ClientSize.Width - controlWidth) / 2, txtPassword.Bottom + spacing);
            // DropDownList allows only listed names to be chosen, which the SelectedItem lookups
            // depend on.
            comboMachines.DropDownStyle = ComboBoxStyle.DropDownList;
            // Starts locked until manual mode or a user name match enables it.
            comboMachines.Enabled = false;
            Controls.Add(comboMachines);

            // "Connect" button
            Button btnConnect = new Button();
            btnConnect.Text = "Connect";
            btnConnect.Font = new Font("Neue Montreal Medium", 11f);
            btnConnect.BackColor = ColorTranslator.FromHtml("#0074e2");
            btnConnect.ForeColor = System.Drawing.Color.White;
            btnConnect.FlatStyle = FlatStyle.Flat;
            btnConnect.FlatAppearance.BorderSize = 0;
            btnConnect.Size = new System.Drawing.Size(controlWidth, controlHeight);
            btnConnect.Location = new System.Drawing.Point((ClientSize.Width - controlWidth) / 2, comboMachines.Bottom + spacing);
            btnConnect.Click += BtnConnect_Click;
            Controls.Add(btnConnect);

            // "Manual Selection" button
            btnOverride = new Button();
            btnOverride.Text = "Manual Selection";
            btnOverride.Font = new Font("Neue Montreal", 11f);
            btnOverride.BackColor = System.Drawing.Color.LightGray;
            btnOverride.FlatStyle = FlatStyle.Flat;
            btnOverride.FlatAppearance.BorderSize = 0;
            btnOverride.Size = new System.Drawing.Size(controlWidth, controlHeight);
            btnOverride.Location = new System.Drawing.Point((ClientSize.Width - controlWidth) / 2, btnConnect.Bottom + spacing);
            btnOverride.Click += BtnOverride_Click;
            Controls.Add(btnOverride);

            // "Settings" button
            btnSettings = new Button();
            btnSettings.Text = "Settings";
            btnSettings.Font = new Font("Neue Montreal", 11f);
            btnSettings.BackColor = System.Drawing.Color.LightGray;
            btnSettings.FlatStyle = FlatStyle.Flat;
            btnSettings.FlatAppearance.BorderSize = 0;
            btnSettings.Size = new System.Drawing.Size(controlWidth, controlHeight);
            btnSettings.Location = new System.Drawing.Point((ClientSize.Width - controlWidth) / 2, btnOverride.Bottom + spacing);
            btnSettings.Click += BtnSettings_Click;
            // The final height is startY plus the six control heights, plus six 20 px gaps and a
            // 50 px margin; for example, with 41 px controls that is 150 + 246 + 120 + 50 = 566.
            Controls.Add(btnSettings);

            // Calculate dynamic height for the window
            int totalHeight = (startY + txtUsername.Height + txtPassword.Height + comboMachines.Height
                                + btnConnect.Height + btnOverride.Height + btnSettings.Height) + (spacing * 6) + bottomMargin;

            // Dynamically adjust window size based on content
            ClientSize = new System.Drawing.Size(400, totalHeight);
        }
    }
}
