// Stand-in for the phone suite's SDK, which is not part of this program.
using System.Drawing;
using System.Windows.Forms;

namespace PriviZo.SDK.Windows.Forms
{
    /// <summary>
    /// A small window that tells what is being waited for.
    /// </summary>
    public class ndWaitForm : Form
    {
        private readonly Label lblText = new Label();
        private readonly Label lblStatus = new Label();

        public ndWaitForm()
        {
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(320, 70);
            this.lblText.SetBounds(10, 10, 300, 24);
            this.lblStatus.SetBounds(10, 38, 300, 24);
            this.Controls.Add(this.lblText);
            this.Controls.Add(this.lblStatus);
        }

        public void ShowAndSetText(string text)
        {
            this.lblText.Text = text;
            this.Show();
            this.Refresh();
        }

        public void SetStatusText(string text)
        {
            this.lblStatus.Text = text;
            this.Refresh();
        }

        public void ndClose()
        {
            this.Close();
        }
    }
}
