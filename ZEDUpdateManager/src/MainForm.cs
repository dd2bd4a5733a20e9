using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Diagnostics;


namespace ZEDUpdateManager
{
	public partial class MainForm : Form
	{
		#region private members

		//differential update
		private long mTotalBytesToDownload = 0;
		private long mTotalBytesReceived   = 0;

		private long mBytesReceived = 0;
		private string downloadFile = "LEER";

        #endregion

        #region Constructors

        public MainForm()
        {
            InitializeComponent();
        }

        #endregion

        #region event handlers

        private void MainForm_Load(object sender, EventArgs e)
        {
            if (Program.mStartedAsAdmin)
                this.Text = this.Text + "*";

            tmrStart.Enabled = true;

        }

        private void tmrStart_Tick(object sender, EventArgs e)
        {
            tmrStart.Enabled = false;
            DoDownloadFiles();

        }
        # endregion

        #region Download files

        /// <summary>
        /// Startet den Download aller Programmdateien
        /// </summary>
        /// <returns></returns>
        private bool DoDownloadFiles()
        {
            lblProgress.Text = "Die notwendigen Dateien werden vom Update-Server geladen" + "\r\n" +
                            "Das kann einige Minuten dauern...";
            this.Cursor = Cursors.WaitCursor;
            Debug.Print("Bis hier geschafft");
            mTotalBytesToDownload = 0;
            mTotalBytesReceived = 0;

            // Die Liste der Dateien fuellen, die heruntergeladen werden
            CreateTempFolders();
            Queue<XmlNode> FilesQueue = new Queue<XmlNode>();
            FillQueue(FilesQueue);

            DownloadNextFile(FilesQueue);

            return true;

        }

      

        /// <summary>
        /// Fuellt die "Warteschlange" aller Files die heruntergeladen
        /// werden muessen.
        /// </summary>
        /// <param name="vFiles"></param>
        private void FillQueue(Queue<XmlNode> vFiles)
        {
            XmlNodeList fileList = Program.xDoc.SelectNodes("ZEDUpdateInfo/FilesToCheck/Program/File");
            foreach (XmlNode xmlNodeUpdateFile in fileList)
            {
                if (xmlNodeUpdateFile.Attributes["Update"].Value == "YES")
                {
                    long lFileSize = Convert.ToInt64(xmlNodeUpdateFile.Attributes["Size"].Value);
                    mTotalBytesToDownload += lFileSize;
                    vFiles.Enqueue(xmlNodeUpdateFile);
                }
            }

            fileList = Program.xDoc.SelectNodes("ZEDUpdateInfo/FilesToCheck/Data/File");
            foreach (XmlNode xmlNodeUpdateFile in fileList)
            {
                if (xmlNodeUpdateFile.Attributes["Update"].Value == "YES")
                {
                    long lFileSize = Convert.ToInt64(xmlNodeUpdateFile.Attributes["Size"].Value);
                    mTotalBytesToDownload += lFileSize;
                    vFiles.Enqueue(xmlNodeUpdateFile);
                }
            }

        }


        /// <summary>
        /// Temp-Folder fuer die Downloads bestimmen
        /// </summary>
        private static void CreateTempFolders()
        {
            // Get the system temporary directory, that's varying from Windows XP to Windows 7...
            // Usually it is C:\Users\<login name>\AppData\Local\Temp

            string path = Path.GetTempPath();
            string guid = Guid.NewGuid().ToString();
            string tempFolder = Path.Combine(path, guid);
            while (Directory.Exists(tempFolder))
            {
                guid = Guid.NewGuid().ToString();
                tempFolder = Path.Combine(path, guid);
            }
            Directory.CreateDirectory(Path.Combine(tempFolder, "database"));
            Directory.CreateDirectory(Path.Combine(tempFolder, "program"));
            Directory.CreateDirectory(Path.Combine(tempFolder, "backup"));
            Program.mTempPath = tempFolder;

        }

        /// <summary>
        /// Die naechste Datei aus der Warteschlange Downloaden.
        /// </summary>
        /// <param name="pFiles"></param>
        private void DownloadNextFile(Queue<XmlNode> pFiles)
        {
            if (pFiles.Count > 0)
            {
                WebClient wc = GetWebClient();
                XmlNode xmlNodeUpdateFile = pFiles.Dequeue();

                string FileUrlPath = "";
                if (xmlNodeUpdateFile.ParentNode.Name.ToUpper() == "PROGRAM")
                    FileUrlPath = "program";
                if (xmlNodeUpdateFile.ParentNode.Name.ToUpper() == "DATA")
                    FileUrlPath = "database";
                string dstPath = xmlNodeUpdateFile.Attributes["Path"].Value;
                string dstFile = Path.Combine(Program.mTempPath, FileUrlPath, dstPath);
                this.statusFilename.Text = dstPath;
                Uri uriToDownload = new Uri(Properties.Settings.Default.UpdateServerUrl + FileUrlPath + "/" + dstPath);
                downloadFile = Properties.Settings.Default.UpdateServerUrl + FileUrlPath + "/" + dstPath;
                wc.DownloadFileAsync(uriToDownload, dstFile, pFiles);
            }
        }

        /// <summary>
        /// Erzeugt den WebClient der die eigentlichen Downloads durchfuehrt.
        /// </summary>
        /// <returns></returns>
        private WebClient GetWebClient()
        {
            Type t = System.Net.WebRequest.DefaultWebProxy.GetType();
            PropertyInfo webProxyProperty = t.GetProperty("WebProxy", BindingFlags.Instance | BindingFlags.NonPublic);
            WebProxy webProxy = (webProxyProperty != null) ? (WebProxy)webProxyProperty.GetValue(System.Net.WebRequest.DefaultWebProxy, null) : (WebProxy)System.Net.WebRequest.DefaultWebProxy;
            webProxy.UseDefaultCredentials = true;
            WebClient client = new WebClient();
            client.Headers.Add("Accept", "*/*");
            client.UseDefaultCredentials = true;
            IWebProxy proxy = System.Net.WebRequest.DefaultWebProxy;
            proxy.Credentials = CredentialCache.DefaultCredentials;
            client.Proxy = proxy;
            client.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadFileCompleted);
            client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
            return client;
        }

        /// <summary>
        /// Protokolliert Bytes, die schon runter geladen wurden
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            mBytesReceived = e.BytesReceived;
            long lBytesReceived = mTotalBytesReceived + mBytesReceived;

            try
            {
                int progress = (int)(lBytesReceived * 100.0 / mTotalBytesToDownload);
                pb.Value = progress;
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Starten des Downloades der naechsten Datei.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            if (e.Error != null)
            {
                MessageBox.Show(downloadFile + Environment.NewLine + "Completed with error\n" + e.Error.ToString());
                DeleteDownloadedFiles();
                this.Cursor = Cursors.Default;
                Close();
            }
            else
            {
                mTotalBytesReceived += mBytesReceived;
                mBytesReceived = 0;
                Queue<XmlNode> FilesQueue = (Queue<XmlNode>)e.UserState;
                if (FilesQueue.Count == 0)
                {
                    statusFilename.Text = "";
                    DoGoOn();
                }

                else
                    DownloadNextFile(FilesQueue);
            }
        }

        #endregion

        /// <summary>
        /// Waehrend das aktuelle Programm beendet wird
        /// werden die Dateien aus dem Temp-ordner zur Laufzeit kopiert und das Programm
        /// anschliessend neu gestartet.
        /// </summary>
        private void DoGoOn()
        {
            pb.Visible = false;

            lblProgress.Text = "Dateien werden installiert...";
            
            // Neue Programmdateien kopieren
            DoCopyNewProgramFiles();

            // Neue Datenbankdateien kopieren
            DoCopyNewDatabaseFiles();

            // downgeloadete Dateien loeschen
            DeleteDownloadedFiles();

            this.Cursor = Cursors.Default;
            lblProgress.Text = "Fertig";
            MessageBox.Show("Aktualisierung fertig!" + "\n" + "Die ZED Eingabehilfe wird jetzt gestartet!");
            RestartZedErfassungshilfe();

        }

        /// <summary>
        /// Startet die ZED Eingabehilfe neu und schliesst den Update Manager
        /// </summary>
        private void RestartZedErfassungshilfe()
        {
            // Start information for a process = executable we want to start and arguments that can be used in exe URL string
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = Path.Combine(Application.StartupPath, "Zed Eingabehilfe.exe");
            startInfo.UseShellExecute = true;

            //URL-Aufruffunktion initialisieren
            Process process = new Process();
            process.StartInfo = startInfo;

            try
            {
                //Check of the return value and if failed launch MessageBox
                bool exitCode = process.Start();

                //Try to get the Id for the process
                try
                {
                    int i = process.Id;
                }
                catch (InvalidOperationException) //In a case when we take Environment Variables that was created to point on exe for our process it fails
                {
                    exitCode = false;
                }
                catch (Exception)
                {
                    exitCode = false;
                }

                if (!exitCode)
                {
                    MessageBox.Show("Die ZED Eingabehilfe konnte nicht gestartet werden!", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                if (ex.NativeErrorCode != 1223)//Windows Error 1223 (ERROR_CANCELLED): This operation required elevation, but the user canceled the operation.
                {
                    MessageBox.Show("Die ZED Eingabehilfe konnte nicht gestartet werden!", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Die ZED Eingabehilfe konnte nicht gestartet werden!", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


            Close();

        }

        /// <summary>
        /// Loescht die heruntergeladene Dateien im TEMP Verzeichnis, wenn komplett erledigt
        /// </summary>
        private void DeleteDownloadedFiles()
        {
            try
            {
                string path = Program.mTempPath;
                Directory.Delete(path, true); // true = delete also subfolders!!
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Kopiert alle Programmdateien in das Programmverzeichnis 
        /// fuer den Updatemanager, da alle anderen Programme beendet wurden.
        /// </summary>
        /// <returns></returns>
        private bool DoCopyNewProgramFiles()
        {
            string srcPath = Path.Combine(Program.mTempPath, "program");
            string dstPath = Application.StartupPath;
            DoCopyFolder(srcPath, dstPath);
            return true;
        }

       

        /// <summary>
        /// Kopiert alle Datenbankdateien in die ApplicationData (Roaming)
        /// </summary>
        /// <returns></returns>
        private bool DoCopyNewDatabaseFiles()
        {
            string srcPath = Path.Combine(Program.mTempPath, "database");
            string dstPath = GetDataBaseDestPath();
            DoCopyFolder(srcPath, dstPath);
            return true;
        }

        /// <summary>
        /// Ermittelt wo die Datenbank liegen sollte
        /// </summary>
        /// <returns></returns>
        private string GetDataBaseDestPath()
        {
            string specialFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string path = Path.Combine(specialFolder, "ZED_Erfassungshilfe");
            Directory.CreateDirectory(path);
            return path;
        }
        
        /// <summary>
        /// Rekursives Kopieren von Verzeichnissen
        /// </summary>
        /// <param name="pSrcPath"></param>
        /// <param name="pDstPath"></param>
        /// <returns></returns>
        private bool DoCopyFolder(string pSrcPath, string pDstPath)
        {
            //Copy all the files & Replaces any files with the same name
            DirectoryInfo dir = new DirectoryInfo(pSrcPath);

            foreach (FileInfo file in dir.GetFiles())
            {
                this.statusFilename.Text = file.Name;
                File.Copy(file.FullName, Path.Combine(pDstPath, file.Name), true);
            }

            foreach (DirectoryInfo subdir in dir.GetDirectories())
            {
                string strPath = Path.Combine(pDstPath, subdir.Name);
                if (!Directory.Exists(strPath))
                {
                    Directory.CreateDirectory(strPath);
                }
                DoCopyFolder(subdir.FullName, strPath);
            }
            return true;


        }
	}
}
