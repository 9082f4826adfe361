/*
 * Edits engine settings loaded once when the form is built. The property grid changes that object
 * in place, while the process whitelist is copied into a text box and copied back only when Save
 * is clicked, which then writes the whole object.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TpeConfig.Model;

namespace TpeConfig
{
    public class FrmMain : Form
    {
        private EngineSettings settings = EngineSettings.LoadSettings();
        private PropertyGrid pgSettings = new PropertyGrid();
        private TextBox txtWhiteList = new TextBox();
        private Button btnSave = new Button();

        public FrmMain()
        {
            Text = "Touch Settings";
            ClientSize = new Size(400, 500);
            pgSettings.Dock = DockStyle.Fill;
            pgSettings.SelectedObject = settings;
            txtWhiteList.Multiline = true;
            txtWhiteList.ScrollBars = ScrollBars.Vertical;
            txtWhiteList.Dock = DockStyle.Bottom;
            txtWhiteList.Height = 120;
            txtWhiteList.Lines = settings.WhiteListProcess.ToArray();
            btnSave.Text = "Save";
            btnSave.Dock = DockStyle.Bottom;
            btnSave.Click += btnSave_Click;
            // Docked controls are laid out starting from the last one added, so the button takes
            // the bottom edge, the whitelist box sits above it and the grid fills the rest.
            Controls.Add(pgSettings);
            Controls.Add(txtWhiteList);
            Controls.Add(btnSave);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // One process name a line; empty lines are dropped.
            settings.WhiteListProcess = txtWhiteList.Lines.Where(line => line != "").ToList();
            EngineSettings.SaveSettings(settings);
        }
    }
}
