/*
 * Calls the licence checks of AnlLicServiceSupp against test registry keys and checks both the
 * answer and what the check writes back. The first-install key holds day values in ValueA and
 * ValueB and a flag in ValueC. The program key holds a serial and a QOut built from a day number.
 * None of these tests can make that pair valid, so every enabled check is expected to be false.
 */
using System;
using Xunit;

namespace ActivationKeyCode.Tests
{
    // The licence check as a host program calls it, on keys that no valid activation code is ever written to.
    public class AnlLicServiceSuppTests : RegistryTest
    {
        readonly AnlLicServiceSupp m_pLic = new AnlLicServiceSupp(CodProd);

        [Fact]
        public void IsEnabled_WithoutProgramKey_IsFalseAndCreatesFirstInstallKey()
        {
            Assert.False(m_pLic.IsEnabled(RegFirstInstall, RegProgram));

            // A first call with no program key stamps today into ValueA and ValueB and starts
            // ValueC at 0.
            Assert.Equal(Today, Convert.ToInt64(GetValue(RegFirstInstall, "ValueA")));
            Assert.Equal(Today, Convert.ToInt64(GetValue(RegFirstInstall, "ValueB")));
            Assert.Equal(0L, Convert.ToInt64(GetValue(RegFirstInstall, "ValueC")));
        }

        [Fact]
        public void IsEnabled_WithWrongCheckFields_IsFalse()
        {
            SetValues(RegProgram, "QSerial", "SER-1", "QOut", QOut(0));

            Assert.False(m_pLic.IsEnabled(RegFirstInstall, RegProgram));
        }

        [Fact]
        public void IsEnabled_WhenLastSeenDateIsLaterThanToday_BlocksTheLicence()
        {
            // ValueB is set five days after today. The check then fails and sets ValueC to 1, even
            // though QOut carries a day 30 days ahead.
            SetValues(RegFirstInstall, "ValueA", Today, "ValueB", Today + 5, "ValueC", 0L);
            SetValues(RegProgram, "QSerial", "SER-1", "QOut", QOut(Today + 30));

            Assert.False(m_pLic.IsEnabled(RegFirstInstall, RegProgram));
            Assert.Equal(1L, Convert.ToInt64(GetValue(RegFirstInstall, "ValueC")));
        }

        [Fact]
        public void IsLicScaduta_WithPastDate_IsTrue()
        {
            SetValues(RegProgram, "QSerial", "SER-1", "QOut", QOut(Today - 10));

            Assert.True(m_pLic.IsLicScaduta(RegFirstInstall, RegProgram));
        }

        [Fact]
        public void IsDemo_ReadsTheDateField()
        {
            // Unlike the other checks, IsDemo takes the program key first, and it throws when that
            // key is missing.
            Assert.ThrowsAny<Exception>(() => m_pLic.IsDemo(RegProgram, RegFirstInstall));

            SetValues(RegProgram, "QSerial", "SER-1", "QOut", QOut(0));
            // A QOut day of 0 reads as not a demo, while a day 30 ahead reads as a demo.
            Assert.False(m_pLic.IsDemo(RegProgram, RegFirstInstall));

            SetValues(RegProgram, "QOut", QOut(Today + 30));
            Assert.True(m_pLic.IsDemo(RegProgram, RegFirstInstall));
        }

        [Fact]
        public void IsHardwareKeyActive_WithoutKey_FallsBackToIsEnabled()
        {
            // The true argument asks for a hardware key. With none present, the call takes the
            // IsEnabled path, which the first-install stamp it leaves behind confirms.
            Assert.False(new AnlLicServiceSupp(CodProd, true).IsHardwareKeyActive(RegFirstInstall, RegProgram));
            Assert.NotNull(GetValue(RegFirstInstall, "ValueA"));
        }
    }
}
