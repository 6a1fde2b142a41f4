/*
 * Talks to a measuring device over a serial port and shows its stored resistance records in the
 * main form's grid. Received bytes go into the shared RxData buffer. Serial_Flag passes that
 * buffer back and forth: port_DataReceived only fills it while the flag is 0, and Serial_Process
 * only parses it while the flag is 1. Serial_Connect runs repeatedly from a timer. It walks the
 * list of openable ports that CheckPort fills, sends handshake frames, and moves to the next port
 * when replies stop. During an upload, each parsed record is converted by Get_ConvRes, stored in
 * readdata, shown in the grid, and followed by a request for the next record number.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Diagnostics.Tracing;
using System.Drawing;

namespace VELRATO
{
    class Serial
    {
        /// <summary>
        /// Each row holds one uploaded record, filled in readindex order. Columns: 0 raw
        /// resistance, 1 raw temperature in tenths of a degree, 2 material index, 3 gear index, 4
        /// unit index, 5 status (1 shown as OL, 2 shown with a &lt; prefix), 6 mode (1 shown as
        /// manual), 7 value from Get_ConvRes. At most 800 records are accepted.
        /// </summary>
        public static int[,] readdata = new int[800, 8];
        /// <summary>
        /// One-based number of the next record to request. The number of filled rows in readdata is
        /// readindex - 1, and Sheet uses the same count when exporting.
        /// </summary>
        public static int readindex = 1;
        public static Byte Serial_Flag = 0;
        public static Byte[] RxData = new Byte[256];
        /// <summary>
        /// Handshake frames sent without a reply since the last reply. Serial_Connect gives up on
        /// the port once this exceeds 10.
        /// </summary>
        public static Byte WS_NumFlag = 0;
        /// <summary>
        /// 1 while a record upload runs. In that state Serial_Connect resends the current upload
        /// request each tick and skips the handshake timeout, and Serial_Process accepts 0x81
        /// frames.
        /// </summary>
        public static Byte Upload_Flag = 0;
        /// <summary>
        /// Handshake state: 1 means waiting for a reply, 2 means a reply arrived since the last
        /// Serial_Connect tick, 0 means timed out.
        /// </summary>
        public static Byte HandShake_Flag = 0;
        /// <summary>
        /// Set to 1 by a handshake reply. While it is 0, every Serial_Connect call closes the port
        /// and tries the next listed one.
        /// </summary>
        public static Byte Connect_Flag = 0;
        /// <summary>
        /// Index into SerialBox.Items of the next port to try.
        /// </summary>
        public static Byte Connect_num = 0;
        /// <summary>
        /// Bytes stored in RxData. It stops at 255, so reads at RxSaveNumber and one past it stay
        /// inside the 256-byte buffer.
        /// </summary>
        public static int RxSaveNumber = 0;
        /// <summary>
        /// 1 selects the Chinese strings; any other value selects the English ones.
        /// </summary>
        public static Byte Language=0;
        public static Byte[] CMD_HandShake = { 0x80, 0xf0 };
        /// <summary>
        /// Payloads for Send_data, which adds the header, length and CRC. CMD_Upload bytes 1 and 2
        /// hold the requested record number big-endian and are rewritten as records arrive.
        /// </summary>
        public static Byte[] CMD_Upload = { 0x81, 0x00, 0x01 };
        public static string[] Show_Unit = { "uΩ", "mΩ", "Ω", "KΩ" };
        /// <summary>
        /// Show_Gear and Show_Gear1 differ only at index 0. So the current column, which always
        /// reads Show_Gear, does not depend on Language.
        /// </summary>
        public static string[] Show_Gear = { "自动", "20A", "10A", "5A","1A", "0.1A", "10mA", "1mA" };
        public static string[] Show_Gear1 = { "AUTO", "20A", "10A", "5A", "1A", "0.1A", "10mA", "1mA" };
        /// <summary>
        /// Indexed by gear. Point gives the power of ten the raw value is divided by, and Pointstr
        /// gives the matching format, so the two must stay in step. For example, gear 1 turns raw
        /// 12345 into 12.345.
        /// </summary>
        public static Byte[] Point = { 1, 3, 2, 1, 3, 2, 1, 3, 2, 1};
        public static string[] Pointstr = { "F1", "F3", "F2", "F1", "F3", "F2", "F1", "F3", "F2", "F1"};
        /// <summary>
        /// Indexed by record column 2. Get_ConvRes receives the same index as WinMat.
        /// </summary>
        public static string[] Show_Material = { "铜", "铝", "铁", "金" ,"银" };
        public static string[] Show_Material1 = { "Cu", "Al", "Fe", "Au", "Ag" };
        /// <summary>
        /// Per-gear limit: a raw resistance above max[gear] is shown as OL. The display code reads
        /// min[0] as the converted value for below-range records.
        /// </summary>
        public static int[] max = { 10200, 10200, 10200, 10200, 10200, 10200, 10200, 10200, 10200, 10200 };
        public static int[] min = { 00000, 00970, 00970, 00970, 00970, 00970, 00970, 00930, 00930, 00870 };
        /// <summary>
        /// Copies each byte the port reports as available into RxData, then sets Serial_Flag so
        /// Serial_Process handles them. While the flag is 1 nothing is read, and the bytes wait in
        /// the port. Once RxData holds 255 bytes, the rest are left unread. If reading throws, the
        /// flag stays 0 and the bytes kept so far are parsed together with the next batch.
        /// </summary>
        public static void port_DataReceived()
        {
            if (Serial_Flag == 0)
            {
                try
                {
                    int num=FromShow.m_FromShow.serialPort.BytesToRead;
                    while(num--!=0)
                    {
                        if(RxSaveNumber<255)
                            RxData[RxSaveNumber++] = (Byte)FromShow.m_FromShow.serialPort.ReadByte();
                    }
                    Serial_Flag = 1;
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// Adds to SerialBox each system port that can be opened and closed at this moment,
        /// skipping ports whose Open throws, then selects the first one added. It appends without
        /// clearing, so Serial_Connect clears the list before calling it.
        /// </summary>
        public static void  CheckPort()
        {
            Boolean flag = false;
            string[] gs_PortName = SerialPort.GetPortNames();
            if (gs_PortName == null)
            {
                flag = false;
            }
            else
            {
                foreach (string gstring in gs_PortName)
                {
                    bool OpenFlag = false;
                    try
                    {
                        SerialPort sPort = new SerialPort(gstring);
                        sPort.Open();
                        sPort.Close();
                        OpenFlag = true;
                    }
                    catch
                    {
                        OpenFlag = false;
                    }
                    if (OpenFlag == true)
                    {
                        FromShow.m_FromShow.SerialBox.Items.Add(gstring);
                        flag = true;
                    }
                }

            }
            if (flag == true)
            {
                FromShow.m_FromShow.SerialBox.SelectedIndex = 0;
            }



        }
        /// <summary>
        /// Scales res_num from temperature TesTem to temperature ConTem. ConTem is a byte in which
        /// values above 150 stand for negatives (246 means -10). Materials 0 and 1 use the ratio (K
        /// + ConTem) / (K + TesTem), with K of 235 or 225. Other materials use res_num * (1 + a *
        /// (ConTem - TesTem)), with a taken from ConArr. The result is truncated to int.
        /// </summary>
        public static int Get_ConvRes(Int16 TesTem,Int16 ConTem,Byte WinMat,int  res_num)
        {
            double Coef,res;
            double calres,num;
            double[] ConArr = { 0.00429, 0.00651, 0.00324, 0.0038, 0.00393 };
            if (WinMat <= 1)
            {
                if (WinMat == 0)
                {
                    calres = res_num;
                    // Example: res_num 1000, TesTem 25, ConTem 20 gives 1000 * 255 / 260 = 980.7,
                    // returned as 980. ConTem 246 gives Coef 235 - 10 = 225.
                    if (ConTem > 150)
                        Coef = 235 - (256 - ConTem);
                    else
                        Coef = 235 + ConTem;
                    res = (235 + TesTem);
                    res = calres * Coef / res;
                }
                else
                {
                    calres = res_num;
                    if (ConTem > 150)
                        Coef = 225 - (256 - ConTem);
                    else
                        Coef = 225 + ConTem;
                    res = (225 + TesTem);
                    res = calres * Coef / res;
                }

            }
            else
            {
                // WinMat 2, 3 and 4 pick ConArr[1] to ConArr[3]; any value from 5 up picks
                // ConArr[4].
                switch (WinMat)
                {
                    case 1: Coef = ConArr[0]; break;
                    case 2: Coef = ConArr[1]; break;
                    case 3: Coef = ConArr[2]; break;
                    case 4: Coef = ConArr[3]; break;
                    default: Coef = ConArr[4]; break;
                }
                res = res_num;
                num = TesTem;
                if (ConTem > 150)
                    num = ConTem - 256 - num;
                else
                    num = ConTem - num;
                // Example: WinMat 2, res_num 1000, TesTem 30, ConTem 20 gives num = -10 and factor
                // 1 - 0.0651 = 0.9349, so the result is 934.
                num = num * Coef+1;
                res *= num;
            }
            return (int)res;
        }
        /// <summary>
        /// Parses the frames in RxData after port_DataReceived sets Serial_Flag, then empties the
        /// buffer and hands it back. A frame is 0xFE 0xEF, a length byte L, then L bytes whose last
        /// two are a big-endian CRC of the first L - 2. Bytes of a frame that has not fully arrived
        /// are dropped with the rest of the buffer. With 5 or fewer bytes, nothing is parsed.
        /// </summary>
        public static void Serial_Process()
        {
            if (Serial_Flag == 1)
            {
                int i=0;
                while (i < RxSaveNumber&&RxSaveNumber>5)
                {

                    // L must be at least 2 so the CRC fits, and the whole frame must lie within
                    // the stored bytes. Otherwise scanning moves on by one byte.
                    if (RxData[i ] == 0xfe && RxData[i + 1] == 0xef && i + 2 < RxSaveNumber && RxData[i + 2] >= 2 && i + 3 + RxData[i + 2] <= RxSaveNumber)
                    {
                        // The CRC is taken over the payload starting at i + 3 and compared with
                        // the big-endian trailer at i + 3 + len - 2, both measured from the
                        // frame's start.
                        if (Crc16.CRC_16(RxData, RxData[i+2] - 2, i + 3) == (((RxData[i + 3 + RxData[i + 2] - 2]) << 8) | RxData[i + 3 + RxData[i + 2] - 1]))
                        {
                            // 0x80 is the handshake reply. State 2 makes the next Serial_Connect
                            // tick reset the miss count. The status text changes only if it still
                            // shows the connecting message.
                            if (RxData[i + 3] == 0x80)
                            {
                                HandShake_Flag = 2;
                                Connect_Flag = 1;
                                if (Language == 1)
                                {
                                    if (FromShow.m_FromShow.serial_state.Text == "正在连接。。。")
                                        FromShow.m_FromShow.serial_state.Text = "连接成功！";
                                }
                                else
                                {
                                    if (FromShow.m_FromShow.serial_state.Text == "Connecting")
                                        FromShow.m_FromShow.serial_state.Text = "Connected";
                                }
                                FromShow.m_FromShow.Connect.Image = WELRABEX.Properties.Resources.LED6;
                            }
                            else if (RxData[i + 3] == 0x81&& Upload_Flag==1)
                            {
                                // Sub-code 0x01 carries one stored record; any other sub-code ends
                                // the upload.
                                if (RxData[i + 4] == 0x01)
                                {
                                    // A record is taken only if it echoes the record number just
                                    // requested, is long enough to hold bytes up to i + 16, fits
                                    // in readdata, and has table indexes in range. Otherwise no
                                    // next request is sent, and Serial_Connect's resend of the
                                    // same request retries it.
                                    if (CMD_Upload[1] == RxData[i + 5] && CMD_Upload[2] == RxData[i + 6]
                                        && RxData[i + 2] >= 14
                                        && readindex >= 1 && readindex <= readdata.GetLength(0)
                                        && RxData[i + 11] < Show_Material.Length && RxData[i + 11] < Show_Material1.Length
                                        && RxData[i + 12] < Point.Length && RxData[i + 12] < Pointstr.Length && RxData[i + 12] < max.Length
                                        && RxData[i + 13] < Show_Unit.Length)
                                    {
                                        // Resistance and temperature each arrive big-endian in two
                                        // bytes.
                                        readdata[readindex - 1, 0] = (RxData[i + 7] << 8);
                                        readdata[readindex - 1, 0] += RxData[i + 8] ;
                                        readdata[readindex - 1, 1] = (RxData[i + 9] << 8);
                                        readdata[readindex - 1, 1] += RxData[i + 10];
                                        readdata[readindex - 1, 2] = (RxData[i + 11]);
                                        readdata[readindex - 1, 3] = (RxData[i + 12]);
                                        readdata[readindex - 1, 4] = (RxData[i + 13]);
                                        readdata[readindex-1, 5] = (RxData[i + 14]);
                                        readdata[readindex - 1, 6] = (RxData[i + 15]);
                                        // The raw temperature is cast to Int16 to read it as
                                        // signed, then divided by 10 to get whole degrees. For
                                        // example, 0xFF9C is -100, so TesTem is -10. Byte i + 16
                                        // is the target temperature passed as ConTem.
                                        readdata[readindex - 1, 7] = Get_ConvRes((Int16)((Int16)readdata[readindex - 1, 1] / 10), RxData[i + 16], RxData[i + 11], readdata[readindex - 1, 0]);
                                        int n = FromShow.m_FromShow.dataGridView.Rows.Add();
                                        FromShow.m_FromShow.dataGridView.Rows[n].Cells[0].Value = readindex.ToString();
                                        // Status 1, or a raw value above the gear's max, shows OL
                                        // in both value columns. Status 2 prefixes the reading
                                        // with < and shows min[0] as the converted value. A raw
                                        // temperature of exactly 20000 shows OL for the converted
                                        // value and for the temperature.
                                        if (readdata[readindex - 1, 5] == 1 || readdata[readindex - 1, 0] > max[readdata[readindex - 1, 3]])
                                        {
                                            FromShow.m_FromShow.dataGridView.Rows[n].Cells[1].Value = "OL";
                                            FromShow.m_FromShow.dataGridView.Rows[n].Cells[2].Value = "OL";
                                        }
                                        else if (readdata[readindex - 1, 5] == 2)
                                        {
                                            FromShow.m_FromShow.dataGridView.Rows[n].Cells[1].Value = "<" + ((float)readdata[readindex - 1, 0] / Math.Pow(10, Point[readdata[readindex - 1, 3]])).ToString(Pointstr[readdata[readindex - 1, 3]]) + Show_Unit[readdata[readindex - 1, 4]];
                                            if (readdata[readindex - 1, 1] != 20000)
                                                FromShow.m_FromShow.dataGridView.Rows[n].Cells[2].Value = ((float)min[0] / Math.Pow(10, Point[readdata[readindex - 1, 3]])).ToString(Pointstr[readdata[readindex - 1, 3]]) + Show_Unit[readdata[readindex - 1, 4]];
                                            else
                                                FromShow.m_FromShow.dataGridView.Rows[n].Cells[2].Value = "OL";
                                        }
                                        else
                                        {

                                            // Example: raw 12345 in gear 1 with unit 1 is shown as
                                            // 12.345mΩ.
                                            FromShow.m_FromShow.dataGridView.Rows[n].Cells[1].Value = ((float)readdata[readindex - 1, 0] / Math.Pow(10, Point[readdata[readindex - 1, 3]])).ToString(Pointstr[readdata[readindex - 1, 3]]) + Show_Unit[readdata[readindex - 1, 4]];
                                            if (readdata[readindex - 1, 1] != 20000)
                                                FromShow.m_FromShow.dataGridView.Rows[n].Cells[2].Value = ((float)readdata[readindex - 1, 7] / Math.Pow(10, Point[readdata[readindex - 1, 3]])).ToString(Pointstr[readdata[readindex - 1, 3]]) + Show_Unit[readdata[readindex - 1, 4]];
                                            else
                                                FromShow.m_FromShow.dataGridView.Rows[n].Cells[2].Value = "OL";
                                        }
                                        if (readdata[readindex - 1, 6] == 1)
                                        {
                                            if (Language == 1)
                                                FromShow.m_FromShow.dataGridView.Rows[n].Cells[3].Value = "手动";
                                            else
                                                FromShow.m_FromShow.dataGridView.Rows[n].Cells[3].Value = "Manual";
                                        }
                                        else
                                        {
                                            if (Language == 1)
                                                FromShow.m_FromShow.dataGridView.Rows[n].Cells[3].Value = Show_Gear[0];
                                            else
                                                FromShow.m_FromShow.dataGridView.Rows[n].Cells[3].Value = Show_Gear1[0];
                                        }
                                        // Gears 0 and 1 both show 20A, and gears 8 and 9 show 1mA;
                                        // gears 2 to 7 index Show_Gear directly.
                                        if (readdata[readindex - 1, 3] <= 1)
                                            FromShow.m_FromShow.dataGridView.Rows[n].Cells[4].Value = Show_Gear[1];
                                        else if (readdata[readindex - 1, 3] >= 8)
                                            FromShow.m_FromShow.dataGridView.Rows[n].Cells[4].Value = Show_Gear[7];
                                        else
                                            FromShow.m_FromShow.dataGridView.Rows[n].Cells[4].Value = Show_Gear[readdata[readindex - 1, 3]];

                                        if (Language == 1)
                                            FromShow.m_FromShow.dataGridView.Rows[n].Cells[5].Value = Show_Material[readdata[readindex - 1, 2]];
                                        else
                                            FromShow.m_FromShow.dataGridView.Rows[n].Cells[5].Value = Show_Material1[readdata[readindex - 1, 2]];

                                        if (readdata[readindex - 1, 1] != 20000)
                                            FromShow.m_FromShow.dataGridView.Rows[n].Cells[6].Value = ((Int16)readdata[readindex - 1, 1] / Math.Pow(10, Point[0])).ToString(Pointstr[0]) + "℃";
                                        else
                                            FromShow.m_FromShow.dataGridView.Rows[n].Cells[6].Value = "OL";
                                        FromShow.m_FromShow.dataGridView.FirstDisplayedScrollingRowIndex = n;
                                        // Advance to the next record and request it. For example,
                                        // readindex 257 is sent as the bytes 0x01 0x01.
                                        readindex++;
                                        CMD_Upload[1] = (Byte)((readindex >> 8)&0xff);
                                        CMD_Upload[2] = (Byte)(readindex&0xff);
                                        Send_data(CMD_Upload, 3);
                                    }
                                }
                                else
                                {
                                    // End of upload: reset the request to record 1 for the next
                                    // upload. readindex is left as is, so a readindex of 1 here
                                    // means no record arrived.
                                    Upload_Flag = 0;
                                    CMD_Upload[1] = 0;
                                    CMD_Upload[2] = 1;
                                    if (Language == 1)
                                    {
                                        if (readindex == 1)
                                            MessageBox.Show("设备暂无储存数据！", "提示");
                                        else
                                            MessageBox.Show("获取数据完毕！", "提示");
                                    }
                                    else
                                    {
                                        if (readindex == 1)
                                            MessageBox.Show("No data stored on the device!", "Hint");
                                        else
                                            MessageBox.Show("Data fetching done!", "Hint");
                                    }
                                }
                                
                            } 
                            // Skip the whole frame: header, length byte and the L bytes after it.
                            i += RxData[i+2]+3;
                        }
                        else
                            i++;

                    }
                    else
                    {
                        i++;
                    }
                }

                RxSaveNumber = 0;
                Serial_Flag = 0;
                // Zeroing RxData also clears stale bytes that the header check can read just past
                // RxSaveNumber.
                Array.Clear(RxData, 0, RxData.Length);
            }
        }
        /// <summary>
        /// Wraps len payload bytes in the frame format Serial_Process reads: 0xFE 0xEF, len + 2,
        /// the payload, then the big-endian CRC of the payload. It writes len + 5 bytes. The
        /// 15-byte buffer limits len to 10. Write errors are ignored, so a failed send only shows
        /// up as missing replies.
        /// </summary>
        public static void Send_data(Byte[] str,Byte len)
        {
            Byte[] data = new Byte[15];
            int crc = 0;
            data[0] = 0xfe;
            data[1] = 0xef;
            data[2] = (Byte)(len + 2);
            for (Byte i = 0; i < len; i++)
                data[i + 3] = str[i];
            crc = Crc16.CRC_16(str, len, 0);
            data[3 + len] = (Byte)((crc >> 8));
            data[4 + len] = (Byte)(crc);
            try
            {
                FromShow.m_FromShow.serialPort.Write(data, 0, len + 5);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Runs once per connect-timer tick. While uploading, it resends the current record
        /// request. Otherwise, a reply seen since the last tick resets the miss count, and each
        /// tick sends another handshake. After 11 unanswered sends, the next tick marks the link
        /// down. While the link is down, each call closes the port and opens the next listed port
        /// at 115200 baud with a fresh handshake. The reply must therefore be parsed before the
        /// following tick, or that port is dropped too.
        /// </summary>
        public static void Serial_Connect()
        {
            if (Upload_Flag == 1)
            {
                Send_data(CMD_Upload, 3);
            }
            if (HandShake_Flag == 2 && Upload_Flag == 0)
            {
                HandShake_Flag = 1;
                WS_NumFlag = 0;
            }
            if (HandShake_Flag == 1 && Upload_Flag == 0)
            {
                if (WS_NumFlag > 10)
                {
                    HandShake_Flag = 0;
                    WS_NumFlag = 0;
                }
                else
                {
                    Send_data(CMD_HandShake, 2);
                    WS_NumFlag++;
                }
                // True only on the tick the timeout fires. Connect_Flag 0 then leads into the port
                // switch below in the same call.
                if (HandShake_Flag == 0 && Upload_Flag == 0)
                {
                    if (Language == 1)
                        FromShow.m_FromShow.serial_state.Text = "正在连接。。。";
                    else
                        FromShow.m_FromShow.serial_state.Text = "Connecting";
                    FromShow.m_FromShow.Connect.Image = WELRABEX.Properties.Resources.LED5;
                    Connect_Flag = 0;
                }
            }
            if (Connect_Flag == 0)
            {
                ComboBox.ObjectCollection PortList = FromShow.m_FromShow.SerialBox.Items;

                try
                {
                    FromShow.m_FromShow.serialPort.Close();
                }
                catch
                {

                }
                // Connect_num advances even when opening fails, so the next tick tries the
                // following port.
                if (Connect_num < PortList.Count)
                {
                    try
                    {
                        HandShake_Flag = 1;
                        FromShow.m_FromShow.SerialBox.Text = PortList[Connect_num].ToString();
                        FromShow.m_FromShow.serialPort.PortName = FromShow.m_FromShow.SerialBox.Text;
                        FromShow.m_FromShow.serialPort.BaudRate = 115200;
                        FromShow.m_FromShow.serialPort.Open();
                        if (Language == 1)
                            FromShow.m_FromShow.serial_state.Text = "正在连接。。。";
                        else
                            FromShow.m_FromShow.serial_state.Text = "Connecting";
                        FromShow.m_FromShow.Connect.Image = WELRABEX.Properties.Resources.LED5;
                        Send_data(CMD_HandShake, 2);

                    }
                    catch
                    {
                    }
                    Connect_num++;

                }
                else
                {
                    // All listed ports have been tried, so the list is rebuilt to include ports
                    // that appeared or became free. The next tick starts again at index 0.
                    Connect_num = 0;
                    FromShow.m_FromShow.SerialBox.Items.Clear();
                    CheckPort();

                }
            }
        }
    }
}
