/*
 * Tests deleting recordings from the form. Rows are selected, and a delete is started from the
 * list's context menu or the Delete key. An Answerer timer presses the confirmation dialog's
 * button. Each test then checks the phone folder's files, the row counts in the databases, and the
 * list. xUnit makes a new instance, with its own TestPhone, for each test and disposes it
 * afterwards, so the tests never share a phone folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PriviZo.Windows.Controls;
using Xunit;

namespace PriviZo.Functions.Record.Tests
{
    public class DeleteTests : IDisposable
    {
        private readonly TestPhone phone = new TestPhone();

        [Fact]
        public void TheMenusDeleteRemovesTheMemosFromThePhoneAndTheList()
        {
            string first = this.phone.AddMemo(1, DateTime.Now, 10, 0, null, 100);
            string second = this.phone.AddMemo(2, DateTime.Now.AddDays(-1), 10, 0, null, 100);
            string kept = this.phone.AddMemo(3, DateTime.Now.AddDays(-2), 10, 0, null, 100);
            this.phone.Open();
            ListView list = this.phone.List("lvVoiceMemos");
            // The test expects rows 0 and 1 to be the memos made today and yesterday, so only the
            // two-day-old one may remain.
            this.phone.Select(list, 0, 1);

            // The Answerer is started before the click, so its timer is already ticking while the
            // confirmation waits inside PerformClick.
            using (new Answerer(() => Answerer.Click("Yes")))
            {
                list.ContextMenuStrip.Items["delete"].PerformClick();
            }

            Assert.False(File.Exists(this.phone.Local(first)) || File.Exists(this.phone.Local(second)));
            Assert.True(File.Exists(this.phone.Local(kept)));
            Assert.Equal(1, this.phone.Count(this.phone.Paths.VoiceMemos_DB, "ZRECORDING"));
            Assert.Equal(1, list.Items.Count);
            // The status bar is expected to count the one recording left.
            Assert.Equal("1 recordings", this.phone.Control<ndLayoutContainer>("ndLayoutContainer").ndStatusRight);
        }

        [Fact]
        public void TheDeleteKeyRemovesSpeakEasyRowsFromEachDatabase()
        {
            string pxl = this.phone.AddSpeakEasy(false, 1, "Lecture", "Work", 10, DateTime.Now, 100);
            this.phone.AddSpeakEasy(false, 2, "Kept", "Work", 10, DateTime.Now.AddDays(-3), 100);
            string ipa = this.phone.AddSpeakEasy(true, 1, "Shopping", "Home", 10, DateTime.Now.AddDays(-1), 100);
            this.phone.Open();
            // Switches the form to the SpeakEasy list through its tree node before rows are
            // selected.
            this.phone.CheckNode("SpeakEasy");
            ListView list = this.phone.List("lvSpeakEasy");
            // The list mixes rows from the PXL database and from the app's Documents database.
            // Rows 0 and 2 are expected to be Lecture and Shopping, one from each, leaving Kept.
            this.phone.Select(list, 0, 2);

            using (new Answerer(() => Answerer.Click("Yes")))
            {
                TestPhone.Raise(this.phone.Form, "OnKeyDown", new KeyEventArgs(Keys.Delete));
            }

            Assert.False(File.Exists(this.phone.Local(pxl)) || File.Exists(this.phone.Local(ipa)));
            Assert.Equal(1, this.phone.Count(this.phone.Paths.Pxl_SpeakEasy_DB, "recordings"));
            // The app's database held only the Shopping row, so it must now be empty.
            Assert.Equal(0, this.phone.Count(this.phone.Paths.IPA_Folder + "0A1B-APP/Documents/speakeasydb.sql", "recordings"));
            Assert.Equal(new[] { "Kept" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
        }

        [Fact]
        public void AnsweringNoDeletesNothing()
        {
            string memo = this.phone.AddMemo(1, DateTime.Now, 10, 0, null, 100);
            this.phone.Open();
            ListView list = this.phone.List("lvVoiceMemos");
            this.phone.Select(list, 0);

            // With No pressed, the file, the database row and the list row must all stay.
            using (new Answerer(() => Answerer.Click("No")))
            {
                list.ContextMenuStrip.Items["delete"].PerformClick();
            }

            Assert.True(File.Exists(this.phone.Local(memo)));
            Assert.Equal(1, this.phone.Count(this.phone.Paths.VoiceMemos_DB, "ZRECORDING"));
            Assert.Equal(1, list.Items.Count);
        }

        public void Dispose()
        {
            this.phone.Dispose();
        }
    }
}
