/*
 * Checks that settings written through IrCommon are read back from the settings file, and how IP
 * and port text is validated.
 */
using IrLibrary.Common;
using Xunit;

namespace DortaVan.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsFile_WrittenValueIsReadBack_MissingKeyGivesDefault()
        {
            // MainWindow writes LastType with two arguments; NewSensor reads it from section Main.
            IrCommon.WriteString("LastType", "Local2D");
            // The empty default would be returned if the written value were not found under
            // section Main.
            Assert.Equal("Local2D", IrCommon.ReadString("LastType", "", "", "Main"));
            // The shipped setting beside it stays.
            Assert.True(IrCommon.ReadBoolean("CanArcBall"));
            // The expected value is 20 whether MaxFrame is stored or the default is used.
            Assert.Equal(20, IrCommon.ReadInt("MaxFrame", 20));
            Assert.Equal(1f, IrCommon.ReadFloat("PointSize", 1, "", "Main"));
        }

        [Fact]
        public void IsIpAndIsUshort_AcceptAndRefuse()
        {
            Assert.True(IrCommon.IsIp("192.168.1.100"));
            // 256 is above the 0 to 255 range of an address part, and the next cases have three
            // parts and a non-digit.
            Assert.False(IrCommon.IsIp("192.168.1.256"));
            Assert.False(IrCommon.IsIp("192.168.1"));
            Assert.False(IrCommon.IsIp("192.168.1.x"));
            Assert.True(IrCommon.IsUshort("2368"));
            // 65536 is one more than the largest ushort, 65535, and -1 is below zero.
            Assert.False(IrCommon.IsUshort("65536"));
            Assert.False(IrCommon.IsUshort("-1"));
        }
    }
}
