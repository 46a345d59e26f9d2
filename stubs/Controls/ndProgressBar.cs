// Stand-in for the phone suite's controls, which are not part of this program.
using System.Drawing;
using System.Windows.Forms;

namespace PriviZo.Windows.Controls
{
    /// <summary>
    /// A progress bar on long values, with a text over it.
    /// </summary>
    public class ndProgressBar : Control
    {
        private long maximum = 100;
        private long value;

        public ndProgressBar()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
        }

        public long Minimum { get; set; }
        public string StateText { get; set; }
        public ContentAlignment StateTextTextAlign { get; set; }

        public long Maximum
        {
            get { return this.maximum; }
            set { this.maximum = value; this.Refresh(); }
        }

        public long Value
        {
            get { return this.value; }
            set { this.value = value; this.Refresh(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle bounds = this.ClientRectangle;
            e.Graphics.FillRectangle(Brushes.White, bounds);
            long range = this.maximum - this.Minimum;
            if (range > 0)
            {
                long part = System.Math.Max(0, System.Math.Min(this.value - this.Minimum, range));
                e.Graphics.FillRectangle(Brushes.SteelBlue, 0, 0, (int)(bounds.Width * part / range), bounds.Height);
            }

            e.Graphics.DrawRectangle(Pens.Gray, 0, 0, bounds.Width - 1, bounds.Height - 1);
            if (!string.IsNullOrEmpty(this.StateText))
            {
                TextRenderer.DrawText(e.Graphics, this.StateText, this.Font, bounds, Color.Black);
            }
        }
    }
}
