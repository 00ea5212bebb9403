// STN7's jobs, through Form1 as Program.Main joins it, against the database that stn7.sh starts
// and a station file of the ACTMULTILib stand-in in a folder of each test's own.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using STN7;
using Xunit;

public class Form1Tests : IDisposable
{
	private static readonly Random random = new Random();
	private readonly string dir = Path.Combine(Path.GetTempPath(), "stn7-" + Guid.NewGuid().ToString("N"));
	private readonly string station;
	private readonly MySqlConnection con = Database();

	public Form1Tests()
	{
		Directory.CreateDirectory(dir);
		station = Path.Combine(dir, "station10.txt");
		Environment.SetEnvironmentVariable("ACTMULTI_DIR", dir);
	}

	public void Dispose()
	{
		con.Close();
		Directory.Delete(dir, true);
	}

	[Fact]
	public void StartLogsAReadyPartAndWritesTheHeartbeat()
	{
		string id = Letters();
		File.WriteAllLines(station, new[] { "D2001=1", "D2501=" + Word(id[0], id[1]), "D2502=" + Word(id[2], id[3]) });
		using (Process process = Run())
		{
			try
			{
				for (int i = 0; i < 120 && (Word("D350") != "1" || Word("D2005") != "1" || Row(id) == null); i++)
				{
					Thread.Sleep(500);
				}
				Assert.Equal("1", Word("D350"));
				Assert.Equal("1", Word("D2005"));
				Assert.NotNull(Row(id));
			}
			finally
			{
				process.Kill();
			}
		}
	}

	[Fact]
	public void StartWithoutALinkExitsByItself()
	{
		using (Process process = Run())
		{
			Assert.True(process.WaitForExit(60000));
			Assert.Equal(0, process.ExitCode);
		}
	}

	[Fact]
	public void ReadyPartIsDecodedAndLogged()
	{
		string id = Letters();
		File.WriteAllLines(station, new[] {
			"D2001=1",
			"D2501=" + Word('A', 'B'),  // four digits
			"D2502=" + 0x43,            // two digits: C
			"D2503=" + 0x0D44,          // three digits, 0D high byte: D
			"D2504=" + Word('F', '?'),  // '?' padding
			"D2505=0",
			"D2506=" + Word(id[0], id[1]), "D2507=" + Word(id[2], id[3]),
			"D222=7", "D10104=1234", "D10106=901", "D10108=5678", "D10110=1314", "D10112=171", "D10114=1516",
			"D226=11", "D12200=12", "D228=18", "D12250=19" });
		Form1 form = new Form1();
		// An insert that fails (here on a missing table) fails the part and leaves the next one
		// free to log; a comma culture still stores the decimals.
		CultureInfo culture = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
		Execute("RENAME TABLE LA11325 TO LA11325_away");
		try
		{
			Tick(form, "timer1_Tick");
		}
		finally
		{
			Execute("RENAME TABLE LA11325_away TO LA11325");
		}
		Assert.Equal("2", Word("D2005"));
		Tick(form, "timer1_Tick");
		Thread.CurrentThread.CurrentCulture = culture;
		object[] row = Row("ABCDF" + id);
		Assert.NotNull(row);
		Assert.Equal("7 12.34 56.78 90.10 11 12 13.14 15.16 17.10 18 19", string.Join(" ", row.Skip(1).Take(11)));
		Assert.Equal("1", Word("D2005"));
	}

	[Fact]
	public void TicksWithNoPartResetTheResultAndALostLinkClosesTheForm()
	{
		string id = Letters();
		File.WriteAllLines(station, new[] { "D2001=0", "D2005=2", "D2501=" + Word(id[0], id[1]), "D2502=" + Word(id[2], id[3]) });
		Form1 form = new Form1();
		Tick(form, "timer1_Tick");
		Assert.Equal("0", Word("D2005"));
		Assert.Null(Row(id));

		foreach (string handler in new[] { "timer1_Tick", "timer2_Tick" })
		{
			File.WriteAllText(station, "");
			form = new Form1();
			File.Delete(station);
			Tick(form, handler);
			Assert.True(form.IsDisposed, handler);
		}
	}

	private Process Run()
	{
		ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(Form1).Assembly.Location + "\"") { UseShellExecute = false };
		start.EnvironmentVariables["ACTMULTI_DIR"] = dir;
		return Process.Start(start);
	}

	// A device's value in the station file, or null while it is not there.
	private string Word(string device)
	{
		string line = File.Exists(station) ? File.ReadAllLines(station).FirstOrDefault(l => l.StartsWith(device + "=")) : null;
		return line == null ? null : line.Substring(device.Length + 1);
	}

	// A controller word holding two characters of the identifier, as Form1 decodes them.
	private static int Word(char first, char second)
	{
		return second << 8 | first;
	}

	private static string Letters()
	{
		return new string(Enumerable.Range(0, 4).Select(i => (char)('A' + random.Next(26))).ToArray());
	}

	private object[] Row(string id)
	{
		using (MySqlCommand cmd = new MySqlCommand("SELECT * FROM LA11325 WHERE PartId = @id", con))
		{
			cmd.Parameters.AddWithValue("@id", id);
			using (MySqlDataReader reader = cmd.ExecuteReader())
			{
				if (!reader.Read())
				{
					return null;
				}
				object[] row = new object[reader.FieldCount];
				reader.GetValues(row);
				return row;
			}
		}
	}

	// The program's own Mysqlutils opens the connection, with its fixed connection string.
	private static MySqlConnection Database()
	{
		Type type = typeof(Form1).Assembly.GetType("STN7.Mysqlutils");
		object utils = Activator.CreateInstance(type, true);
		type.GetMethod("Connection").Invoke(utils, null);
		return (MySqlConnection)type.GetField("con", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(utils);
	}

	private void Execute(string sql)
	{
		using (MySqlCommand cmd = new MySqlCommand(sql, con))
		{
			cmd.ExecuteNonQuery();
		}
	}

	// A message box that the handler shows is closed, as a user would.
	private static void Tick(Form1 form, string handler)
	{
		using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 })
		{
			closer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => !(f is Form1)).ToList())
				{
					open.Close();
				}
			};
			closer.Start();
			typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
		}
	}
}
