using System.Drawing;
using System.Windows.Forms;

namespace HopperLauncher
{
    partial class Launcher
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            launch_button = new Button();
            pictureBox2 = new PictureBox();
            logWindow = new ListView();
            clearButton = new Button();
            minimizeCheckButton = new CheckBox();
            url_text = new TextBox();
            ((System.ComponentModel.ISupportInitialize)pictureBox2).BeginInit();
            SuspendLayout();
            // 
            // launch_button
            // 
            launch_button.BackColor = Color.Violet;
            launch_button.ForeColor = Color.FromArgb(64, 0, 64);
            launch_button.Location = new Point(592, 191);
            launch_button.Name = "launch_button";
            launch_button.Size = new Size(143, 48);
            launch_button.TabIndex = 0;
            launch_button.Text = "Launch Portal Hopper";
            launch_button.UseVisualStyleBackColor = false;
            launch_button.Click += LaunchButtonClick;
            // 
            // pictureBox2
            // 
            pictureBox2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            pictureBox2.BackColor = Color.Transparent;
            pictureBox2.BackgroundImageLayout = ImageLayout.None;
            pictureBox2.Image = Properties.Resources.AppIcon_Desktop_1024;
            pictureBox2.Location = new Point(113, -3);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new Size(303, 242);
            pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox2.TabIndex = 2;
            pictureBox2.TabStop = false;
            // 
            // logWindow
            // 
            logWindow.BackColor = Color.Indigo;
            logWindow.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            logWindow.ForeColor = SystemColors.Info;
            logWindow.HideSelection = false;
            logWindow.Location = new Point(113, 282);
            logWindow.Name = "logWindow";
            logWindow.Size = new Size(622, 156);
            logWindow.TabIndex = 3;
            logWindow.UseCompatibleStateImageBehavior = false;
            // 
            // clearButton
            // 
            clearButton.BackColor = Color.Indigo;
            clearButton.ForeColor = SystemColors.Info;
            clearButton.Location = new Point(22, 282);
            clearButton.Name = "clearButton";
            clearButton.Size = new Size(85, 34);
            clearButton.TabIndex = 4;
            clearButton.Text = "Clear Log";
            clearButton.UseVisualStyleBackColor = false;
            clearButton.Click += OnClearLog;
            // 
            // minimizeCheckButton
            // 
            minimizeCheckButton.AutoSize = true;
            minimizeCheckButton.BackColor = Color.Transparent;
            minimizeCheckButton.ForeColor = SystemColors.Info;
            minimizeCheckButton.Location = new Point(460, 191);
            minimizeCheckButton.Name = "minimizeCheckButton";
            minimizeCheckButton.Size = new Size(126, 17);
            minimizeCheckButton.TabIndex = 6;
            minimizeCheckButton.Text = "Minimize On Connect";
            minimizeCheckButton.UseVisualStyleBackColor = false;
            // 
            // url_text
            // 
            url_text.BackColor = Color.FromArgb(255, 128, 255);
            url_text.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            url_text.Location = new Point(113, 245);
            url_text.Multiline = true;
            url_text.Name = "url_text";
            url_text.Size = new Size(622, 30);
            url_text.TabIndex = 7;
            url_text.KeyDown += OnUrlTextKeyDown;

            // 
            // Launcher
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.AppWorkspace;
            BackgroundImage = Properties.Resources.background;
            BackgroundImageLayout = ImageLayout.Zoom;
            ClientSize = new Size(800, 450);
            Controls.Add(url_text);
            Controls.Add(minimizeCheckButton);
            Controls.Add(clearButton);
            Controls.Add(logWindow);
            Controls.Add(launch_button);
            Controls.Add(pictureBox2);
            Name = "Launcher";
            Text = "Portal Hopper Launcher";
            Load += Launcher_Load;
            ((System.ComponentModel.ISupportInitialize)pictureBox2).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Button launch_button;
        private PictureBox pictureBox2;
        private ListView logWindow;
        private Button clearButton;
        private CheckBox minimizeCheckButton;
        private TextBox url_text;
    }
}
