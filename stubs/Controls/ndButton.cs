// Stand-in for the phone suite's controls, which are not part of this program.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PriviZo.Windows.Controls
{
    /// <summary>
    /// The suite's button: a text, an icon, and a background image for each mouse state.
    /// </summary>
    public class ndButton : Button, ISupportInitialize
    {
        private Image imageMouseLeave;

        public bool ndAutoSize { get; set; }
        public bool ndIconHoldPlace { get; set; }
        public bool ndIconMore { get; set; }
        public bool ndShowToolTipOnButton { get; set; }
        public string ndSplit { get; set; }
        public string ndToolTip { get; set; }
        public Color ndToolTipColor { get; set; }
        public Font ndToolTipFont { get; set; }
        public Color ndTextColor { get; set; }
        public Image ndImageMouseDown { get; set; }
        public Image ndImageMouseHover { get; set; }

        public Image ndImageMouseLeave
        {
            get { return this.imageMouseLeave; }
            set { this.imageMouseLeave = value; this.BackgroundImage = value; }
        }

        public string ndText
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        public Font ndTextFont
        {
            get { return this.Font; }
            set { this.Font = value; }
        }

        public ContentAlignment ndTextAlign
        {
            get { return this.TextAlign; }
            set { this.TextAlign = value; }
        }

        public Image ndIconImage
        {
            get { return this.Image; }
            set { this.Image = value; }
        }

        public ContentAlignment ndIconImageAlign
        {
            get { return this.ImageAlign; }
            set { this.ImageAlign = value; }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            this.BackgroundImage = this.ndImageMouseHover;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.BackgroundImage = this.ndImageMouseDown;
            base.OnMouseDown(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            this.BackgroundImage = this.imageMouseLeave;
            base.OnMouseLeave(e);
        }
    }
}
