// Stand-in for the phone suite's controls, which are not part of this program.
using System.Drawing;
using System.Windows.Forms;

namespace PriviZo.Windows.Controls
{
    /// <summary>
    /// The suite's function layout: Panel1 on the left with the info panel Panel3 under it while it
    /// is shown, Panel2 on the right with the status strip PanelStatus under it.
    /// </summary>
    public class ndLayoutContainer : Control
    {
        private const int StatusHeight = 23;
        private const int InfoHeight = 110;
        private readonly Label lblInfoTitle = new Label();
        private readonly Label lblStatusRight = new Label();
        private bool infoPanelVisible;
        private int panel1Width = 200;

        public ndLayoutContainer()
        {
            this.Panel1 = new Panel();
            this.Panel2 = new Panel();
            this.Panel3 = new Panel();
            this.PanelStatus = new Panel();
            this.lblInfoTitle.Dock = DockStyle.Top;
            this.lblInfoTitle.Height = 20;
            this.Panel3.Controls.Add(this.lblInfoTitle);
            this.lblStatusRight.Dock = DockStyle.Left;
            this.lblStatusRight.Width = 340;
            this.lblStatusRight.TextAlign = ContentAlignment.MiddleLeft;
            this.lblStatusRight.BackColor = Color.Transparent;
            this.lblStatusRight.ImageAlign = ContentAlignment.MiddleLeft;
            this.PanelStatus.Controls.Add(this.lblStatusRight);
            this.Controls.AddRange(new Control[] { this.Panel1, this.Panel2, this.Panel3, this.PanelStatus });
        }

        public Panel Panel1 { get; private set; }
        public Panel Panel2 { get; private set; }
        public Panel Panel3 { get; private set; }
        public Panel PanelStatus { get; private set; }
        public bool Button1 { get; set; }
        public bool Button1Enabled { get; set; }
        public bool Button2 { get; set; }
        public bool Button2Enabled { get; set; }
        public bool Button3 { get; set; }
        public bool Button3Enabled { get; set; }
        public bool Button4 { get; set; }
        public bool Button4Enabled { get; set; }
        public string ndStatusLeft { get; set; }

        public int Panel1Width
        {
            get { return this.panel1Width; }
            set { this.panel1Width = value; this.PerformLayout(); }
        }

        /// <summary>
        /// Shows the info panel under Panel1.
        /// </summary>
        public bool InfoPanelVisible
        {
            get { return this.infoPanelVisible; }
            set
            {
                this.infoPanelVisible = value;
                this.PerformLayout();
                this.Refresh();
                if (value)
                {
                    // Takes the mouse from the control that started the work (a list still holds it
                    // inside its double-click), so the panel's buttons can be clicked meanwhile.
                    this.Capture = true;
                    this.Capture = false;
                }
            }
        }

        public string ndInfoTitle
        {
            get { return this.lblInfoTitle.Text; }
            set { this.lblInfoTitle.Text = value; }
        }

        public string ndStatusRight
        {
            get { return this.lblStatusRight.Text; }
            set { this.lblStatusRight.Text = value; }
        }

        public Image ndStatusRightIcon
        {
            get { return this.lblStatusRight.Image; }
            set { this.lblStatusRight.Image = value; }
        }

        public bool ndStatusRightVisible
        {
            get { return this.lblStatusRight.Visible; }
            set { this.lblStatusRight.Visible = value; }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            Rectangle area = this.DisplayRectangle;
            int infoHeight = this.infoPanelVisible ? InfoHeight : 0;
            this.Panel1.SetBounds(area.Left, area.Top, this.panel1Width, area.Height - infoHeight);
            this.Panel3.SetBounds(area.Left, area.Bottom - infoHeight, this.panel1Width, infoHeight);
            this.Panel3.Visible = this.infoPanelVisible;
            int left = area.Left + this.panel1Width + 1;
            this.Panel2.SetBounds(left, area.Top, area.Right - left, area.Height - StatusHeight);
            this.PanelStatus.SetBounds(left, area.Bottom - StatusHeight, area.Right - left, StatusHeight);
            base.OnLayout(levent);
        }
    }
}
