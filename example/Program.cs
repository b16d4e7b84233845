/*
 * Starts the host program by asking AnlLicServiceSupp whether the product is enabled under the two
 * registry keys, and exits at once if it is. Otherwise it shows the activation dialog modally,
 * logs both completion events to the console, and prints the dialog's final BValid once it closes.
 */
using System;
using System.Windows.Forms;
using ActivationKeyCode;

namespace Example
{
    // A host program's start: it checks its licence and, when there is none, shows the activation dialog.
    static class Program
    {
        const string CodProd = "EXAMPLE01";
        const string ProgramName = "Example";
        const string RegFirstInstall = @"SOFTWARE\Melbelix Group\Example\FirstInstall";
        const string RegProgram = @"SOFTWARE\Melbelix Group\Example\Program";

        [STAThread]
        static void Main()
        {
            // The dialog below gets the same product code and key pair, so both work on one
            // licence record.
            if (new AnlLicServiceSupp(CodProd).IsEnabled(RegFirstInstall, RegProgram))
            {
                return;
            }
            using (ActivationFrm dialog = new ActivationFrm(CodProd, ProgramName, RegFirstInstall, RegProgram,
                bEnableDemo: true, bAllowDemoWithoutSerial: true, bCheckSentinelKey: false))
            {
                dialog.OnSoftwareActivationCompleted += (sender, e) => Console.WriteLine("OnSoftwareActivationCompleted: " + e.BValid);
                dialog.OnTransferActivationCompleted += (sender, e) => Console.WriteLine("OnTransferActivationCompleted: " + e.BTransferOk);
                // ShowDialog blocks until the dialog closes, so the BValid printed next reflects
                // any activation done inside it.
                dialog.ShowDialog();
                Console.WriteLine("BValid: " + dialog.BValid);
            }
        }
    }
}
