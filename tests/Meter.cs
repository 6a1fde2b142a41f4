using System;
using System.Linq;
using System.Windows.Forms;
using VELRATO;

namespace WELRABEX.Tests
{
    /// <summary>
    /// The window that Serial reaches, the meter's frames placed as the receive tick leaves them,
    /// and the closing of the message boxes that the program shows.
    /// </summary>
    static class Meter
    {
        public static readonly FromShow Window = new FromShow();

        /// <summary>
        /// Puts the static state back as the window starts, in the given language.
        /// </summary>
        public static void Reset(Byte language)
        {
            Serial.Language = language;
            Serial.Connect_Flag = Serial.HandShake_Flag = Serial.WS_NumFlag = Serial.Upload_Flag = 0;
            Serial.readindex = 1;
            Serial.CMD_Upload = new Byte[] { 0x81, 0x00, 0x01 };
            Window.serial_state.Text = language == 1 ? "正在连接。。。" : "Connecting";
            Window.dataGridView.Rows.Clear();
        }

        public static Byte[] Frame(params Byte[] payload)
        {
            int crc = Crc16.CRC_16(payload, payload.Length, 0);
            return new Byte[] { 0xfe, 0xef, (Byte)(payload.Length + 2) }.Concat(payload).Concat(new[] { (Byte)(crc >> 8), (Byte)crc }).ToArray();
        }

        public static Byte[] Record(int number, int raw, int temperature, Byte material, Byte range, Byte unit, Byte flag, Byte manual, Byte reference)
        {
            return Frame(0x81, 0x01, (Byte)(number >> 8), (Byte)number, (Byte)(raw >> 8), (Byte)raw, (Byte)(temperature >> 8), (Byte)temperature,
                material, range, unit, flag, manual, reference);
        }

        /// <summary>
        /// Places the bytes as one received batch and runs the receive tick's parse.
        /// </summary>
        public static void Receive(params Byte[][] parts)
        {
            Byte[] batch = parts.SelectMany(part => part).ToArray();
            batch.CopyTo(Serial.RxData, 0);
            Serial.RxSaveNumber = batch.Length;
            Serial.Serial_Flag = 1;
            VELRATO.Timer.RxTimer_Tick();
        }

        /// <summary>
        /// Runs the action, closing each message box it shows; returns the last box's caption.
        /// </summary>
        public static string CloseMessageBoxes(Action action)
        {
            string caption = null;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form != Window).ToList())
                    {
                        caption = box.Text;
                        box.Close();
                    }
                };
                timer.Start();
                action();
            }
            return caption;
        }

        public static string[] Row(int n)
        {
            return Window.dataGridView.Rows[n].Cells.Cast<DataGridViewCell>().Select(cell => (string)cell.Value).ToArray();
        }
    }
}
