/*
 * Drives the handshake side of Serial and Timer through the one shared window. A valid reply frame
 * connects, and a frame with a bad CRC is dropped. The connect tick falls back to connecting after
 * enough ticks without a reply.
 */
using System.Drawing;
using VELRATO;
using Xunit;

namespace WELRABEX.Tests
{
    public class ConnectTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this resets the static state and the
        /// shared window before each one.
        /// </summary>
        public ConnectTests()
        {
            Meter.Reset(0);
        }

        /// <summary>
        /// Compares one pixel rather than the image objects, so it can only tell apart images that
        /// differ at the top-left corner.
        /// </summary>
        static bool Shows(Bitmap image)
        {
            return ((Bitmap)Meter.Window.Connect.Image).GetPixel(0, 0) == image.GetPixel(0, 0);
        }

        [Fact]
        public void HandshakeReplyConnects()
        {
            // The CRC-16/MODBUS of 80 F0 is 0x3460, carried high byte first.
            Meter.Receive(new byte[] { 0xfe, 0xef, 0x04, 0x80, 0xf0, 0x34, 0x60 });

            Assert.Equal("Connected", Meter.Window.serial_state.Text);
            Assert.True(Shows(Properties.Resources.LED6));
            Assert.Equal(1, Serial.Connect_Flag);
        }

        [Fact]
        public void FrameWithWrongCrcChangesNothing()
        {
            byte[] frame = Meter.Frame(0x80, 0xf0);
            frame[frame.Length - 1] ^= 1;
            Meter.Receive(frame);

            Assert.Equal("Connecting", Meter.Window.serial_state.Text);
            Assert.Equal(0, Serial.Connect_Flag);
        }

        [Fact]
        public void MoreThanTenUnansweredHandshakesGoBackToConnecting()
        {
            Meter.Receive(Meter.Frame(0x80, 0xf0));
            Serial.HandShake_Flag = 1;
            for (int i = 0; i < 11; i++)
                VELRATO.Timer.ConnectTimer_Tick();
            // A reply restarts the count.
            Meter.Receive(Meter.Frame(0x80, 0xf0));
            for (int i = 0; i < 11; i++)
                VELRATO.Timer.ConnectTimer_Tick();
            Assert.Equal("Connected", Meter.Window.serial_state.Text);
            Assert.Equal(1, Serial.Connect_Flag);

            // Eleven ticks after the last reply keep the connection; the twelfth drops it, and the
            // text, the LED and the flag all change together.
            VELRATO.Timer.ConnectTimer_Tick();

            Assert.Equal("Connecting", Meter.Window.serial_state.Text);
            Assert.True(Shows(Properties.Resources.LED5));
            Assert.Equal(0, Serial.Connect_Flag);
        }
    }
}
