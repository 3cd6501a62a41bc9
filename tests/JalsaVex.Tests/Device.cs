using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace JalsaVex.Tests
{
	/// <summary>
	/// Runs the built device (stubs/Device) with the app, types the commands and quit, and gives back
	/// the screens it printed: [0] after the start, [i] after the i-th command. Without --data in the
	/// options it runs on a fresh data folder (a first start). The database stand-in must be serving.
	/// </summary>
	public static class Device
	{
		public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));

		public static string[] Run(string options, params string[] commands)
		{
			var fresh = options.Contains("--data") ? null : Directory.CreateTempSubdirectory("jalsavex-device-").FullName;
			if (fresh != null)
				options += " --data " + fresh;
			var start = new ProcessStartInfo("dotnet", Path.Combine(Root, "stubs/Device/bin/Debug/net10.0/Device.dll") + " " + options)
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				StandardOutputEncoding = Encoding.UTF8,
				StandardInputEncoding = new UTF8Encoding(false),
			};
			using var device = Process.Start(start);
			device.StandardInput.Write(string.Join("\n", commands.Append("quit")) + "\n");
			device.StandardInput.Close();
			var output = device.StandardOutput.ReadToEnd();
			device.WaitForExit();
			if (fresh != null)
				Directory.Delete(fresh, true);
			return Regex.Split(output, @"(?m)^(?=> )").Where(s => s.Trim() != "").ToArray();
		}
	}
}
