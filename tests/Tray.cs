using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Xunit;

// Mono's Windows Forms runs one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorroRel.Windows.Forms.Tests
{
	/// <summary>
	/// Reads what the stand-in for the Windows host shows: the lines that it prints to stderr.
	/// </summary>
	internal static class Tray
	{
		[DllImport("libc")]
		private static extern int dup(int fd);
		[DllImport("libc")]
		private static extern int dup2(int fd, int fd2);
		[DllImport("libc")]
		private static extern int close(int fd);

		/// <summary>
		/// Runs the action with the process's stderr pointed at a file and returns the lines that
		/// the stand-in printed meanwhile, with its window handles left out.
		/// </summary>
		internal static string[] Capture(Action action)
		{
			string path = Path.GetTempFileName();
			int saved = dup(2);
			using (FileStream file = File.OpenWrite(path))
				dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
			try
			{
				action();
			}
			finally
			{
				dup2(saved, 2);
				close(saved);
			}
			string[] lines = File.ReadAllLines(path);
			File.Delete(path);
			return lines.Select(line => Regex.Replace(line, @" (0x[0-9a-f]+|\(nil\))(?=[ /])", "")).ToArray();
		}
	}
}
