using System.Drawing;
using System.Resources;

namespace PriviZo.Functions.Record.Properties
{
    /// <summary>
    /// The images of the form's buttons, menu and background.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    // The base name has to match the name of the resources embedded in this
                    // assembly. If it doesn't, every getter below throws
                    // MissingManifestResourceException rather than returning null.
                    resourceManager = new ResourceManager("PriviZo.Functions.Record.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceManager;
            }
        }

        /// <summary>
        /// A name that the resources don't hold gives null from GetObject, and the cast passes that
        /// null on. So a renamed image surfaces where the bitmap is used, not here.
        /// </summary>
        internal static Bitmap SelectAll { get { return (Bitmap)ResourceManager.GetObject("SelectAll"); } }
        internal static Bitmap SelectNone { get { return (Bitmap)ResourceManager.GetObject("SelectNone"); } }
        internal static Bitmap SelectInv { get { return (Bitmap)ResourceManager.GetObject("SelectInv"); } }
        internal static Bitmap Item_Selected { get { return (Bitmap)ResourceManager.GetObject("Item_Selected"); } }
        internal static Bitmap Clear { get { return (Bitmap)ResourceManager.GetObject("Clear"); } }
        internal static Bitmap Clear_d { get { return (Bitmap)ResourceManager.GetObject("Clear_d"); } }
        internal static Bitmap button1 { get { return (Bitmap)ResourceManager.GetObject("button1"); } }
        internal static Bitmap button1_d { get { return (Bitmap)ResourceManager.GetObject("button1_d"); } }
        internal static Bitmap button1_h { get { return (Bitmap)ResourceManager.GetObject("button1_h"); } }
        internal static Bitmap btn { get { return (Bitmap)ResourceManager.GetObject("btn"); } }
        internal static Bitmap btn_d { get { return (Bitmap)ResourceManager.GetObject("btn_d"); } }
        internal static Bitmap btn_h { get { return (Bitmap)ResourceManager.GetObject("btn_h"); } }
        internal static Bitmap minimize { get { return (Bitmap)ResourceManager.GetObject("minimize"); } }
        internal static Bitmap minimize_d { get { return (Bitmap)ResourceManager.GetObject("minimize_d"); } }
        internal static Bitmap minimize_h { get { return (Bitmap)ResourceManager.GetObject("minimize_h"); } }
        internal static Bitmap close { get { return (Bitmap)ResourceManager.GetObject("close"); } }
        internal static Bitmap close_d { get { return (Bitmap)ResourceManager.GetObject("close_d"); } }
        internal static Bitmap close_h { get { return (Bitmap)ResourceManager.GetObject("close_h"); } }
        internal static Bitmap background_white { get { return (Bitmap)ResourceManager.GetObject("background_white"); } }
    }
}
