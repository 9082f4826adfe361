/*
 * A fixed-size dialog, centered on screen, that shows a single message in the middle. Callers set
 * or replace that text at any time through SetMsg.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TpeConfig
{
    public class FrmWait : Form
    {
        private Label lblMsg = new Label();

        public FrmWait()
        {
            Text = "Please Wait";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 80);
            lblMsg.Dock = DockStyle.Fill;
            lblMsg.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(lblMsg);
        }

        public void SetMsg(string msg)
        {
            lblMsg.Text = msg;
        }
    }
}
