/*
 * Opens the activation dialog with the same options the example host uses and drives it as a user
 * would. Tests read labels and visibility, type into text boxes, click buttons, and check the
 * message box each click shows and what lands in the registry. Press catches and closes the modal
 * message box with a timer so that the click can return. Open records every transfer result, so a
 * test can check how often that event fired and with which value.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ActivationKeyCode.Tests
{
    // The activation dialog as the example host creates it, shown under Xvfb and driven through its controls.
    public class ActivationFrmTests : RegistryTest
    {
        /// <summary>
        /// The first test seeds QSerial here and expects the serial box to open already filled with
        /// it.
        /// </summary>
        const string CurrentVersion = @"SOFTWARE\Melbelix Group\Serial\CurrentVersion";
        /// <summary>
        /// Each transfer completion appends its BTransferOk in order, so a test can count the
        /// raises as well as read them.
        /// </summary>
        readonly List<bool> m_pTransfers = new List<bool>();

        ActivationFrm Open()
        {
            ActivationFrm dialog = new ActivationFrm(CodProd, "Test program", RegFirstInstall, RegProgram,
                bEnableDemo: true, bAllowDemoWithoutSerial: true, bCheckSentinelKey: false);
            dialog.OnTransferActivationCompleted += (sender, e) => m_pTransfers.Add(e.BTransferOk);
            // Show rather than ShowDialog, so the test thread keeps control and can drive the
            // form.
            dialog.Show();
            return dialog;
        }

        static T Find<T>(Form form, string csName) where T : Control
        {
            // The true argument searches nested containers too; indexing [0] throws when no
            // control has that name, so a renamed control fails the test here.
            return (T)form.Controls.Find(csName, true)[0];
        }

        // Clicks a button and returns the text of the message box it shows (closing it), or null.
        static string Press(Form form, string csName)
        {
            // The click opens a modal box that blocks PerformClick. The timer's ticks still run
            // inside that modal loop on this thread, so it finds the box, reads its text from the
            // private msgbox_text field and closes it, and the click then returns.
            string csText = null;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form open in Application.OpenForms)
                {
                    if (open.GetType().Name.Contains("MessageBox"))
                    {
                        // It stops first so a later tick cannot grab another form. If no box ever
                        // opens, the timer is disposed after the click and null is returned.
                        timer.Stop();
                        csText = (string)open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open);
                        open.Close();
                        return;
                    }
                }
            };
            timer.Start();
            Find<Button>(form, csName).PerformClick();
            timer.Dispose();
            return csText;
        }

        [Fact]
        public void Open_ShowsProgramDemoAndStoredSerial_AndExitClosesInvalid()
        {
            SetValues(CurrentVersion, "QSerial", "SER-1");
            using (ActivationFrm dialog = Open())
            {
                Assert.Equal("Test program", Find<Label>(dialog, "m_cLblProgramName").Text);
                Assert.Equal(Text("LBL_SERIAL"), Find<Label>(dialog, "m_cLblSerial").Text);
                Assert.True(Find<Button>(dialog, "m_cBtnDemo").Visible);
                Assert.False(Find<Button>(dialog, "m_cBtnAttivManual").Visible);
                Assert.Equal("SER-1", Find<TextBox>(dialog, "m_cTxtSeriale").Text);

                // BValid is forced true so the check after closing proves that Exit resets it to
                // false.
                dialog.BValid = true;
                Assert.Null(Press(dialog, "m_cBtnClose"));
                Assert.False(dialog.BValid);
                Assert.True(dialog.IsDisposed);
            }
        }

        [Fact]
        public void OnlineActivation_AsksForSerial_ThenRejectsUnknownSerial()
        {
            using (ActivationFrm dialog = Open())
            {
                // With the serial box empty, the online button stops at a literal prompt rather
                // than a Text() resource.
                Assert.Equal("Inserire il seriale", Press(dialog, "m_cBtnAttInternet"));

                Find<TextBox>(dialog, "m_cTxtSeriale").Text = "SER-1";
                // An unknown serial is refused, and that refusal reveals the manual-activation
                // button, which was hidden on open.
                Assert.Equal(Text("LBL_INCORRECT_SERIAL"), Press(dialog, "m_cBtnAttInternet"));
                Assert.True(Find<Button>(dialog, "m_cBtnAttivManual").Visible);
            }
        }

        [Fact]
        public void Demo_WithoutSerial_StoresCustomerGuidAndReportsServerRefusal()
        {
            using (ActivationFrm dialog = Open())
            {
                Assert.Equal(Text("LBL_IMPOSSIBLE_GET"), Press(dialog, "m_cBtnDemo"));

                // A demo without a serial stores a GUID as lowercase hex groups of 8, 4, 4, 4 and
                // 12 digits joined by underscores.
                Assert.Matches("^[0-9a-f]{8}(_[0-9a-f]{4}){3}_[0-9a-f]{12}$", (string)GetValue(CurrentVersion + @"\CustomerGUID", "GUID"));
                Assert.True(Find<Button>(dialog, "m_cBtnAttivManual").Visible);
            }
        }

        [Fact]
        public void ManualActivation_ShowsRequestCode_AndRejectsWrongCode()
        {
            using (ActivationFrm dialog = Open())
            {
                // The manual button is first revealed by a refused request, here the demo's.
                Press(dialog, "m_cBtnDemo");
                Assert.Equal(Text("LBL_INSERT_SERIAL"), Press(dialog, "m_cBtnAttivManual"));

                Find<TextBox>(dialog, "m_cTxtSeriale").Text = "SER-1";
                // Once a serial is entered, the click shows no box. It reveals the manual request
                // panel and relabels the button, so the next click activates.
                Assert.Null(Press(dialog, "m_cBtnAttivManual"));
                Assert.True(Find<Panel>(dialog, "m_cPnlRicManuale").Visible);
                Assert.Equal(Text("LBL_ACTIVATE"), Find<Button>(dialog, "m_cBtnAttivManual").Text);
                // The request code joins a fixed prefix, the serial, the volume serial and the
                // product code with hyphens, so for SER-1 it starts A509R-SER-1-.
                Assert.Equal("A509R-SER-1-" + VolumeSerial() + "-" + CodProd, Find<TextBox>(dialog, "m_ctxtCodRichiesta").Text);

                Find<TextBox>(dialog, "m_ctxtCodAttiv").Text = QOut(0);
                Assert.Equal(Text("LBL_INPUT_INVALID_CODE"), Press(dialog, "m_cBtnAttivManual"));
                // A rejected code must leave the program key uncreated.
                Assert.Null(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegProgram));
            }
        }

        [Fact]
        public void Transfer_ReportsServerRefusal_AndRaisesFalseEachTime()
        {
            using (ActivationFrm dialog = Open())
            {
                Assert.Equal(Text("LBL_INSERT_SERIAL"), Press(dialog, "m_cTrasfLic"));

                Find<TextBox>(dialog, "m_cTxtSeriale").Text = "SER-1";
                Assert.Equal(Text("LBL_IMPOSSIBLE_GET"), Press(dialog, "m_cTrasfLic"));
                // Both clicks raise the event with false, the empty-serial click as well as the
                // refused one.
                Assert.Equal(new[] { false, false }, m_pTransfers);
            }
        }
    }
}
