/*
 * Builds a throwaway phone in a temp folder, under the same paths iPhoneInterface maps phone paths
 * to. Databases and recording files are written there, then RecordForm is opened on that folder.
 * Helpers find controls by name, select rows and invoke protected event methods through
 * reflection. Answerer uses a WinForms timer to press buttons in the dialogs those actions open.
 * The assembly attribute turns off parallel test runs, since the tests share the process's open
 * forms and the suite's temp folder.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PriviZo.Functions.Record;
using PriviZo.Mobile.iPhone;
using PriviZo.Windows.Controls;
using PriviZo.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PriviZo.Functions.Record.Tests
{
    /// <summary>
    /// A phone folder with the recordings' databases, and the form opened on it as Program opens it.
    /// </summary>
    internal sealed class TestPhone : IDisposable
    {
        public const string MemoFolder = "/var/mobile/Media/Recordings/";
        /// <summary>
        /// A new random folder for each instance, so tests never see each other's files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
        public readonly CommonPath Paths = new CommonPath();
        public RecordForm Form;

        public string Local(string phonePath)
        {
            // Same mapping as iPhoneInterface: the leading slashes are trimmed and the rest is
            // combined with the root.
            return Path.Combine(this.Root, phonePath.TrimStart('/'));
        }

        /// <summary>
        /// Adds a voice memo row and its file of the given size; returns the file's phone path.
        /// </summary>
        public string AddMemo(int pk, DateTime created, double duration, int preset, string label, int size)
        {
            // The file name comes from the creation time to the second, so two memos made in the
            // same second would share one file.
            string path = MemoFolder + created.ToString("yyyyMMdd HHmmss") + ".m4a";
            // The table is made on first use. Values bind to @p0 to @p4 in order, and a null label
            // is stored as NULL.
            this.Execute(this.Paths.VoiceMemos_DB, "create table if not exists ZRECORDING (Z_PK INTEGER PRIMARY KEY, ZLABELPRESET INTEGER, ZDURATION REAL, ZPATH TEXT, ZCUSTOMLABEL TEXT)",
                "insert into ZRECORDING values (@p0, @p1, @p2, @p3, @p4)", pk, preset, duration, path, label);
            this.WriteFile(path, size);
            return path;
        }

        /// <summary>
        /// Adds a SpeakEasy row, in the PXL database or in an app's Documents folder, and its file; returns the file's phone path.
        /// </summary>
        public string AddSpeakEasy(bool ipa, int pk, string title, string category, double length, DateTime created, int size)
        {
            string folder = ipa ? this.Paths.IPA_Folder + "0A1B-APP/Documents/" : this.Paths.Pxl_SpeakEasy_Folder;
            string db = ipa ? folder + "speakeasydb.sql" : this.Paths.Pxl_SpeakEasy_DB;
            // Seconds counted from 1970-01-01 08:00 on the same clock as created; for example,
            // 1970-01-02 08:00 gives 86400.
            double seconds = (created - new DateTime(1970, 1, 1, 8, 0, 0)).TotalSeconds;
            // The size column holds FormatFileSize text, not bytes. audioFileName is "audio" plus
            // pk, with .caf added for the file.
            this.Execute(db, "create table if not exists recordings (pk INTEGER PRIMARY KEY, title text, audioFileName text, size text, category text, comments text, length real, playCount int, createdDate timestamp, location int, image blob)",
                "insert into recordings values (@p0, @p1, @p2, @p3, @p4, '', @p5, 0, @p6, 0, null)", pk, title, "audio" + pk, PriviZo.SDK.Utility.Common.FormatFileSize(size), category, length, seconds);
            this.WriteFile(folder + "audio" + pk + ".caf", size);
            return folder + "audio" + pk + ".caf";
        }

        public long Count(string phoneDb, string table)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + this.Local(phoneDb)))
            {
                conn.Open();
                return Convert.ToInt64(new SQLiteCommand("select count(*) from " + table, conn).ExecuteScalar());
            }
        }

        /// <summary>
        /// Opens the form as Program does and lets it load.
        /// </summary>
        public RecordForm Open(int versionNumber = 400)
        {
            // The folder must exist by now, because the interface counts the phone as attached
            // only if it does; every test adds a recording before opening.
            iPhoneInterface phone = new iPhoneInterface(this.Root) { VersionNumber = versionNumber };
            this.Form = new RecordForm(phone, new ResourceInterface(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language.txt")));
            // DoEvents lets the shown form handle its pending messages before the test reads its
            // controls.
            this.Form.Show();
            Application.DoEvents();
            return this.Form;
        }

        public T Control<T>(string name) where T : Control
        {
            // Single throws unless exactly one control in the whole form has that name.
            return (T)this.Form.Controls.Find(name, true).Single();
        }

        public ListView List(string name)
        {
            return this.Control<ListView>(name);
        }

        public void CheckNode(string name)
        {
            this.Control<ndTreeView>("ndLeftTree").Nodes[name].PerformClick();
        }

        /// <summary>
        /// Selects the rows at the indexes with the mouse.
        /// </summary>
        public void Select(ListView list, params int[] rows)
        {
            foreach (ListViewItem item in list.Items)
            {
                // Selection is set row by row, then a left mouse-up is raised, so the form's mouse
                // handling runs as after a real click.
                item.Selected = rows.Contains(item.Index);
            }

            Raise(list, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
        }

        public void DoubleClick(ListView list, int row)
        {
            this.Select(list, row);
            Raise(list, "OnDoubleClick", EventArgs.Empty);
        }

        public static void Raise(Control control, string method, EventArgs e)
        {
            // GetMethod looks for a non-public instance method taking exactly e's runtime type. If
            // none exists it returns null and the call fails, so e must match the handler's
            // parameter type.
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        public void Dispose()
        {
            // Form is null when Open was never called.
            if (this.Form != null)
            {
                this.Form.Close();
                this.Form.Dispose();
            }

            if (Directory.Exists(this.Root))
            {
                Directory.Delete(this.Root, true);
            }
        }

        private void WriteFile(string phonePath, int size)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this.Local(phonePath)));
            byte[] data = new byte[size];
            // Seeding Random with the size makes the content repeatable: two 100-byte files get
            // the same bytes.
            new Random(size).NextBytes(data);
            File.WriteAllBytes(this.Local(phonePath), data);
        }

        private void Execute(string phoneDb, string create, string insert, params object[] values)
        {
            // The database's folder is created first, and SQLite makes the file when the
            // connection opens.
            Directory.CreateDirectory(Path.GetDirectoryName(this.Local(phoneDb)));
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + this.Local(phoneDb)))
            {
                conn.Open();
                new SQLiteCommand(create, conn).ExecuteNonQuery();
                SQLiteCommand command = new SQLiteCommand(insert, conn);
                for (int i = 0; i < values.Length; i++)
                {
                    // null becomes DBNull.Value, which is stored as SQL NULL.
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                }

                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Answers the dialogs that open while an action runs, as a user does.
    /// </summary>
    internal sealed class Answerer : IDisposable
    {
        /// <summary>
        /// A System.Windows.Forms timer ticks on the UI thread, so it keeps firing while a modal
        /// dialog pumps messages.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 20 };

        /// <summary>
        /// Each tick, the first answer whose condition holds is acted on.
        /// </summary>
        public Answerer(Func<bool> act)
        {
            // act's result is ignored; it returns bool only so that answers can be chained with
            // ||.
            this.timer.Tick += delegate { act(); };
            this.timer.Start();
        }

        /// <summary>
        /// Clicks the button with the text in an open dialog; false where there is none.
        /// </summary>
        public static bool Click(string text)
        {
            // The open forms are copied first, because a click can close a form and change the
            // collection during the loop.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                // Searches all nested controls, skipping buttons that are hidden or disabled.
                Button button = All(form).OfType<Button>().FirstOrDefault(b => b.Text == text && b.Visible && b.Enabled);
                if (button != null)
                {
                    button.PerformClick();
                    return true;
                }
            }

            return false;
        }

        public static bool Click(Button button)
        {
            button.PerformClick();
            return true;
        }

        /// <summary>
        /// Chooses the folder in an open folder dialog and presses OK; false where there is none.
        /// </summary>
        public static bool ChooseFolder(string path)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                // The dialog is recognized by a visible TreeView whose type holds a
                // FolderBrowserDialog field. The path is set on that object before OK is pressed,
                // and First throws if no such field exists.
                TreeView tree = All(form).OfType<TreeView>().FirstOrDefault();
                if (tree != null && tree.Visible)
                {
                    FieldInfo dialog = tree.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).First(f => f.FieldType == typeof(FolderBrowserDialog));
                    ((FolderBrowserDialog)dialog.GetValue(tree)).SelectedPath = path;
                    return Click("OK");
                }
            }

            return false;
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            // Depth first: each control is followed by all of its descendants.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        public void Dispose()
        {
            // Disposing stops the timer, so answering ends with the using block.
            this.timer.Dispose();
        }
    }
}
