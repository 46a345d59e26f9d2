/*
 * Tests sorting and the ways of selecting rows: header clicks, the select buttons, Ctrl+A and the
 * context menu. The menu's item states are read after it has been opened. Protected handlers such
 * as OnColumnClick and OnKeyDown are invoked through reflection, so no real input is needed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PriviZo.Windows.Controls;
using Xunit;

namespace PriviZo.Functions.Record.Tests
{
    public class SortSelectTests : IDisposable
    {
        private readonly TestPhone phone = new TestPhone();

        [Fact]
        public void TheSizeHeaderSortsVoiceMemosByBytesAndAgainReverses()
        {
            DateTime day = DateTime.Now.Date.AddHours(1);
            // 2 << 20 is 2 MiB, 900 << 10 is 900 KiB, and 1258291 is about 1.2 MiB. The creation
            // times rise while the sizes do not, so the expected order can only come from sorting
            // by size.
            this.phone.AddMemo(1, day, 10, 0, null, 2 << 20);
            this.phone.AddMemo(2, day.AddMinutes(1), 10, 0, null, 900 << 10);
            this.phone.AddMemo(3, day.AddMinutes(2), 10, 0, null, 1258291);
            this.phone.Open();
            ListView list = this.phone.List("lvVoiceMemos");

            // Column 2 shows the formatted size. A text sort would give 1.2 MB, 2 MB, 900 KB, so
            // the expected order shows that bytes are compared.
            TestPhone.Raise(list, "OnColumnClick", new ColumnClickEventArgs(2));
            Assert.Equal(new[] { "900 KB", "1.2 MB", "2 MB" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));

            // A second click on the same header reverses the order.
            TestPhone.Raise(list, "OnColumnClick", new ColumnClickEventArgs(2));
            Assert.Equal(new[] { "2 MB", "1.2 MB", "900 KB" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
        }

        [Fact]
        public void TheSelectButtonsAndTheMenuFollowTheSelection()
        {
            this.phone.AddMemo(1, DateTime.Now, 10, 0, null, 100);
            this.phone.AddMemo(2, DateTime.Now.AddDays(-1), 10, 0, null, 100);
            this.phone.AddMemo(3, DateTime.Now.AddDays(-2), 10, 0, null, 100);
            this.phone.Open();
            ListView list = this.phone.List("lvVoiceMemos");
            ndButton export = this.phone.Control<ndButton>("btnExport");
            ContextMenuStrip menu = list.ContextMenuStrip;

            this.Open(menu, list);
            // With nothing selected, the first two of the five menu items are expected to be
            // disabled.
            Assert.Equal(new[] { false, false, true, true, true }, this.Enabled(menu));

            this.phone.Select(list, 1);
            // With row 1 selected, btnReSelect is expected to leave rows 0 and 2 selected,
            // inverting the selection.
            this.phone.Control<ndButton>("btnReSelect").PerformClick();
            Assert.Equal(new[] { 0, 2 }, list.SelectedIndices.Cast<int>());
            Assert.True(export.Enabled);
            this.Open(menu, list);
            Assert.Equal(new[] { true, true, true, true, true }, this.Enabled(menu));

            this.phone.Control<ndButton>("btnSelectNone").PerformClick();
            Assert.Empty(list.SelectedIndices);
            Assert.False(export.Enabled);

            // Ctrl+A on the form is expected to select all three rows and enable export.
            TestPhone.Raise(this.phone.Form, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.A));
            Assert.Equal(3, list.SelectedIndices.Count);
            Assert.True(export.Enabled);

            menu.Items["selectNone"].PerformClick();
            Assert.Empty(list.SelectedIndices);
            this.phone.Control<ndButton>("btnSelectAll").PerformClick();
            Assert.Equal(3, list.SelectedIndices.Count);

            this.phone.CheckNode("SpeakEasy");
            this.Open(menu, this.phone.List("lvSpeakEasy"));
            // The SpeakEasy list has no rows here, so every item is expected to be disabled.
            Assert.Equal(new[] { false, false, false, false, false }, this.Enabled(menu));
        }

        public void Dispose()
        {
            this.phone.Dispose();
        }

        private void Open(ContextMenuStrip menu, ListView list)
        {
            // Showing the menu raises its Opening event, where the items' states are expected to
            // be set; it is closed straight away.
            menu.Show(list, 5, 5);
            menu.Close();
        }

        private bool[] Enabled(ContextMenuStrip menu)
        {
            // Only ToolStripMenuItem entries are taken, skipping separators, in menu order.
            return menu.Items.OfType<ToolStripMenuItem>().Select(i => i.Enabled).ToArray();
        }
    }
}
