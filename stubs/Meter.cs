// Stand-in for the resistance meter, a device these machines lack. It plays the meter on its side
// of a pseudo-terminal pair: it answers handshakes, and upload requests with the readings of a
// text file, one reading a line: raw resistance, temperature in tenths of a degree (20000 for
// none), material, range, unit, over/under flag, manual flag, reference temperature.
// Usage: mono meter.exe PTY READINGS
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VELRATO
{
    static class Meter
    {
        static void Main(string[] args)
        {
            List<int[]> readings = File.ReadAllLines(args[1]).Where(line => line.Trim() != "")
                .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray()).ToList();
            using (FileStream port = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
            {
                List<Byte> rx = new List<Byte>();
                Byte[] buffer = new Byte[256];
                int n;
                while ((n = port.Read(buffer, 0, buffer.Length)) > 0)
                {
                    rx.AddRange(buffer.Take(n));
                    // Frames FE EF len payload crc-high crc-low, len counting payload and CRC.
                    while (rx.Count >= 3)
                    {
                        if (rx[0] != 0xfe || rx[1] != 0xef || rx[2] < 2)
                        {
                            rx.RemoveAt(0);
                            continue;
                        }
                        int len = rx[2];
                        if (rx.Count < 3 + len)
                            break;
                        Byte[] payload = rx.Skip(3).Take(len - 2).ToArray();
                        bool valid = Crc16.CRC_16(payload, payload.Length, 0) == (rx[1 + len] << 8 | rx[2 + len]);
                        rx.RemoveRange(0, 3 + len);
                        if (valid)
                            Answer(port, payload, readings);
                    }
                }
            }
        }

        static void Answer(Stream port, Byte[] payload, List<int[]> readings)
        {
            if (payload.Length >= 1 && payload[0] == 0x80)
                Send(port, payload);
            else if (payload.Length >= 3 && payload[0] == 0x81)
            {
                int number = payload[1] << 8 | payload[2];
                if (number >= 1 && number <= readings.Count)
                {
                    int[] r = readings[number - 1];
                    Send(port, new Byte[] { 0x81, 0x01, payload[1], payload[2], (Byte)(r[0] >> 8), (Byte)r[0], (Byte)(r[1] >> 8), (Byte)r[1],
                        (Byte)r[2], (Byte)r[3], (Byte)r[4], (Byte)r[5], (Byte)r[6], (Byte)r[7] });
                }
                else
                    Send(port, new Byte[] { 0x81, 0x00 });
            }
        }

        static void Send(Stream port, Byte[] payload)
        {
            int crc = Crc16.CRC_16(payload, payload.Length, 0);
            Byte[] frame = new Byte[] { 0xfe, 0xef, (Byte)(payload.Length + 2) }.Concat(payload)
                .Concat(new Byte[] { (Byte)(crc >> 8), (Byte)crc }).ToArray();
            port.Write(frame, 0, frame.Length);
            port.Flush();
        }
    }
}
