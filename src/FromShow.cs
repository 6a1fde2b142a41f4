using System;
using System.IO;
using System.Windows.Forms;

namespace VELRATO
{
    public partial class FromShow : Form
    {
        /// <summary>
        /// The running window; Serial reaches the port and the controls through it.
        /// </summary>
        public static FromShow m_FromShow;

        public FromShow()
        {
            InitializeComponent();
            m_FromShow = this;
            // The captions follow Serial.Language; the headers use the words of the saved sheet.
            if (Serial.Language == 1)
            {
                Group.HeaderText = "序号";
                R_Data.HeaderText = "电阻值";
                tR_Data.HeaderText = "换算电阻";
                Mode.HeaderText = "测试模式";
                Test_Gear.HeaderText = "测试电流";
                Test_material.HeaderText = "测试材料";
                Temperature.HeaderText = "测试温度";
                Download.Text = "读取数据";
                Save.Text = "保存数据";
                serial_state.Text = "正在连接。。。";
            }
            Connect.Image = WELRABEX.Properties.Resources.LED5;
        }

        private void FromShow_Load(object sender, EventArgs e)
        {
            Serial.CheckPort();
            ConnectTimer.Start();
            RxTimer.Start();
        }

        private void ConnectTimer_Tick(object sender, EventArgs e)
        {
            Timer.ConnectTimer_Tick();
        }

        /// <summary>
        /// Mono never raises SerialPort.DataReceived, so this tick is the one reader of the port.
        /// </summary>
        private void RxTimer_Tick(object sender, EventArgs e)
        {
            Serial.port_DataReceived();
            Timer.RxTimer_Tick();
        }

        /// <summary>
        /// Starts a download from reading 1 into an emptied grid; the connect tick sends the requests.
        /// </summary>
        private void Download_Click(object sender, EventArgs e)
        {
            if (Serial.Connect_Flag == 1)
            {
                Serial.readindex = 1;
                dataGridView.Rows.Clear();
                Serial.Upload_Flag = 1;
            }
        }

        private void Save_Click(object sender, EventArgs e)
        {
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // A file that can't be written is reported, not left to close the window.
                try
                {
                    new Sheet().Save_SheetData(saveFileDialog.FileName);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    MessageBox.Show(ex.Message, Serial.Language == 1 ? "提示" : "Hint");
                }
            }
        }
    }
}
