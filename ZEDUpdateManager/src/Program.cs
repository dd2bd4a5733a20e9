using System;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml;

namespace ZEDUpdateManager
{
	static class Program
	{
		public static bool mStartedAsAdmin = false;
		public static XmlDocument xDoc = new XmlDocument();
		public static string mTempPath = "";

		/// <summary>
		/// Der Haupteinstiegspunkt der Anwendung: das erste Argument ist die Update-Info-Datei.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			mStartedAsAdmin = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
			xDoc.Load(args[0]);
			Application.Run(new MainForm());
		}
	}
}
