/*
 * Exports the records in Serial.readdata to an .xls workbook using NPOI's HSSF classes.
 * Save_SheetData creates the file with one sheet and writes a header row. Save_Data then writes
 * one row per record, with the same text the grid shows. Each row goes through addExcelData, which
 * reopens the file, adds the row in the first empty row and writes the workbook back, so the file
 * is read and rewritten once per row.
 */
using NPOI;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace VELRATO
{
    class Sheet
    {
        public string[] GetDataText = new string[] { "", "" };
        /// <summary>
        /// Adds a sheet with an empty first row. Save_SheetData writes the workbook to disk before
        /// any row is appended.
        /// </summary>
        public ISheet createSheet(HSSFWorkbook workBook, string sheetName)
        {
            ISheet sheet = workBook.CreateSheet(sheetName);
            sheet.CreateRow(0);
            return sheet;
        }
        /// <summary>
        /// Writes rows for records 1 to readindex - 1. Each row is built in opendata, with keys 0
        /// to 6 as column numbers. The dictionary must be empty on entry and is cleared after each
        /// row, because Add throws on a key that is already present. Formatting matches
        /// Serial_Process: OL for overload or a raw temperature of 20000, &lt; for below-range
        /// readings, and values scaled by Point and Pointstr for the record's gear.
        /// </summary>
        public void Save_Data( IDictionary<int, string> opendata, string path)
        {
            for (int i = 0; i < Serial.readindex - 1; i++)
            {
                opendata.Add(0, (i + 1).ToString());
                if (Serial.readdata[i, 5] == 1 || Serial.readdata[i, 0] > Serial.max[Serial.readdata[i, 3]])
                {
                    opendata.Add(1, "OL");
                    opendata.Add(2, "OL");
                }
                else if (Serial.readdata[i, 5] == 2)
                {
                    opendata.Add(1, "<" + ((float)Serial.readdata[i, 0] / Math.Pow(10, Serial.Point[Serial.readdata[i, 3]])).ToString(Serial.Pointstr[Serial.readdata[i, 3]]) + Serial.Show_Unit[Serial.readdata[i, 4]]);
                    if (Serial.readdata[i, 1] != 20000)
                        opendata.Add(2, ((float)Serial.min[0] / Math.Pow(10, Serial.Point[Serial.readdata[i, 3]])).ToString(Serial.Pointstr[Serial.readdata[i, 3]]) + Serial.Show_Unit[Serial.readdata[i, 4]]);
                    else
                        opendata.Add(2,"OL");
                    }
                else
                {
                    opendata.Add(1, ((float)Serial.readdata[i, 0] / Math.Pow(10, Serial.Point[Serial.readdata[i, 3]])).ToString(Serial.Pointstr[Serial.readdata[i, 3]]) + Serial.Show_Unit[Serial.readdata[i, 4]]);
                    if (Serial.readdata[i, 1] != 20000)
                        opendata.Add(2, ((float)Serial.readdata[i, 7] / Math.Pow(10, Serial.Point[Serial.readdata[i, 3]])).ToString(Serial.Pointstr[Serial.readdata[i, 3]]) + Serial.Show_Unit[Serial.readdata[i, 4]]);
                    else
                        opendata.Add(2, "OL");
                }
                if (Serial.readdata[i, 6] == 1)
                {
                    if(Serial.Language==1)
                        opendata.Add(3, "手动");
                    else
                        opendata.Add(3, "Manual");
                }
                else
                {
                    if (Serial.Language == 1)
                        opendata.Add(3, Serial.Show_Gear[0]);
                    else
                        opendata.Add(3, Serial.Show_Gear1[0]);
                }
                if (Serial.readdata[i, 3] <= 1)
                    opendata.Add(4, Serial.Show_Gear[1]);
                else if (Serial.readdata[i, 3] >= 8)
                    opendata.Add(4, Serial.Show_Gear[7]);
                else
                    opendata.Add(4, Serial.Show_Gear[Serial.readdata[i, 3]]);

                if (Serial.Language == 1)
                    opendata.Add(5, Serial.Show_Material[Serial.readdata[i, 2]]);
                else
                    opendata.Add(5, Serial.Show_Material1[Serial.readdata[i, 2]]);

                if (Serial.readdata[i, 1] != 20000)
                    opendata.Add(6, ((Int16)(Serial.readdata[i, 1]) / Math.Pow(10, Serial.Point[0])).ToString(Serial.Pointstr[0])+"℃");
                else
                    opendata.Add(6, "OL");
                // addExcelData places each row in the first empty row, so rows keep record order.
                addExcelData(path, 1, 0, opendata);
                opendata.Clear();
            }
            // The message appears only after the last row; an exception from addExcelData leaves
            // Save_Data before reaching it.
            if (Serial.Language == 1)
                MessageBox.Show("保存成功！", "提示");
            else
                MessageBox.Show("Save successfully!", "Hint");

        }
        /// <summary>
        /// Creates or overwrites the file at path, then writes the header in the language set by
        /// Serial.Language, followed by all records.
        /// </summary>
        public void Save_SheetData(string path)
        {
            IDictionary<int, string> opendata = new Dictionary<int, string>();
            HSSFWorkbook workBook = new HSSFWorkbook();
            if (Serial.Language == 1)
                createSheet(workBook, "电阻");
            else
                createSheet(workBook, "Resistance");
            // The file must exist on disk first, because addExcelData opens path with
            // FileMode.Open.
            using (FileStream file = new FileStream(path, FileMode.Create))
            {
                workBook.Write(file);
                file.Close();
            }
            if (Serial.Language == 1)
            {
                opendata.Add(0, "序号");
                opendata.Add(1, "电阻值");
                opendata.Add(2, "换算电阻");
                opendata.Add(3, "测试模式");
                opendata.Add(4, "测试电流");
                opendata.Add(5, "测试材料");
                opendata.Add(6, "测试温度");
            }
            else
            {
                opendata.Add(0, "Group");
                opendata.Add(1, "R_Data");
                opendata.Add(2, "tR_Data");
                opendata.Add(3, "Mode");
                opendata.Add(4, "Test Gear");
                opendata.Add(5, "Test material");
                opendata.Add(6, "Temperature");

            }
            addExcelData(path, 0, 0, opendata);
            // Cleared so that Save_Data can reuse the same keys.
            opendata.Clear();
            Save_Data( opendata,  path);

        }

        /// <summary>
        /// Loads the workbook from excelPath and takes sheet sheetAt. It creates the row at the
        /// first index from 0 to 65535 that has no row, fills its cells from cellData (key is the
        /// column, value is the text), and writes the whole workbook back to the same file. 65536
        /// is the row limit of the .xls format.
        /// </summary>
        public void addExcelData(String excelPath, int rowIndex, int sheetAt, IDictionary<int, String> cellData)
        {
            int i = 0;
            // FileShare.ReadWrite on this read handle lets the write handle below open the same
            // file while this one is held.
            FileStream inputStream = new FileStream(excelPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            POIFSFileSystem ss = new POIFSFileSystem(inputStream);
            HSSFWorkbook workBook = new HSSFWorkbook(ss);
            ISheet sheet = workBook.GetSheetAt(sheetAt);
            IRow headerRow = sheet.GetRow(rowIndex);
            for (i = 0; i < 65536; i++)
            {
                if (sheet.GetRow(i) == null)
                {
                    headerRow = sheet.CreateRow(i);
                    break;
                }

            }
            ICell cell = null;
            ICellStyle cellStyle = null;

            //设置样式
            cellStyle = workBook.CreateCellStyle();
            // One centered style is created per call and shared by every cell in the row.
            foreach (KeyValuePair<int, String> entry in cellData)
            {
                cell = headerRow.CreateCell(entry.Key);
                cell.SetCellValue(entry.Value);

                cellStyle.VerticalAlignment = VerticalAlignment.Center;
                cellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                cell.CellStyle = cellStyle;
            }
            // Opening with FileMode.Open keeps any existing bytes past the new length; a write
            // error reaches the caller, so a failed save is not reported as done.
            using (FileStream outputStream = new FileStream(excelPath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                outputStream.Flush();
                workBook.Write(outputStream);
                outputStream.Close();
            }
        }

        
    }
}
