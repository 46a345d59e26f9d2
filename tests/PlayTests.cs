/*
 * Tests playing a recording by double-clicking its row. The recording is expected to be copied
 * into the Recordings folder under the suite's temp folder, with the progress panel shown while it
 * runs. The constructor notes the files already there, so each test finds what it added by set
 * difference. Empty recordings and cancelled copies must add no file.
 */
using System;
using System.IO;
using System.Linq;
using PriviZo.SDK.Utility;
using PriviZo.Windows.Controls;
using Xunit;

namespace PriviZo.Functions.Record.Tests
{
    public class PlayTests : IDisposable
    {
        private readonly TestPhone phone = new TestPhone();
        private readonly string[] before;

        public PlayTests()
        {
            // Created first, so listing it never fails, even before any copy has been made.
            Directory.CreateDirectory(Folder.TempFolder + "Recordings");
            this.before = this.TempFiles();
        }

        [Fact]
        public void DoubleClickCopiesTheMemoToTheTempFolderWithTheProgressPanel()
        {
            // 300000 bytes takes five 64 KB reads in the phone's copy loop.
            string path = this.phone.AddMemo(1, DateTime.Now, 10, 0, null, 300000);
            this.phone.Open();
            ndLayoutContainer layout = this.phone.Control<ndLayoutContainer>("ndLayoutContainer");
            bool panelShown = false;
            // The panel can be shown and hidden again before the assertions run, so every
            // visibility change is recorded rather than read at the end.
            layout.Panel3.VisibleChanged += delegate { panelShown |= layout.Panel3.Visible; };

            this.phone.DoubleClick(this.phone.List("lvVoiceMemos"), 0);

            string copy = this.TempFiles().Except(this.before).Single();
            Assert.EndsWith(".m4a", copy);
            Assert.Equal(File.ReadAllBytes(this.phone.Local(path)), File.ReadAllBytes(copy));
            Assert.True(panelShown);
            // Once the copy is done, the info panel is expected to be hidden again.
            Assert.False(layout.InfoPanelVisible);
        }

        [Fact]
        public void AnEmptyRecordingIsRefusedWithAMessage()
        {
            // Length 0 marks the recording as empty, although its file holds 1000 bytes.
            this.phone.AddSpeakEasy(false, 1, "Silence", "Work", 0, DateTime.Now, 1000);
            this.phone.Open();
            bool told = false;

            // told records whether any OK button was pressed, i.e. whether a message was shown.
            using (new Answerer(() => told |= Answerer.Click("OK")))
            {
                this.phone.DoubleClick(this.phone.List("lvSpeakEasy"), 0);
            }

            Assert.True(told);
            Assert.Empty(this.TempFiles().Except(this.before));
        }

        [Fact]
        public void CancelStopsTheCopyAndLeavesNoFile()
        {
            // 16 MiB is 256 reads of 64 KB, leaving time for Cancel to be pressed while the copy
            // runs.
            this.phone.AddMemo(1, DateTime.Now, 10, 0, null, 16 << 20);
            this.phone.Open();
            ndButton cancel = this.phone.Control<ndButton>("nd_btn_Cancel");
            bool asked = false;

            // The cancel button's question opens inside a tick, so another timer answers it.
            using (new Answerer(() => Answerer.Click("Yes")))
            using (new Answerer(() => !asked && cancel.Visible && (asked = Answerer.Click(cancel))))
            {
                this.phone.DoubleClick(this.phone.List("lvVoiceMemos"), 0);
            }

            Assert.True(asked);
            // A cancelled transfer deletes its .part file and never creates the target, so no new
            // file may be found.
            Assert.Empty(this.TempFiles().Except(this.before));
            Assert.False(this.phone.Control<ndLayoutContainer>("ndLayoutContainer").InfoPanelVisible);
        }

        public void Dispose()
        {
            this.phone.Dispose();
        }

        private string[] TempFiles()
        {
            return Directory.GetFiles(Folder.TempFolder + "Recordings");
        }
    }
}
