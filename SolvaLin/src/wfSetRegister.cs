/*
 * Waits in a hidden, minimized form for a given process to end, then registers the .xap file type
 * to open with a given executable. The constructor stores the process id and executable path. The
 * designer timer then checks every second whether that process still exists. Once the lookup
 * fails, the handler writes an icon file under Common Program Files, writes the registry keys that
 * point at that icon and executable, and ends the application.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;//Process 

namespace SolvaLin
{
    public partial class wfSetRegister : Form
    {
        //全局变量
        int _pid;
        string _assExeFile;
        

        public int Pid
        {
            get { return _pid; }
            set { _pid = value; }
        }
        public string AssExeFile
        {
            get { return _assExeFile; }
            set { _assExeFile = value; }
        }

        public wfSetRegister(string strExeFile, string strPID)
        {
            InitializeComponent();
            // Convert.ToInt32 returns 0 for null and accepts the trailing space left by Program's
            // argument joining, so "1234 " parses as 1234.
            Pid = Convert.ToInt32(strPID);
            this.timerCheckDalratiaAssRun.Start();
            // With no path, AssExeFile stays null, and the tick handler registers nothing and does
            // not exit.
            if (strExeFile == null)
                return;
            AssExeFile = strExeFile;
           
        }

 
        private void wfSetRegister_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 释放相关文件
        /// </summary>
        private void ReleaseFile()
        {
            //释放图标
            try
            {
                string installIconPath = System.Environment.ExpandEnvironmentVariables("%CommonProgramFiles%") + @"\Xda.cn\XapInstaller\";
                // File.Exists is false for a directory, so CreateDirectory runs on every call; it
                // does nothing when the directory already exists.
                if (!File.Exists(installIconPath))
                {
                    Directory.CreateDirectory(installIconPath);
                }
                string installIconFileName = "DalratiaAssRelIcon.ico";
                // A missing icon is created with CreateNew; any exception here is swallowed by the
                // catch below, so registration still proceeds.
                if (!File.Exists(installIconPath + installIconFileName))
                {
                    FileStream s = new FileStream(installIconPath + installIconFileName, FileMode.CreateNew, FileAccess.Write);
                    byte[] buf = SolvaLin.Properties.Resources.DalratiaAssRelIcon;
                    s.Write(buf, 0, buf.Length);
                    s.Close();
                }
                else
                {
                    //为了兼容以前的图标 
                    FileInfo finfo = new FileInfo(installIconPath + installIconFileName);
                    // An existing icon whose size differs from the embedded resource's expected
                    // length is overwritten; FileMode.Create truncates it first.
                    if (finfo.Length != 16958)
                    {
                        FileStream s = new FileStream(installIconPath + installIconFileName, FileMode.Create, FileAccess.Write);
                        byte[] buf = SolvaLin.Properties.Resources.DalratiaAssRelIcon;
                        s.Write(buf, 0, buf.Length);
                        s.Close();
                    }
                }
            }
            catch (Exception e)
            {
                
            }
        }

        private void SetRegister(string strExeFilePath)
        {
            //注册表
            try
            {
             
                // The read-only probe only picks a branch; both branches write identical keys and
                // values.
                RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(".xap");
                //如果为null说明是第一次安装
                if (regKey == null)
                {
                    regKey = Registry.ClassesRoot.CreateSubKey(".xap");
                    regKey.SetValue("", "DALRATIA.Apps.xap");
                    regKey.SetValue("Content Type", "Application/xap");
                    regKey.Close();

                    regKey = Registry.ClassesRoot.CreateSubKey("DALRATIA.Apps.xap");
                    regKey.SetValue("", "Windows Phone Application");

                    RegistryKey subKey = regKey.CreateSubKey(@"DefaultIcon");
                    subKey.SetValue("", System.Environment.ExpandEnvironmentVariables("%CommonProgramFiles%") + @"\Xda.cn\XapInstaller\DalratiaAssRelIcon.ico");
                    subKey.Close();

                    subKey = regKey.CreateSubKey(@"shell\open\command");
                    // Quoting both the path and "%1" keeps spaces intact, e.g. "c:\tools\x.exe"
                    // "%1"; the path arrives lowercased from the tick handler.
                    subKey.SetValue("", "\"" + strExeFilePath + "\" \"%1\"");
                    subKey.Close();
                    regKey.Close();
                }
                else//第二次安装，再次覆盖一下
                {
                    regKey.Close();
                    regKey = Registry.ClassesRoot.CreateSubKey(".xap");
                    regKey.SetValue("", "DALRATIA.Apps.xap");
                    regKey.SetValue("Content Type", "Application/xap");
                    regKey.Close();

                    regKey = Registry.ClassesRoot.CreateSubKey("DALRATIA.Apps.xap");
                    regKey.SetValue("", "Windows Phone Application");

                    RegistryKey subKey = regKey.CreateSubKey(@"DefaultIcon");
                    subKey.SetValue("", System.Environment.ExpandEnvironmentVariables("%CommonProgramFiles%") + @"\Xda.cn\XapInstaller\DalratiaAssRelIcon.ico");
                    subKey.Close();

                    subKey = regKey.CreateSubKey(@"shell\open\command");
                    subKey.SetValue("", "\"" + strExeFilePath + "\" \"%1\"");
                    subKey.Close();
                    regKey.Close();

                }
            }
            catch (Exception e)
            {
                
            }
        }



        private void timerCheckDalratiaAssRun_Tick(object sender, EventArgs e)
        {
            try
            {
                // GetProcessById throws when no process has this id, so reaching the catch means
                // the watched process has ended; the using only releases the returned handle.
                using (Process p1 = Process.GetProcessById(Pid)) { }
            }
            catch
            {
                // Stopping first keeps later ticks from repeating the registration while it runs.
                timerCheckDalratiaAssRun.Stop();
                if ( AssExeFile != null)
                {
                    
                    string strAssExeFile = AssExeFile;
                    strAssExeFile = strAssExeFile.ToLower();
                    if (strAssExeFile != null)
                    {
                        try
                        {
                            // The icon is written before the registry so that the DefaultIcon
                            // value names an existing file.
                            ReleaseFile();
                            SetRegister(strAssExeFile);

                        }
                        catch (Exception ex)
                        {
                           
    
                        }
                        finally
                        {

                            // The finally requests a normal exit after registration, whether or
                            // not it succeeded.
                            Application.Exit();
                        }
                    }
                    else
                    {
                        Application.ExitThread();
                        Environment.Exit(0);
                    }                   
                    // Environment.Exit then ends the process outright, with exit code 0.
                    Application.ExitThread();
                    Environment.Exit(0);
                }
            }
            
        }






    }
}
