// Stand-in for the phone suite's SDK, which is not part of this program.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PriviZo.Windows.Forms
{
    /// <summary>
    /// The suite's borderless window: it builds its controls, then sets their texts, when it loads,
    /// and wires the buttons named btn_close, btn_exit and btn_minimize.
    /// </summary>
    public class ndGuiBaseForm : Form
    {
        /// <summary>
        /// The suite's resources, set by the subclass.
        /// </summary>
        public ResourceInterface ndResource { get; set; }

        /// <summary>
        /// The window's background image.
        /// </summary>
        public Image ndGuiBackground
        {
            get { return this.BackgroundImage; }
            set { this.BackgroundImage = value; }
        }

        /// <summary>
        /// The background's border widths, "left,top,right,bottom".
        /// </summary>
        public string ndSplit { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            this.InitControls();
            this.SetInterface();
            this.Wire("btn_close", delegate { this.Close(); });
            this.Wire("btn_exit", delegate { this.Close(); });
            this.Wire("btn_minimize", delegate { this.WindowState = FormWindowState.Minimized; });
            base.OnLoad(e);
        }

        /// <summary>
        /// Builds the controls.
        /// </summary>
        protected virtual void InitControls()
        {
        }

        /// <summary>
        /// Sets the controls' texts in the suite's language.
        /// </summary>
        protected virtual void SetInterface()
        {
        }

        private void Wire(string name, EventHandler handler)
        {
            foreach (Control control in this.Controls.Find(name, true))
            {
                control.Click += handler;
            }
        }
    }
}
