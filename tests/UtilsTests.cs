using System.Text;
using Lanmeria.Libs.Utils;
using Xunit;

namespace Lanmeria.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void Crc32OfCheckString()
        {
            Assert.Equal(0xCBF43926u, new Crc32().Get("123456789"));
        }
    }
}
