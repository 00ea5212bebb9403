using System;
using System.Windows.Forms;

namespace STN7
{
	/// <summary>
	/// Summary description for Program.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// The form constructor opens both the database and the controller link before the
			// window is shown.
			Application.Run(new Form1());
		}
	}
}
