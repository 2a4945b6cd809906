using System.Drawing;
using System.Windows.Forms;

namespace ZeroClientApp
{
    partial class Settings
    {
        private System.ComponentModel.IContainer components = null;

        private Label tenantLabel;
        private Label tenantNameLabel;
        private Label serialLabel;
        private Label serialNumberLabel;
        private Label buildLabel;
        private Label buildInfoLabel;
        private Button adminModeButton;
        private Button shutdownButton;
        private Button closeButton;
        private Button gatewayStatusButton;
        private Label ipLabel1;
        private Label ipAddressLabel1;
        private Label ipLabel2;
        private Label ipAddressLabel2;
        private PictureBox loadingPictureBox;
        private Label statusLabel;
        private Label statusValueLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tenantLabel = new Label();
            this.tenantNameLabel = new Label();
            this.serialLabel = new Label();
            this.serialNumberLabel = new Label();
            this.buildLabel = new Label();
            this.buildInfoLabel = new Label();
            this.adminModeButton = new Button();
            this.shutdownButton = new Button();
            this.closeButton = new Button();
            this.gatewayStatusButton = new Button();
            this.ipLabel1 = new Label();
            this.ipAddressLabel1 = new Label();
            this.ipLabel2 = new Label();
            this.ipAddressLabel2 = new Label();
            this.loadingPictureBox = new PictureBox();
            this.statusLabel = new Label();
            this.statusValueLabel = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.loadingPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // tenantLabel
            // 
            this.tenantLabel.Font = new Font("Arial", 8F, FontStyle.Bold);
            this.tenantLabel.Location = new Point(20, 270);
            this.tenantLabel.Size = new Size(70, 30);
            this.tenantLabel.Text = "Tenant:";
            this.tenantLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.tenantLabel.Visible = false;
            // 
            // tenantNameLabel
            // 
            this.tenantNameLabel.Font = new Font("Arial", 8F);
            this.tenantNameLabel.Location = new Point(100, 270);
            this.tenantNameLabel.Size = new Size(285, 30);
            this.tenantNameLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.tenantNameLabel.Visible = false;
            // 
            // serialLabel
            // 
            this.serialLabel.Font = new Font("Arial", 8F, FontStyle.Bold);
            this.serialLabel.Location = new Point(20, 300);
            this.serialLabel.Size = new Size(70, 30);
            this.serialLabel.Text = "Serial:";
            this.serialLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.serialLabel.Visible = false;
            // 
            // serialNumberLabel
            // 
            this.serialNumberLabel.Font = new Font("Arial", 8F);
            this.serialNumberLabel.Location = new Point(100, 300);
            this.serialNumberLabel.Size = new Size(285, 30);
            this.serialNumberLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.serialNumberLabel.Visible = false;
            // 
            // buildLabel
            // 
            this.buildLabel.Font = new Font("Arial", 8F, FontStyle.Bold);
            this.buildLabel.Location = new Point(20, 240);
            this.buildLabel.Size = new Size(70, 30);
            this.buildLabel.Text = "Build:";
            this.buildLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.buildLabel.Visible = false;
            // 
            // buildInfoLabel
            // 
            this.buildInfoLabel.Font = new Font("Arial", 8F);
            this.buildInfoLabel.Location = new Point(100, 240);
            this.buildInfoLabel.Size = new Size(285, 30);
            this.buildInfoLabel.Text = "September 2024.1";
            this.buildInfoLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.buildInfoLabel.Visible = false;
            // 
            // ipLabel1
            // 
            this.ipLabel1.Font = new Font("Arial", 8F, FontStyle.Bold);
            this.ipLabel1.Location = new Point(20, 330);
            this.ipLabel1.Size = new Size(70, 30);
            this.ipLabel1.Text = "IP 1:";
            this.ipLabel1.TextAlign = ContentAlignment.MiddleLeft;
            this.ipLabel1.Visible = false;
            // 
            // ipAddressLabel1
            // 
            this.ipAddressLabel1.Font = new Font("Arial", 8F);
            this.ipAddressLabel1.Location = new Point(100, 330);
            this.ipAddressLabel1.Size = new Size(285, 30);
            this.ipAddressLabel1.TextAlign = ContentAlignment.MiddleLeft;
            this.ipAddressLabel1.Visible = false;
            // 
            // ipLabel2
            // 
            this.ipLabel2.Font = new Font("Arial", 8F, FontStyle.Bold);
            this.ipLabel2.Location = new Point(20, 360);
            this.ipLabel2.Size = new Size(70, 30);
            this.ipLabel2.Text = "IP 2:";
            this.ipLabel2.TextAlign = ContentAlignment.MiddleLeft;
            this.ipLabel2.Visible = false;
            // 
            // ipAddressLabel2
            // 
            this.ipAddressLabel2.Font = new Font("Arial", 8F);
            this.ipAddressLabel2.Location = new Point(100, 360);
            this.ipAddressLabel2.Size = new Size(285, 30);
            this.ipAddressLabel2.TextAlign = ContentAlignment.MiddleLeft;
            this.ipAddressLabel2.Visible = false;
            // 
            // statusLabel
            // 
            this.statusLabel.Font = new Font("Arial", 8F, FontStyle.Bold);
            this.statusLabel.Location = new Point(20, 390);
            this.statusLabel.Size = new Size(70, 30);
            this.statusLabel.Text = "Status:";
            this.statusLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.statusLabel.Visible = false;
            // 
            // statusValueLabel
            // 
            this.statusValueLabel.Font = new Font("Arial", 8F);
            this.statusValueLabel.Location = new Point(100, 390);
            this.statusValueLabel.Size = new Size(285, 30);
            this.statusValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.statusValueLabel.Visible = false;
            // 
            // adminModeButton
            // 
            this.adminModeButton.FlatStyle = FlatStyle.Flat;
            this.adminModeButton.Font = new Font("Neue Montreal", 11F);
            this.adminModeButton.Location = new Point(20, 30);
            this.adminModeButton.Name = "adminModeButton";
            this.adminModeButton.Size = new Size(360, 41);
            this.adminModeButton.TabIndex = 2;
            this.adminModeButton.Text = "Admin Mode";
            this.adminModeButton.UseVisualStyleBackColor = true;
            this.adminModeButton.FlatAppearance.BorderSize = 0;
            this.adminModeButton.BackColor = Color.LightGray;
            this.adminModeButton.ForeColor = Color.Black;
            this.adminModeButton.Click += new System.EventHandler(this.adminModeButton_Click);
            this.adminModeButton.Visible = false;
            // 
            // shutdownButton
            // 
            this.shutdownButton.FlatStyle = FlatStyle.Flat;
            this.shutdownButton.Font = new Font("Neue Montreal", 11F);
            this.shutdownButton.Location = new Point(20, 80);
            this.shutdownButton.Name = "shutdownButton";
            this.shutdownButton.Size = new Size(360, 41);
            this.shutdownButton.TabIndex = 3;
            this.shutdownButton.Text = "Shutdown";
            this.shutdownButton.UseVisualStyleBackColor = true;
            this.shutdownButton.FlatAppearance.BorderSize = 0;
            this.shutdownButton.BackColor = Color.LightGray;
            this.shutdownButton.ForeColor = Color.Black;
            this.shutdownButton.Click += new System.EventHandler(this.shutdownButton_Click);
            this.shutdownButton.Visible = false;
            // 
            // gatewayStatusButton
            // 
            this.gatewayStatusButton.FlatStyle = FlatStyle.Flat;
            this.gatewayStatusButton.Font = new Font("Neue Montreal", 11F);
            this.gatewayStatusButton.Location = new Point(20, 130);
            this.gatewayStatusButton.Name = "gatewayStatusButton";
            this.gatewayStatusButton.Size = new Size(360, 41);
            this.gatewayStatusButton.TabIndex = 4;
            this.gatewayStatusButton.Text = "Gateway Status";
            this.gatewayStatusButton.UseVisualStyleBackColor = true;
            this.gatewayStatusButton.FlatAppearance.BorderSize = 0;
            this.gatewayStatusButton.BackColor = Color.LightGray;
            this.gatewayStatusButton.ForeColor = Color.Black;
            this.gatewayStatusButton.Click += new System.EventHandler(this.gatewayStatusButton_Click);
            this.gatewayStatusButton.Visible = false;
            // 
            // closeButton
            // 
            this.closeButton.BackColor = ColorTranslator.FromHtml("#0074e2");
            this.closeButton.Font = new Font("Neue Montreal Medium", 11F);
            this.closeButton.ForeColor = Color.White;
            this.closeButton.Location = new Point(20, 180);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(360, 41);
            this.closeButton.TabIndex = 5;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = false;
            this.closeButton.FlatStyle = FlatStyle.Flat;
            this.closeButton.FlatAppearance.BorderSize = 0;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            this.closeButton.Visible = false;
            // 
            // loadingPictureBox
            // 
            this.loadingPictureBox.Location = new Point(168, 230);
            this.loadingPictureBox.Name = "loadingPictureBox";
            this.loadingPictureBox.Size = new Size(64, 64);
            this.loadingPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.loadingPictureBox.TabIndex = 6;
            this.loadingPictureBox.TabStop = false;
            this.loadingPictureBox.Image = Image.FromFile(System.IO.Path.Combine(Application.StartupPath, "images", "spinner.gif"));
            // 
            // Settings
            // 
            this.ClientSize = new Size(400, 600);
            this.Controls.Add(this.buildLabel);
            this.Controls.Add(this.buildInfoLabel);
            this.Controls.Add(this.tenantLabel);
            this.Controls.Add(this.tenantNameLabel);
            this.Controls.Add(this.serialLabel);
            this.Controls.Add(this.serialNumberLabel);
            this.Controls.Add(this.ipLabel1);
            this.Controls.Add(this.ipAddressLabel1);
            this.Controls.Add(this.ipLabel2);
            this.Controls.Add(this.ipAddressLabel2);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.statusValueLabel);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.gatewayStatusButton);
            this.Controls.Add(this.shutdownButton);
            this.Controls.Add(this.adminModeButton);
            this.Controls.Add(this.loadingPictureBox);
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "Settings";
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.Settings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.loadingPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
