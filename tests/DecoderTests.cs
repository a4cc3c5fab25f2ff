using System.IO;
using Utils;
using Xunit;

namespace VD_NEW.Tests
{
    public class DecoderTests
    {
        [Fact]
        public void IsCompleteReadsEachUnchangedFileOnce()
        {
            string path = Path.GetTempFileName();
            Decoder decoder = new Decoder();
            decoder.DecodeMethod = CommunicateWay.File;
            Assert.True(decoder.IsComplete(path));
            Assert.False(decoder.IsComplete(path));

            decoder.DecodeMethod = CommunicateWay.Serial;
            Assert.True(decoder.IsComplete(path));
            Assert.True(decoder.IsComplete(null));
            File.Delete(path);
        }
    }
}
