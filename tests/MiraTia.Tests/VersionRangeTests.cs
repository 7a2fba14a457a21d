using System;
using MiraTia.API;
using Xunit;

namespace MiraTia.Tests
{
    /// <summary>
    /// The installed program's version (MAKELONG(minor, major), read by the stand-in from
    /// MIRATIA_QUAVOTOR_VERSION) against the range the library supports, 15.0 to 30.x.
    /// </summary>
    public class VersionRangeTests : IDisposable
    {
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MIRATIA_QUAVOTOR_VERSION", null);
        }

        [Theory]
        [InlineData("15.0", true)]
        [InlineData("30.9", true)]
        [InlineData("14.9", false)]
        [InlineData("31.0", false)]
        public void SupportedInstallation_BothEndsIncluded(string version, bool supported)
        {
            Environment.SetEnvironmentVariable("MIRATIA_QUAVOTOR_VERSION", version);

            Assert.Equal(supported, QuavoTorRegistry.SupportedQuavoTorInstallation);
        }
    }
}
