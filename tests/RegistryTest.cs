/*
 * Wipes the vendor's per-user registry tree before each test and puts it back afterwards, so every
 * test starts as on a first install. The snapshot is taken in a field initializer, which runs
 * before the constructor's delete. Dispose deletes whatever the test wrote, then rewrites every
 * recorded key and value. Test parallelisation is disabled for the assembly because all tests
 * share this one tree.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ActivationKeyCode.Tests
{
    /// <summary>
    /// Starts each test from an empty vendor registry tree, as on a first install, and puts the tree
    /// back as it was afterwards, including the shared Serial key that the library writes to.
    /// </summary>
    public abstract class RegistryTest : IDisposable
    {
        protected const string CodProd = "TESTPROD";
        const string Vendor = @"SOFTWARE\Melbelix Group";
        const string Root = Vendor + @"\Test";
        /// <summary>
        /// Null means the tree did not exist before the test, so Dispose leaves it absent.
        /// </summary>
        readonly Dictionary<string, Dictionary<string, object>> m_pBefore = Snapshot(Vendor);

        protected RegistryTest()
        {
            // Passing false means no exception is thrown when the tree is already missing.
            Registry.CurrentUser.DeleteSubKeyTree(Vendor, false);
        }

        protected const string RegFirstInstall = Root + @"\FirstInstall";
        protected const string RegProgram = Root + @"\Program";
        /// <summary>
        /// Days since the OLE Automation base date; a midnight date gives a whole number, so the
        /// conversion loses nothing.
        /// </summary>
        protected static long Today { get { return Convert.ToInt64(DateTime.Today.ToOADate()); } }

        protected static string Text(string csName)
        {
            // Reads from the resources of the assembly under test, in the current UI culture; a
            // missing name gives null.
            return new ResourceManager("ActivationKeyCode.Lang.Lang", typeof(AnlLicServiceSupp).Assembly).GetString(csName);
        }

        /// <summary>
        /// The arguments alternate name then value, so SetValues(RegProgram, "A", 1, "B", "x")
        /// writes two values; an odd count throws on the last name.
        /// </summary>
        protected static void SetValues(string csKey, params object[] nameValues)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(csKey))
                for (int i = 0; i < nameValues.Length; i += 2)
                    key.SetValue((string)nameValues[i], nameValues[i + 1]);
        }

        /// <summary>
        /// Gives null both when the key and when the value is missing.
        /// </summary>
        protected static object GetValue(string csKey, string csName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(csKey))
                return key == null ? null : key.GetValue(csName);
        }

        // A stored activation code: 9 dash-separated fields, field 3 the expiry date, check fields that don't match.
        protected static string QOut(long nDate)
        {
            // For example, QOut(45000) gives "0000-AA-BB-45000-CC-DD-EE-FF-0000".
            return "0000-AA-BB-" + nDate + "-CC-DD-EE-FF-0000";
        }

        [DllImport("libc")]
        static extern int statvfs(string path, byte[] buf);

        // Low 32 bits of the root file system's id (f_fsid, at offset 64 of struct statvfs on 64-bit Linux).
        protected static uint VolumeSerial()
        {
            // The buffer is larger than the struct, and statvfs returns 0 on success.
            byte[] buf = new byte[512];
            Assert.Equal(0, statvfs("/", buf));
            return BitConverter.ToUInt32(buf, 64);
        }

        /// <summary>
        /// Recursively flattens the tree into full key path → values; a key with no values still
        /// gets an entry, so it is recreated too.
        /// </summary>
        static Dictionary<string, Dictionary<string, object>> Snapshot(string csKey)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(csKey))
            {
                if (key == null)
                    return null;
                var snapshot = new Dictionary<string, Dictionary<string, object>>();
                snapshot[csKey] = new Dictionary<string, object>();
                foreach (string name in key.GetValueNames())
                    snapshot[csKey][name] = key.GetValue(name);
                foreach (string sub in key.GetSubKeyNames())
                    foreach (var pair in Snapshot(csKey + @"\" + sub))
                        snapshot[pair.Key] = pair.Value;
                return snapshot;
            }
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Vendor, false);
            // Dictionary order doesn't matter here, because CreateSubKey also creates any missing
            // parent keys.
            if (m_pBefore != null)
                foreach (var pair in m_pBefore)
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(pair.Key))
                        foreach (var value in pair.Value)
                            key.SetValue(value.Key, value.Value);
        }
    }
}
