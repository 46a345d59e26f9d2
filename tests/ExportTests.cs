/*
 * Tests Save to PC. Recordings are selected and the export button is pressed. An Answerer then
 * picks the target folder in the folder dialog and answers the questions that follow. The
 * assertions fix the exported layout: one folder per kind, a subfolder per label or category, and
 * file names built from the creation time. Each test has its own phone folder and its own export
 * folder, and both are deleted on dispose.
 */
using System;
using System.IO;
using PriviZo.Windows.Controls;
using Xunit;

namespace PriviZo.Functions.Record.Tests
{
    public class ExportTests : IDisposable
    {
        private readonly TestPhone phone = new TestPhone();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void SaveToPcCopiesTheSelectedMemosIntoTheirFolders()
        {
            string plain = this.phone.AddMemo(1, new DateTime(2026, 1, 2, 3, 4, 5), 10, 0, null, 5000);
            string labelled = this.phone.AddMemo(2, new DateTime(2026, 1, 1, 3, 4, 5), 10, 1, "Trip", 7000);
            // This memo has duration 0. With all three rows selected, only two files are expected,
            // so the empty one must be left out.
            this.phone.AddMemo(3, new DateTime(2025, 12, 1, 3, 4, 5), 0, 0, null, 10);
            this.phone.Open();
            this.phone.Select(this.phone.List("lvVoiceMemos"), 0, 1, 2);

            this.Export();

            // An unlabelled memo goes straight into Voice Memos, named yyyyMMdd_HHmmss from its
            // creation time: 2026-01-02 03:04:05 gives 20260102_030405.m4a.
            Assert.Equal(File.ReadAllBytes(this.phone.Local(plain)), File.ReadAllBytes(Path.Combine(this.folder, "Voice Memos", "20260102_030405.m4a")));
            // Label preset 1 with the custom label Trip is expected to add a Trip subfolder.
            Assert.Equal(File.ReadAllBytes(this.phone.Local(labelled)), File.ReadAllBytes(Path.Combine(this.folder, "Voice Memos", "Trip", "20260101_030405.m4a")));
            Assert.Equal(2, Directory.GetFiles(this.folder, "*", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void ADeclinedOverwriteKeepsTheOldFile()
        {
            this.phone.AddMemo(1, new DateTime(2026, 1, 2, 3, 4, 5), 10, 0, null, 5000);
            this.phone.Open();
            string target = Path.Combine(this.folder, "Voice Memos", "20260102_030405.m4a");
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.WriteAllText(target, "old");
            this.phone.Select(this.phone.List("lvVoiceMemos"), 0);

            // No answers the question about the existing file, so its old text must survive and no
            // second file may appear.
            this.Export("No");

            Assert.Equal("old", File.ReadAllText(target));
            Assert.Single(Directory.GetFiles(this.folder, "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void SkipLeavesTheCurrentRecordingOut()
        {
            // 16 << 20 bytes is 16 MiB, against 5000 bytes for Small. The test expects the large
            // recording to be the one skipped.
            this.phone.AddSpeakEasy(false, 1, "Big", "Work", 10, new DateTime(2026, 1, 2, 3, 4, 5), 16 << 20);
            string small = this.phone.AddSpeakEasy(false, 2, "Small", "Home", 10, new DateTime(2026, 1, 1, 3, 4, 5), 5000);
            this.phone.Open();
            this.phone.CheckNode("SpeakEasy");
            this.phone.Select(this.phone.List("lvSpeakEasy"), 0, 1);

            this.Export("Skip");

            // SpeakEasy files go under their category and are named title_yyyy-MM-dd_HH-mm-ss.caf.
            Assert.Equal(File.ReadAllBytes(this.phone.Local(small)), File.ReadAllBytes(Path.Combine(this.folder, "SpeakEasy", "Home", "Small_2026-01-01_03-04-05.caf")));
            Assert.Single(Directory.GetFiles(this.folder, "*", SearchOption.AllDirectories));
        }

        public void Dispose()
        {
            this.phone.Dispose();
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        /// <summary>
        /// Presses Save to PC, chooses the folder, and presses the answer once where it is offered.
        /// </summary>
        private void Export(string answer = null)
        {
            // The folder must exist before the folder dialog is told to choose it.
            Directory.CreateDirectory(this.folder);
            bool answered = false;
            // Each tick tries one action, in order, with || stopping at the first that succeeds. A
            // visible folder dialog gets the folder and OK. Otherwise the given answer is pressed,
            // once only, because answered is set by that click. Otherwise any OK button is
            // pressed.
            using (new Answerer(() => Answerer.ChooseFolder(this.folder) || (!answered && answer != null && (answered = Answerer.Click(answer))) || Answerer.Click("OK")))
            {
                this.phone.Control<ndButton>("btnExport").PerformClick();
            }
        }
    }
}
