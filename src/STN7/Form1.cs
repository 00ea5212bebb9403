/*
 * Polls a controller over an ActEasyIF link and writes one MySQL row each time the controller
 * flags data as ready. The constructor opens the database through Mysqlutils, then the controller
 * link; if the link fails to open, the form closes and the application exits. Once open, timer2
 * writes 1 to the heartbeat register every second. Every 1.5 seconds timer1 checks the ready flag;
 * when it is 1, it reads the recipe and part-identifier words, inserts a row and writes 1 (stored)
 * or 2 (failed) to the completion register; otherwise it resets that register to 0.
 */
using System;
using System.Globalization;
using ACTMULTILib;
using System.Windows.Forms;
using MySql.Data.MySqlClient;


namespace STN7
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		//Plc point addressess
		private const string St1_DatalogComp = "D2005";
		/// <summary>
		/// Ready flag: only a value of exactly 1 starts a logging cycle.
		/// </summary>
		private const string St1_DataGiven = "D2001";
		/// <summary>
		/// Written with 1 on every timer2 tick.
		/// </summary>
		private const string nHeartbeat = "D350";

		/// <summary>
		/// One link shared by every method here; the logical station number must be set before
		/// Open.
		/// </summary>
		private ACTMULTILib.ActEasyIF objacteasyif = new ActEasyIF();

		Mysqlutils objmysql =new Mysqlutils();


		public Form1()
		{
			InitializeComponent();
			// The database is opened first, so a database failure stops the constructor before the
			// controller link is touched.
			objmysql.Connection();
			// Timers are enabled only after the link opens; on failure the form is closed inside
			// the constructor, which Program detects through IsDisposed.
			start();
		}

		private void Form1_Load(object sender, System.EventArgs e)
		{

		}

		#region ***start()***
		private void start()
		{
			objacteasyif.ActLogicalStationNumber = 10;
			int rtn;
			// The code returned by Close is discarded; only the Open result decides.
			rtn = objacteasyif.Close();
			rtn = objacteasyif.Open();
			// Every ActEasyIF call here treats 0 as success and any other code as failure.
			if(rtn == 0)
			{
				timer1.Enabled = true;
				timer2.Enabled = true;
			}
			else
			{
                Close();
                Application.Exit();
			}
		}

		/// <summary>
		/// Points the same link at logical station 50 and opens it, without closing first or
		/// enabling the timers; failure shows a message box and exits.
		/// </summary>
		private void start_middle()
		{
			objacteasyif.ActLogicalStationNumber = 50;
			int rtn;
			rtn = objacteasyif.Open();
			if(rtn == 0)
			{
			}
			else
			{
				MessageBox.Show("connetion fail middle");
				Close();
				System.Windows.Forms.Application.Exit();
			}
		}
		#endregion

		#region ***checkdataisloged()***
		private bool checkdataisloged()
		{
			int devsize = 1;
			int data;
			// Reads one word; a nonzero return code closes the form and exits the application.
			int rtn = objacteasyif.ReadDeviceRandom(St1_DataGiven, devsize, out data);
			if (rtn != 0)
			{
				Close();
                Application.Exit();
			}

			if (data == 1)
				return true;

			// Any other value (0, 2 and so on) resets the completion register to 0 before
			// returning false.
			cleardatavalues();

			return false;
			}
		#endregion

		#region ***setdataloggingcompleted()***
		/// <summary>
		/// Writes 1 for "P" and 2 for any other string to the completion register; returns true
		/// when that write returns 0.
		/// </summary>
		private bool setdataloggingcompleted(string rst)
		{
			int devsize = 1;
			int data = 1;
			int rtn;
			if( rst == "P")
			{
				data=1;
			}
			else
			{
				data=2;
			}

			rtn = objacteasyif.WriteDeviceRandom(St1_DatalogComp, devsize, ref data);
			if (rtn == 0)
			{
				return true;
			}

    
			return false;
		}
		#endregion

		#region ***cleardatavalues()***
		private bool cleardatavalues()
		{
			int devsize = 1;
			int data=0;
			int rtn;
			rtn = objacteasyif.WriteDeviceRandom(St1_DatalogComp, devsize, ref data);

			if (rtn == 0)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region --- SwapCharacters()  ---
		/// <summary>
		/// Exchanges two characters; strings of length 0 or 1 come back unchanged, so one-character
		/// words are appended as they are.
		/// </summary>
		private static string SwapCharacters(string value, int position1, int position2)
		{
			if (value.Length > 1)
			{
				char[] temparray = value.ToCharArray();
				char temp = temparray[position1];
				temparray[position1] = temparray[position2];
				temparray[position2] = temp;
				return new string(temparray);
			}
			else
			{
				return value;
			}
		}
		#endregion

		#region ***datalogging()***
		/// <summary>
		/// Returns true only when all seven reads return 0 and the insert reports exactly one
		/// affected row.
		/// </summary>
		private bool datalogging()
		{
			int cnt=100;
			
			int Int_PartIdWord1,Int_PartIdWord2,Int_PartIdWord3,Int_PartIdWord4,Int_PartIdWord5,Int_PartIdWord6,Int_PartIdWord7;

			// Block reads fill the first cnt (100) entries; single reads fill only element 0.
			int[] StartRecipeData = new int[200];
			int[] PartIdData = new int[200];
			int[] TempRecipeData = new int[200];
			int[] TempOnActual = new int[200];
            int[] TempRecipeGrpData = new int[200];
            int[] TempTesting = new int[200];
            int[] AlarmRecipeGrpData = new int[200];

			String St1_RecipeData = "D10104";
			String St1_PartIdData = "D2501";

            String St1_Recipe = "D222";
			String St1_ActiualSp = "D12200";
			String St1_TempdMatOne = "D12250";
			String St1_TempdMattTwo = "D226";
			String St1_TempdNotUsed = "D228";

			int rtn;
            int devsize1 = 1;

            //*** Command to fetch the data
            rtn = objacteasyif.ReadDeviceBlock(St1_RecipeData, cnt, out StartRecipeData[0]);
            // All seven reads run even after one fails; only their OR-ed code is checked later.
            rtn |= objacteasyif.ReadDeviceBlock(St1_PartIdData, cnt, out PartIdData[0]);
            rtn |= objacteasyif.ReadDeviceRandom(St1_Recipe, devsize1, out TempRecipeData[0]);  
            rtn |= objacteasyif.ReadDeviceRandom(St1_ActiualSp, devsize1, out TempOnActual[0]);
            rtn |= objacteasyif.ReadDeviceRandom(St1_TempdMatOne, devsize1, out TempRecipeGrpData[0]);
            rtn |= objacteasyif.ReadDeviceRandom(St1_TempdMattTwo, devsize1, out TempTesting[0]);
            rtn |= objacteasyif.ReadDeviceRandom(St1_TempdNotUsed, devsize1, out AlarmRecipeGrpData[0]);  

			// Seven words give a part identifier of at most 14 characters.
			Int_PartIdWord1 = PartIdData[0];
			Int_PartIdWord2 = PartIdData[1];
			Int_PartIdWord3 = PartIdData[2];
            Int_PartIdWord4 = PartIdData[3];
			Int_PartIdWord5 = PartIdData[4];
			Int_PartIdWord6 = PartIdData[5];
			Int_PartIdWord7 = PartIdData[6];

			String strWord ="";
			String strPartId = "";
			strWord = converttostring(Int_PartIdWord1);
			// Example: word 0x4241 converts to "BA" (high byte 0x42 first), and the swap makes it
			// "AB".
			strPartId = strPartId + SwapCharacters(strWord, 0, 1);
			strWord = converttostring(Int_PartIdWord2);
			strPartId = strPartId + SwapCharacters(strWord, 0, 1);
			strWord = converttostring(Int_PartIdWord3);
			strPartId = strPartId + SwapCharacters(strWord, 0, 1);
			strWord = converttostring(Int_PartIdWord4);
			strPartId = strPartId + SwapCharacters(strWord, 0, 1);
			strWord = converttostring(Int_PartIdWord5);
			strPartId = strPartId + SwapCharacters(strWord, 0, 1);
			strWord = converttostring(Int_PartIdWord6);
			strPartId = strPartId + SwapCharacters(strWord, 0, 1);
			strWord = converttostring(Int_PartIdWord7);
			strPartId = strPartId + SwapCharacters(strWord, 0, 1);
            
            // The read codes are combined, so zero here means every read succeeded; on any
            // other code, nothing is inserted and the part fails.
            if (rtn == 0 )
			{
				int rt;

                    // Only the identifier is escaped; the other columns are numbers, scaled and
                    // written with a point in any culture, e.g. a raw 1234 becomes 12.34.
                    String sqlquery = "Insert into `LA11325` values('" + MySqlHelper.EscapeString(strPartId) + "' ,'" + TempRecipeData[0] + "' , " +

                           "'" + (Convert.ToDecimal( StartRecipeData[0])/100).ToString(CultureInfo.InvariantCulture) + "' , '" + (Convert.ToDecimal(StartRecipeData[4])/100).ToString(CultureInfo.InvariantCulture) + "' , " +
                           "'" + (Convert.ToDecimal( StartRecipeData[2])/10).ToString(CultureInfo.InvariantCulture) + "' , '" + TempTesting[0] + "' ,'" + TempOnActual[0] + "'," +

                           "'" + (Convert.ToDecimal(StartRecipeData[6]) / 100).ToString(CultureInfo.InvariantCulture) + "','" + (Convert.ToDecimal(StartRecipeData[10]) / 100).ToString(CultureInfo.InvariantCulture) + "'," +
                           "'" + (Convert.ToDecimal(StartRecipeData[8]) / 10).ToString(CultureInfo.InvariantCulture) + "'  ,'" + AlarmRecipeGrpData[0] + "' , '" + TempRecipeGrpData[0] + "' ,NOW() )";

                    // ExecuteQuery returns affected rows or -1, so only exactly 1 counts as
                    // stored; 0 (rolled back) or -1 means failure.
                    rt = objmysql.ExecuteQuery(sqlquery);
				if (rt == 1)
				{
					return true;
				}
				return false;
			}
			return false;
		}
		#endregion
		
		#region ***converttostring()***
		/// <summary>
		/// Picks a rule from the length of the uppercase hex form. A value of 0 gives "", and two
		/// digits (0x10 to 0xFF) give one character.
		/// </summary>
		private string converttostring( int devalue)
		{
			string asc = "";

			if( devalue != 0)
			  {
               string hex = devalue.ToString("X");
  
				if(hex.Length == 2)
				{
					asc = Convert.ToChar(Convert.ToUInt32(hex, 16)).ToString();
					return asc;
				}
				if(hex.Length == 3 )
				{
                    // Three digits: every 'D' becomes a space and the ends are trimmed; if three
                    // characters remain, the first is dropped. Example: 0xD41 becomes "41" and
                    // then 'A', and 0x341 also becomes "41".
                    hex=hex.Replace('D',' ');
                    hex=hex.Trim();
     
                    if(hex.Length == 3)
                    {
                        hex=hex.Substring(1,hex.Length-1);
                    }

                    asc = Convert.ToChar(Convert.ToUInt32(hex, 16)).ToString();
					return asc;
				}
				if( hex.Length == 4)
				{
					// Four digits: bytes are decoded high first, so "4241" appends 'B' and then
					// 'A'.
					var li_bytes = new byte[hex.Length / 2];
					for (var i = 0; i < li_bytes.Length; i++)
					{
						String li_byte = hex.Substring(0, 2);
						// A "3F" byte ('?' padding) is skipped; either way the loop moves on to
						// the next byte.
						if (li_byte != "3F")
						{
						asc = asc + Convert.ToChar(Convert.ToUInt32(li_byte, 16)).ToString();
						}
						hex = hex.Substring(2);
					}
					return asc;
				}
				

 			  }
           // Values of one hex digit (1 to 15) and of five or more digits return "". Negative
           // values format as eight digits and also return "".
           return asc;
		}
		#endregion

		/// <summary>
		/// Runs every 1000 ms.
		/// </summary>
		private void timer2_Tick(object sender, System.EventArgs e)
		{
			setheartbeet();
		}

		/// <summary>
		/// Writes 1 to the heartbeat register; a failed write closes the form and exits.
		/// </summary>
		private bool setheartbeet()
		{
			int devsize = 1;
			int data=1;
			int rtn=1;
			rtn = objacteasyif.WriteDeviceRandom(nHeartbeat, devsize, ref data);
			if (rtn == 0)
			{
				return true;
			}
			else
			{
                Close();
                Application.Exit();
				return false;
			}

		}

		/// <summary>
		/// Runs every 1500 ms. The timer is disabled while a cycle runs, so no tick can start
		/// another cycle, even while ExecuteQuery shows a modal error box. It is re-enabled at the
		/// end.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			timer1.Enabled = false;
			if (checkdataisloged())
			{
				if (datalogging())
				{
					// The returned flag of the completion write is not checked here.
					setdataloggingcompleted("P");
				}
				else
				{
					setdataloggingcompleted("F");
				}
			}
      
			else
			{
				// Resets the completion register to 0 whenever the ready flag is not 1.
				cleardatavalues();
			}
			timer1.Enabled = true;
		}
	}
}
