// Stand-in for the controller's communication control ACTMULTILib.ActEasyIF: no controller can be
// reached here. Each logical station's word devices are kept in a text file station<N>.txt, one
// line a device (D2001=1), in the folder named by ACTMULTI_DIR (the current folder when unset).
// A device that the file doesn't list reads 0; a write updates the file. Only Form1's members.
using System;
using System.Collections.Generic;
using System.IO;

namespace ACTMULTILib
{
	public class ActEasyIF
	{
		private string file;

		public int ActLogicalStationNumber { get; set; }

		public int Open()
		{
			string dir = Environment.GetEnvironmentVariable("ACTMULTI_DIR");
			file = Path.Combine(string.IsNullOrEmpty(dir) ? "." : dir, "station" + ActLogicalStationNumber + ".txt");
			if (File.Exists(file))
			{
				return 0;
			}
			file = null;
			return 1;
		}

		public int Close()
		{
			file = null;
			return 0;
		}

		// lSize consecutive words from szDevice on: D10104, D10105, ...
		public int ReadDeviceBlock(string szDevice, int lSize, out int lplData)
		{
			string kind = szDevice.TrimEnd("0123456789".ToCharArray());
			int first = int.Parse(szDevice.Substring(kind.Length));
			string[] devices = new string[lSize];
			for (int i = 0; i < lSize; i++)
			{
				devices[i] = kind + (first + i);
			}
			return ReadDeviceRandom(string.Join("\n", devices), lSize, out lplData);
		}

		public unsafe int ReadDeviceRandom(string szDeviceList, int lSize, out int lplData)
		{
			lplData = 0;
			Dictionary<string, string> words = Load();
			if (words == null)
			{
				return 1;
			}
			string[] devices = szDeviceList.Split('\n');
			fixed (int* data = &lplData)
			{
				for (int i = 0; i < lSize; i++)
				{
					data[i] = Read(words, devices[i]);
				}
			}
			return 0;
		}

		public unsafe int WriteDeviceRandom(string szDeviceList, int lSize, ref int lplData)
		{
			Dictionary<string, string> words = Load();
			if (words == null)
			{
				return 1;
			}
			string[] devices = szDeviceList.Split('\n');
			fixed (int* data = &lplData)
			{
				for (int i = 0; i < lSize; i++)
				{
					words[devices[i]] = data[i].ToString();
				}
			}
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> word in words)
			{
				lines.Add(word.Key + "=" + word.Value);
			}
			File.WriteAllLines(file, lines);
			return 0;
		}

		// The station's words, or null when the link isn't open or its file is gone.
		private Dictionary<string, string> Load()
		{
			if (file == null || !File.Exists(file))
			{
				return null;
			}
			Dictionary<string, string> words = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(file))
			{
				string[] pair = line.Split('=');
				if (pair.Length == 2)
				{
					words[pair[0].Trim()] = pair[1].Trim();
				}
			}
			return words;
		}

		private static int Read(Dictionary<string, string> words, string device)
		{
			string value;
			return words.TryGetValue(device, out value) ? int.Parse(value) : 0;
		}
	}
}
