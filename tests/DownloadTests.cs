/*
 * Feeds the meter's upload frames through the receive tick. It checks the grid rows, the next
 * request and the end of a download, and traces the reference-temperature conversion apart from
 * any frame.
 */
using VELRATO;
using Xunit;

namespace WELRABEX.Tests
{
    public class DownloadTests
    {
        public DownloadTests()
        {
            Meter.Reset(0);
            // With Reset, this gives the state Download_Click sets: reading 1 requested, an empty
            // grid and a download running.
            Serial.Upload_Flag = 1;
        }

        [Fact]
        public void RecordAddsRowAndAsksForTheNextReading()
        {
            // Raw 1234 shows as 12.34mΩ and 253 tenths as 25.3℃; the converted 12.10 agrees with
            // 1234 × 255 / 260 = 1210 truncated.
            Meter.Receive(Meter.Record(1, 1234, 253, 0, 2, 1, 0, 0, 20));

            Assert.Equal(new[] { "1", "12.34mΩ", "12.10mΩ", "AUTO", "10A", "Cu", "25.3℃" }, Meter.Row(0));
            Assert.Equal(2, Serial.readindex);
            Assert.Equal(new byte[] { 0x81, 0x00, 0x02 }, Serial.CMD_Upload);
        }

        [Fact]
        public void RecordForAnotherReadingIsSkipped()
        {
            Meter.Receive(Meter.Record(2, 1234, 253, 0, 2, 1, 0, 0, 20));

            Assert.Equal(0, Meter.Window.dataGridView.Rows.Count);
            Assert.Equal(1, Serial.readindex);
        }

        [Fact]
        public void FramesAfterAStrayByteInOneBatchShowOverRangeUpperBoundAndNoTemperature()
        {
            // The stray 0x00 is dropped and all three frames still parse. Raw 10500 shows OL, flag
            // 2 adds a '<' prefix, and -55 reads as a signed -5.5℃. Temperature 20000 shows OL
            // both in its own column and in the converted one.
            Meter.Receive(new byte[] { 0x00 },
                Meter.Record(1, 10500, 250, 1, 3, 2, 0, 1, 20),
                Meter.Record(2, 50, -55, 3, 5, 0, 2, 0, 20),
                Meter.Record(3, 3000, 20000, 4, 6, 2, 0, 0, 20));

            Assert.Equal(new[] { "1", "OL", "OL", "Manual", "5A", "Al", "25.0℃" }, Meter.Row(0));
            Assert.Equal(new[] { "2", "<0.50uΩ", "0.00uΩ", "AUTO", "0.1A", "Au", "-5.5℃" }, Meter.Row(1));
            Assert.Equal(new[] { "3", "300.0Ω", "OL", "AUTO", "10mA", "Ag", "OL" }, Meter.Row(2));
        }

        [Fact]
        public void EndFrameStopsTheDownload()
        {
            Meter.Receive(Meter.Record(1, 1234, 253, 0, 2, 1, 0, 0, 20));

            // The end frame 81 00 shows a box captioned Hint, stops the download and resets the
            // request to reading 1, while readindex keeps its value.
            Assert.Equal("Hint", Meter.CloseMessageBoxes(() => Meter.Receive(Meter.Frame(0x81, 0x00))));
            Assert.Equal(0, Serial.Upload_Flag);
            Assert.Equal(new byte[] { 0x81, 0x00, 0x01 }, Serial.CMD_Upload);
            Assert.Equal(2, Serial.readindex);
        }

        [Fact]
        public void ConversionToTheReferenceTemperature()
        {
            // Copper and aluminium by the ratio (K + ConTem) / (K + TesTem), K = 235 or 225.
            Assert.Equal(822, Serial.Get_ConvRes(75, 20, 0, 1000));
            // Aluminium gives 1000 × 245 / 300 = 816.67 → 816, and copper above gives 822.58 →
            // 822, so results are truncated.
            Assert.Equal(816, Serial.Get_ConvRes(75, 20, 1, 1000));
            // Iron, gold and silver by 1 + alpha * (ConTem - TesTem).
            Assert.Equal(934, Serial.Get_ConvRes(30, 20, 2, 1000));
            Assert.Equal(967, Serial.Get_ConvRes(30, 20, 3, 1000));
            Assert.Equal(962, Serial.Get_ConvRes(30, 20, 4, 1000));
            // A reference temperature above 150 is a signed byte: 251 is -5.
            Assert.Equal(901, Serial.Get_ConvRes(20, 251, 0, 1000));
            Assert.Equal(837, Serial.Get_ConvRes(20, 251, 2, 1000));
        }
    }
}
