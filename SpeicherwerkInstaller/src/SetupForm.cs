/*
 * Shows a fixed-size dialog that installs into context.InstallDir on a button click and reports
 * progress through a callback that updates the bar and label. After success the same button closes
 * the form; after failure it stays available for retrying.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SpeicherwerkInstaller
{
    internal sealed class SetupForm : Form
    {
        private readonly Context context;
        private readonly Label label = new Label { Location = new Point(12, 12), Size = new Size(440, 60) };
        private readonly ProgressBar bar = new ProgressBar { Location = new Point(12, 80), Size = new Size(440, 23) };
        private readonly Button button = new Button { Text = "Installieren", Location = new Point(352, 115), Size = new Size(100, 28) };
        /// <summary>
        /// Set only when Engine.Install returns without throwing.
        /// </summary>
        private bool installed;

        internal SetupForm(Context context)
        {
            this.context = context;
            Text = "Speicherwerk einrichten";
            ClientSize = new Size(464, 155);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            label.Text = "Speicherwerk wird fuer dieses Benutzerkonto installiert nach:\n" + context.InstallDir;
            button.Click += OnButton;
            Controls.AddRange(new Control[] { label, bar, button });
        }

        private void OnButton(object sender, EventArgs e)
        {
            if (installed)
            {
                Close();
                return;
            }
            // Disabled so a click processed by DoEvents during the install cannot start a second
            // one.
            button.Enabled = false;
            try
            {
                Engine.Install(context, (value, text) =>
                {
                    // The bar keeps its default range of 0 to 100, so a value outside it throws
                    // and ends up in the catch below.
                    bar.Value = value;
                    label.Text = text;
                    // Install runs on the window's thread, so the window repaints only here.
                    Application.DoEvents();
                });
                installed = true;
                label.Text = "Speicherwerk ist installiert.";
                button.Text = "Schliessen";
            }
            catch (Exception error)
            {
                // The window stays open for another try.
                MessageBox.Show(error.Message, "Speicherwerk", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Runs on both paths: it turns the button into Close after success or a retry after
            // failure.
            button.Enabled = true;
        }
    }
}
