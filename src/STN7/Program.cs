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
			// window is shown; a failed link has closed the form, and then it is not run.
			Form1 form = new Form1();
			if (!form.IsDisposed)
				Application.Run(form);
		}
	}
}
