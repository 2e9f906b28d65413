/*
 * Runs the console executable under mono as a separate process for each step, all working on one
 * kb.bin in a fresh temporary folder. Run asserts a zero exit code and returns standard output,
 * and Save runs a save switch into out.csv and returns the file's text. Values written by one
 * process stay in kb.bin for the next, so later steps see earlier loads.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Caldezo.Tests.Console
{
	/// <summary>
	/// Runs the Elex Expert console as its users do: each step a process of its own on one knowledge base file.
	/// </summary>
	public class ConsoleTests : System.IDisposable
	{
		/// <summary>
		/// A new folder per test instance keeps tests from sharing kb.bin; Dispose deletes it with
		/// its contents.
		/// </summary>
		string m_Dir = Path.Combine(Path.GetTempPath(), "elex-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// The comment contains a dot, yet the expected inputs are only a, b, c and d, so its words
		/// make no nodes.
		/// </summary>
		const string Rules = "go :- a, not b.\ngo :- c.\n/* a comment. with a dot */\nout result :- go, d.\n";

		public ConsoleTests()
		{
			Directory.CreateDirectory(m_Dir);
			File.WriteAllText(Path.Combine(m_Dir, "rules.txt"), Rules);
		}

		public void Dispose() { Directory.Delete(m_Dir, true); }

		string Run(params string[] args)
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Caldezo.Expert.Console.exe");
			// Arguments are joined with spaces and not quoted, so none may contain a space.
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args));
			info.WorkingDirectory = m_Dir;
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (Process process = Process.Start(info))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.Equal(0, process.ExitCode);
				return output;
			}
		}

		/// <summary>
		/// Every row gets a trailing ";", so Csv("a;0") gives the header, a newline, then "a;0;"
		/// and a newline.
		/// </summary>
		string Csv(params string[] rows) { return "Description;Value" + System.Environment.NewLine + string.Concat(Array.ConvertAll(rows, r => r + ";" + System.Environment.NewLine)); }

		string Save(string mode)
		{
			Run(mode, "kb.bin", "out.csv");
			return File.ReadAllText(Path.Combine(m_Dir, "out.csv"));
		}

		[Fact]
		public void CompileMakesInputsAndHiddenNodes()
		{
			Run("-c", "kb.bin", "rules.txt");
			Assert.Equal(Csv("a;0", "b;0", "c;0", "d;0"), Save("-si"));
			Assert.Equal(Csv("go;0"), Save("-sh"));
			Assert.Equal(Csv("result;0"), Save("-so"));
		}

		[Fact]
		public void LoadedValuesRunIntoTheOutputs()
		{
			Run("-c", "kb.bin", "rules.txt");
			// The row "unknown" matches no node and adds no input. The output stays 0 until -r
			// runs.
			File.WriteAllText(Path.Combine(m_Dir, "values.csv"), "Description;Value\nb;-1\nunknown;1\nd;1\n");
			Run("-lv", "kb.bin", "values.csv");
			Assert.Equal(Csv("a;0", "b;-1", "c;0", "d;1"), Save("-si"));
			Assert.Equal(Csv("result;0"), Save("-so"));

			Run("-r", "kb.bin");
			Assert.Equal(Csv("go;0"), Save("-sh"));

			// The columns are swapped, so the loader must read them by header name. With a=1, and
			// d=1 kept from the first load, go and result become 1.
			File.WriteAllText(Path.Combine(m_Dir, "values.csv"), "Value;Description\n1;a");
			Run("-lv", "kb.bin", "values.csv");
			Run("-r", "kb.bin");
			Assert.Equal(Csv("go;1"), Save("-sh"));
			Assert.Equal(Csv("result;1"), Save("-so"));
		}

		[Fact]
		public void NoOrWrongArgumentsPrintTheHelp()
		{
			Assert.Contains("-lv   Load values", Run());
			Assert.Contains("-c    Compile", Run("-x", "kb.bin"));
			Assert.Contains("-r    Run", Run("-r"));
			Assert.False(File.Exists(Path.Combine(m_Dir, "kb.bin")));
		}
	}
}
