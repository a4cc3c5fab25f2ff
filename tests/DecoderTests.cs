/*
 * Checks the decoder against temporary files: how IsComplete accepts files in each mode, and which
 * rows of a GB2312 report become output lines and summary messages.
 */
using System;
using System.IO;
using System.Text;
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
            // The same unchanged file is expected to be accepted only once in File mode, while
            // Serial mode accepts anything, even null.
            Assert.False(decoder.IsComplete(path));

            decoder.DecodeMethod = CommunicateWay.Serial;
            Assert.True(decoder.IsComplete(path));
            Assert.True(decoder.IsComplete(null));
            File.Delete(path);
        }

        [Fact]
        public void DecodeReadsConfiguredItemsAndCountsBarcodes()
        {
            string path = Path.GetTempFileName();
            // The data covers a row before any item header (B000), an unconfigured item (B009),
            // swapped columns, padded values and a final header with no rows.
            File.WriteAllText(path, string.Join(Environment.NewLine,
                "1\tB000\t9.9",
                "项目名称：谷丙转氨酶",
                "",
                "序号\t样本条码\t结果",
                "1\tB001\t 35.2 ",
                "2\tB002\t40.1",
                "项目名称：未配置项目",
                "序号\t样本条码\t结果",
                "3\tB009\t1.0",
                "项目名称：谷草转氨酶",
                "序号\t结果\t样本条码",
                "3\t28.0\tB001",
                "4\t30.5\tB002",
                "项目名称：总胆红素",
                ""), Encoding.GetEncoding("gb2312"));
            Decoder decoder = new Decoder();

            // Values come out trimmed, and columns are matched by header, so the swapped AST table
            // still pairs B001 with 28.0.
            Assert.Equal(new[] { "@@-B001@@ALT@@35.2", "@@-B002@@ALT@@40.1", "@@-B001@@AST@@28.0", "@@-B002@@AST@@30.5" }, decoder.Decode(path));
            // B001 and B002 each appear twice, which gives 2 barcodes and 4 results.
            Assert.Equal(new[] { "共扫描到条码[2]个,结果[4]个" }, decoder.msgs);
            File.Delete(path);
        }
    }
}
