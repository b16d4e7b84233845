/*
 * Checks that ExistKeysRegistro reports a registry key as present only once it has been created,
 * even with no values in it.
 */
using Xunit;

namespace ActivationKeyCode.Tests
{
    public class AnlSupportTests : RegistryTest
    {
        [Fact]
        public void ExistKeysRegistro_IsFalseForMissingKey_TrueOnceCreated()
        {
            Assert.False(AnlSupport.ExistKeysRegistro(RegProgram));

            SetValues(RegProgram);

            Assert.True(AnlSupport.ExistKeysRegistro(RegProgram));
        }
    }
}
