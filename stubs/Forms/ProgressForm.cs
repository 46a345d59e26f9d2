// Stand-in for the phone suite's SDK, which is not part of this program.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using PriviZo.Windows.Forms;

namespace PriviZo.SDK.Windows.Forms
{
    /// <summary>
    /// The window of a run of file transfers: the current file, the progress over all files, and Skip and Cancel.
    /// </summary>
    public class ProgressForm : Form
    {
        private readonly Label lblFile = new Label();
        private readonly ProgressBar barTotal = new ProgressBar();
        private readonly Button btnSkip = new Button();
        private readonly Button btnCancel = new Button();
        private string currentFile;
        private string currentTempFile;
        private long currentCompleted;
        private long doneSize;

        public ProgressForm(ResourceInterface resource)
        {
            this.Text = resource.Language.GetString("FileManager.Label.Downloading");
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(400, 100);
            this.lblFile.SetBounds(10, 10, 380, 20);
            this.barTotal.SetBounds(10, 35, 380, 20);
            this.barTotal.Maximum = 1000;
            this.btnSkip.SetBounds(230, 65, 75, 25);
            this.btnSkip.Text = resource.Language.GetString("Common.Button.Skip");
            this.btnSkip.Click += delegate { this.IsSkip = true; this.SkipCurrentFile(); };
            this.btnCancel.SetBounds(315, 65, 75, 25);
            this.btnCancel.Text = resource.Language.GetString("Common.Button.Cancel");
            this.btnCancel.Click += delegate { this.IsCancel = true; this.SkipCurrentFile(); };
            this.Controls.AddRange(new Control[] { this.lblFile, this.barTotal, this.btnSkip, this.btnCancel });
            this.HtSkipFiles = new Hashtable();
        }

        /// <summary>
        /// The bytes of the whole run.
        /// </summary>
        public long TotalSize { get; set; }

        /// <summary>
        /// Set by Skip; the caller clears it once the current file is stopped.
        /// </summary>
        public bool IsSkip { get; set; }

        /// <summary>
        /// Set by Cancel: the current file and all after it are stopped.
        /// </summary>
        public bool IsCancel { get; set; }

        /// <summary>
        /// The temp files of the files skipped or cancelled, keyed by path.
        /// </summary>
        public Hashtable HtSkipFiles { get; private set; }

        /// <summary>
        /// Shows the file being written and the progress over the run, and keeps the window answering.
        /// </summary>
        public void UpdateProcess(IWin32Window owner, string fileName, string tempFileName, long total, long completed, int speed)
        {
            if (fileName != this.currentFile)
            {
                if (this.currentTempFile != null && !this.HtSkipFiles.ContainsKey(this.currentTempFile))
                {
                    this.doneSize += this.currentCompleted;
                }

                this.currentFile = fileName;
                this.currentTempFile = tempFileName;
                if (this.IsCancel)
                {
                    this.SkipCurrentFile();
                }
            }

            this.currentCompleted = completed;
            if (!this.Visible)
            {
                this.Show(owner);
            }

            this.lblFile.Text = Path.GetFileName(fileName) + "  " + Utility.Common.FormatFileSize(speed) + "/s";
            long done = this.doneSize + completed;
            this.barTotal.Value = this.TotalSize > 0 ? (int)(Math.Min(done, this.TotalSize) * 1000 / this.TotalSize) : 0;
            Application.DoEvents();
        }

        /// <summary>
        /// Ends the run and hides the window; the next run starts clean.
        /// </summary>
        public void SetAllCompleted()
        {
            this.HtSkipFiles.Clear();
            this.IsSkip = false;
            this.IsCancel = false;
            this.currentFile = null;
            this.currentTempFile = null;
            this.currentCompleted = 0;
            this.doneSize = 0;
            this.barTotal.Value = 0;
            this.Hide();
        }

        private void SkipCurrentFile()
        {
            if (this.currentTempFile != null)
            {
                this.HtSkipFiles[this.currentTempFile] = this.currentFile;
            }
        }
    }
}
