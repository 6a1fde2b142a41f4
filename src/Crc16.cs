using System;

namespace VELRATO
{
    /// <summary>
    /// CRC-16/MODBUS (initial value 0xFFFF, reflected polynomial 0xA001) of the meter's frames.
    /// </summary>
    class Crc16
    {
        /// <summary>
        /// Returns the CRC of len bytes of data from start; the frames carry it high byte first.
        /// </summary>
        public static int CRC_16(Byte[] data, int len, int start)
        {
            int crc = 0xffff;
            for (int i = start; i < start + len; i++)
            {
                crc ^= data[i];
                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 1) != 0)
                        crc = (crc >> 1) ^ 0xa001;
                    else
                        crc >>= 1;
                }
            }
            return crc;
        }
    }
}
