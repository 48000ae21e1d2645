using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Runtime.InteropServices;

namespace ConfigSetting
{
    /// <summary>
    /// 安裝擷取訊號介面(0.0.0.0)
    /// 1:更改IPC_30.set設定檔
    /// 2:修改IOMODLIST.CSV
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class Installer1 : System.Configuration.Install.Installer
    {

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, int size, string filePath);


        //路徑之間的參數連結
        private const string IPC30Set = @"plc\IPC_30\IPC_30.set";
        private const string IOModlist = "IOMODLIST.CSV";

        private System.ComponentModel.IContainer components;

        public Installer1()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            //***** 變更 IPC_30.set *****
            String targetDir = Context.Parameters["targetdir"];
            // targetdir must end with a path separator, because it is joined to the relative path
            // by plain concatenation.
            string szPath = targetDir + IPC30Set;

            string szSection, szKey, szVal;

            szSection = "ONLINE";
            szKey = "PreDownLoadBootProject_001";
            // All four pre-download keys point at the same I/O configuration file.
            szVal = "ADAMIO.CFG";
            WriteProfString(szPath, szSection, szKey, szVal);

            szKey = "PreDownLoadChanges_001";
            WriteProfString(szPath, szSection, szKey, szVal);

            szKey = "PreDownLoadProject_001";
            WriteProfString(szPath, szSection, szKey, szVal);

            szKey = "PreDC_DownloadFile_001";
            WriteProfString(szPath, szSection, szKey, szVal);
            //***** 變更 IPC_30.set end *****

            //修改甘特圖上I/O Module設定 - 如果不修改的話甘特圖軟體會保留上次開啟的訊息
            OverWriteIOModlistCSV();
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            //***** 變更 IPC_30.set *****
            String targetDir = Context.Parameters["targetdir"];
            string szPath = targetDir + IPC30Set;

            string szSection, szKey, szVal;

            szSection = "ONLINE";
            // A null value makes WritePrivateProfileString delete each key from the ONLINE section
            // rather than write an empty value.
            szVal = null;
            szKey = "PreDownLoadBootProject_001";
            WriteProfString(szPath, szSection, szKey, szVal);

            szKey = "PreDownLoadChanges_001";
            WriteProfString(szPath, szSection, szKey, szVal);

            szKey = "PreDownLoadProject_001";
            WriteProfString(szPath, szSection, szKey, szVal);

            szKey = "PreDC_DownloadFile_001";
            WriteProfString(szPath, szSection, szKey, szVal);
            //***** 變更 IPC_30.set end *****

            //將IOMODLIST.CSV變成空白
            ResetIOModlistCSV();
        }

        private void OverWriteIOModlistCSV()
        {
            string IOcsv, src;
            String targetDir = Context.Parameters["targetdir"];
            src = targetDir + "tempFile";
            IOcsv = targetDir + IOModlist;
            FileStream fs = new FileStream(src, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            // The first line of the list is left blank, and the module entries follow it.
            sw.WriteLine("");
            sw.WriteLine("Advantech ADAM5510KW Modbus slave Out;OUTPUT;OMBS.DLL");
            sw.WriteLine("Advantech ADAM5510KW Modbus slave In;INPUT;IMBS.DLL");
            sw.WriteLine("Advantech ADAM5510KW;OUTPUT;ADAM5510.DLL");
            sw.WriteLine("Advantech ADAM5510 MODBUS TCP Output;OUTPUT;MBTcp.DLL");
            sw.WriteLine("Advantech ADAM5510KW;INPUT;ADAM5510.DLL");
            sw.Close(); fs.Close();
            // The list is written to a temporary file first and then copied over IOMODLIST.CSV,
            // replacing any existing list; the temporary file is removed afterwards.
            File.Copy(src, IOcsv, true);
            File.Delete(src);
        }

        //將IOMODLIST.CSV變成空白
        private void ResetIOModlistCSV()
        {
            string IOcsv, src;
            String targetDir = Context.Parameters["targetdir"];
            src = targetDir + "tempFile";
            IOcsv = targetDir + IOModlist;
            FileStream fs = new FileStream(src, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            // The reset list still holds one blank line; it is not a zero-byte file.
            sw.WriteLine("");
            sw.Close(); fs.Close();
            File.Copy(src, IOcsv, true);
            File.Delete(src);
        }

        /*-----------------------檔案操作---------------------------*/
        #region 檔案操作

        private void AddProfString(string szPath, string szKey, string szValue)
        {
            // A missing file is skipped without creating it.
            if (File.Exists(szPath))
            {
                FileStream fs = new FileStream(szPath, FileMode.Open);
                StreamReader sr = new StreamReader(fs);

                string lineStr;
                string addstr;
                bool flag;
                lineStr = "";
                addstr = szKey + "=" + szValue;
                flag = false;
                while (lineStr != null)
                {
                    lineStr = sr.ReadLine();
                    // Only an exact whole-line match of key=value counts, so spacing or case
                    // differences add a duplicate entry.
                    if (lineStr == addstr)
                    {
                        flag = true;
                    }
                }
                if (!flag)
                {
                    // After reading to the end, the stream sits at end of file, so the entry is
                    // appended.
                    StreamWriter sw = new StreamWriter(fs);
                    sw.WriteLine(addstr);
                    sw.Close();
                }
                fs.Close();
            }
        }

        private void DelProfString(string szPath, string szPathTemp, string szKey, string szValue)
        {
            if (File.Exists(szPath))
            {
                string delstr = szKey + "=" + szValue;
                string[] srcLines = File.ReadAllLines(szPath);

                int i;
                FileStream fs = new FileStream(szPathTemp, FileMode.Create);
                StreamWriter sw = new StreamWriter(fs);
                for (i = 0; i < srcLines.Length; i++)
                {
                    // Every line exactly equal to key=value is dropped; all other lines keep their
                    // order.
                    if (srcLines[i] != delstr)
                    {
                        sw.WriteLine(srcLines[i]);
                    }
                }
                sw.Close();
                fs.Close();

                // The filtered copy replaces the original, and the temporary file is then deleted.
                File.Copy(szPathTemp, szPath, true);
                File.Delete(szPathTemp);
            }
        }

        private void WriteProfString(string szPath, string szSection, string szKey, string szValue)
        {
            // WritePrivateProfileString creates the file and section if they are missing.
            WritePrivateProfileString(szSection, szKey, szValue, szPath);
        }
        #endregion
        /*-----------------------檔案操作 end---------------------------*/
    }
}
