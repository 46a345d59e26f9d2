/*
 * Checks that the form follows the phone's connection. Renaming the phone folder away makes
 * iPhoneInterface's once-a-second folder check report a detach, and renaming it back reports an
 * attach. The test then polls until the controls change.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace PriviZo.Functions.Record.Tests
{
    public class ConnectTests
    {
        [Fact]
        public void DetachingThePhoneDisablesTheListsAndAttachingEnablesThem()
        {
            using (TestPhone phone = new TestPhone())
            {
                phone.AddMemo(1, DateTime.Now, 10, 0, null, 100);
                phone.Open();
                Control[] controls = { phone.Control<Control>("ndLeftTree"), phone.List("lvVoiceMemos"), phone.List("lvSpeakEasy"), phone.Control<Control>("btnExport") };

                // The connect event is raised on a timer thread, so the controls are polled below
                // rather than checked at once.
                Directory.Move(phone.Root, phone.Root + ".away");
                WaitFor(() => Array.TrueForAll(controls, c => !c.Enabled));
                Directory.Move(phone.Root + ".away", phone.Root);
                WaitFor(() => Array.TrueForAll(controls, c => c.Enabled));
            }
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Up to 250 rounds of 20 ms, about five seconds. Each round pumps the message loop so
            // the form can handle pending messages.
            for (int i = 0; i < 250 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }

            Assert.True(condition());
        }
    }
}
