namespace VELRATO
{
    partial class FromShow
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.serialPort = new System.IO.Ports.SerialPort(this.components);
            this.SerialBox = new System.Windows.Forms.ComboBox();
            this.Connect = new System.Windows.Forms.PictureBox();
            this.serial_state = new System.Windows.Forms.Label();
            this.Download = new System.Windows.Forms.Button();
            this.Save = new System.Windows.Forms.Button();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.Group = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.R_Data = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tR_Data = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Mode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Test_Gear = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Test_material = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Temperature = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ConnectTimer = new System.Windows.Forms.Timer(this.components);
            this.RxTimer = new System.Windows.Forms.Timer(this.components);
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.Connect)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // SerialBox
            // 
            this.SerialBox.Location = new System.Drawing.Point(12, 12);
            this.SerialBox.Name = "SerialBox";
            this.SerialBox.Size = new System.Drawing.Size(140, 21);
            this.SerialBox.TabIndex = 0;
            // 
            // Connect
            // 
            this.Connect.Location = new System.Drawing.Point(162, 12);
            this.Connect.Name = "Connect";
            this.Connect.Size = new System.Drawing.Size(21, 21);
            this.Connect.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.Connect.TabIndex = 1;
            this.Connect.TabStop = false;
            // 
            // serial_state
            // 
            this.serial_state.Location = new System.Drawing.Point(190, 15);
            this.serial_state.Name = "serial_state";
            this.serial_state.Size = new System.Drawing.Size(120, 18);
            this.serial_state.TabIndex = 2;
            this.serial_state.Text = "Connecting";
            // 
            // Download
            // 
            this.Download.Location = new System.Drawing.Point(320, 10);
            this.Download.Name = "Download";
            this.Download.Size = new System.Drawing.Size(100, 25);
            this.Download.TabIndex = 3;
            this.Download.Text = "Download";
            this.Download.Click += new System.EventHandler(this.Download_Click);
            // 
            // Save
            // 
            this.Save.Location = new System.Drawing.Point(430, 10);
            this.Save.Name = "Save";
            this.Save.Size = new System.Drawing.Size(100, 25);
            this.Save.TabIndex = 4;
            this.Save.Text = "Save";
            this.Save.Click += new System.EventHandler(this.Save_Click);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Group,
            this.R_Data,
            this.tR_Data,
            this.Mode,
            this.Test_Gear,
            this.Test_material,
            this.Temperature});
            this.dataGridView.Location = new System.Drawing.Point(12, 45);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.Size = new System.Drawing.Size(760, 400);
            this.dataGridView.TabIndex = 5;
            // 
            // Group
            // 
            this.Group.HeaderText = "Group";
            this.Group.Name = "Group";
            // 
            // R_Data
            // 
            this.R_Data.HeaderText = "R_Data";
            this.R_Data.Name = "R_Data";
            // 
            // tR_Data
            // 
            this.tR_Data.HeaderText = "tR_Data";
            this.tR_Data.Name = "tR_Data";
            // 
            // Mode
            // 
            this.Mode.HeaderText = "Mode";
            this.Mode.Name = "Mode";
            // 
            // Test_Gear
            // 
            this.Test_Gear.HeaderText = "Test Gear";
            this.Test_Gear.Name = "Test_Gear";
            // 
            // Test_material
            // 
            this.Test_material.HeaderText = "Test material";
            this.Test_material.Name = "Test_material";
            // 
            // Temperature
            // 
            this.Temperature.HeaderText = "Temperature";
            this.Temperature.Name = "Temperature";
            // 
            // ConnectTimer
            // 
            this.ConnectTimer.Interval = 500;
            this.ConnectTimer.Tick += new System.EventHandler(this.ConnectTimer_Tick);
            // 
            // RxTimer
            // 
            this.RxTimer.Interval = 20;
            this.RxTimer.Tick += new System.EventHandler(this.RxTimer_Tick);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "*.xls|*.xls";
            // 
            // FromShow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 457);
            this.Controls.Add(this.SerialBox);
            this.Controls.Add(this.Connect);
            this.Controls.Add(this.serial_state);
            this.Controls.Add(this.Download);
            this.Controls.Add(this.Save);
            this.Controls.Add(this.dataGridView);
            this.Name = "FromShow";
            this.Text = "Resistance meter";
            this.Load += new System.EventHandler(this.FromShow_Load);
            ((System.ComponentModel.ISupportInitialize)(this.Connect)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public System.IO.Ports.SerialPort serialPort;
        public System.Windows.Forms.ComboBox SerialBox;
        public System.Windows.Forms.PictureBox Connect;
        public System.Windows.Forms.Label serial_state;
        private System.Windows.Forms.Button Download;
        private System.Windows.Forms.Button Save;
        public System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn Group;
        private System.Windows.Forms.DataGridViewTextBoxColumn R_Data;
        private System.Windows.Forms.DataGridViewTextBoxColumn tR_Data;
        private System.Windows.Forms.DataGridViewTextBoxColumn Mode;
        private System.Windows.Forms.DataGridViewTextBoxColumn Test_Gear;
        private System.Windows.Forms.DataGridViewTextBoxColumn Test_material;
        private System.Windows.Forms.DataGridViewTextBoxColumn Temperature;
        private System.Windows.Forms.Timer ConnectTimer;
        private System.Windows.Forms.Timer RxTimer;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
    }
}
