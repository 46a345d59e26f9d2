using System;
using System.IO;
using System.Windows.Forms;
using PriviZo.Mobile.iPhone;
using PriviZo.Windows.Forms;

namespace PriviZo.Functions.Record
{
    /// <summary>
    /// Does the phone suite's part: opens the recording manager on a phone and the language text.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Starts on the phone folder named on the command line.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            iPhoneInterface phone = new iPhoneInterface(args[0]);
            ResourceInterface resource = new ResourceInterface(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language.txt"));
            Application.Run(new RecordForm(phone, resource));
        }
    }
}
