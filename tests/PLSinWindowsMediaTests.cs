/*
 * Tests that run the built PLSinWindowsMedia.dll through dotnet in the test output directory,
 * capture its console output and exit code, and check the PLSinWindowsMedia.asx file it leaves
 * beside itself. Run clears that file before each launch, so every file assertion reflects only
 * the current run; RunPlaylist wraps Run with a temporary .pls file holding the given text.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace VALLANIX.PLSinWindowsMedia.Tests
{
	/// <summary>
	/// Runs the built program as its own process, so its static state starts fresh each time.
	/// </summary>
	public class PLSinWindowsMediaTests
	{
		private static readonly string Asx = Path.Combine(AppContext.BaseDirectory, "PLSinWindowsMedia.asx");

		private static (int code, string[] lines) Run(string args)
		{
			// File.Delete does nothing when the file is absent, so this is fine before the first
			// run.
			File.Delete(Asx);
			ProcessStartInfo psi = new ProcessStartInfo("dotnet", "PLSinWindowsMedia.dll "+args);
			psi.WorkingDirectory = AppContext.BaseDirectory;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			using (Process p = Process.Start(psi))
			{
				// Stderr is drained in the background so a full error pipe cannot stall the
				// process while stdout is read to the end.
				p.StandardError.ReadToEndAsync();
				// Ends once the stand-in, which shares this output, has ended too.
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				// Dropping carriage returns makes lines compare the same on Windows and Unix line
				// endings.
				return (p.ExitCode, output.Replace("\r", "").Split('\n'));
			}
		}

		private static (int code, string[] lines) RunPlaylist(string text)
		{
			string pls = Path.GetTempFileName();
			File.WriteAllText(pls, text);
			var result = Run("\""+pls+"\"");
			File.Delete(pls);
			return result;
		}

		[Fact]
		public void NoArgumentPrintsUsageAndWritesNoAsx()
		{
			var (code, lines) = Run("");
			Assert.Equal(0, code);
			Assert.Equal("Usage: PLSinWindowsMedia \"playlist.pls\"", lines[0]);
			Assert.StartsWith("Associate PLS file extension", lines[1]);
			Assert.False(File.Exists(Asx));
		}

		[Fact]
		public void ConvertsExampleAndStartsPlayer()
		{
			// Goes four directories up from the output directory to reach example.pls.
			string pls = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../example.pls"));
			var (code, lines) = Run("\""+pls+"\"");
			Assert.Equal(0, code);
			// Some output line must equal the full .asx path exactly.
			Assert.Contains(Asx, lines);
			Assert.Equal(new[] {
				"<ASX VERSION=\"3.0\">",
				"<TITLE>wiki.vallanix.com PLS Winamp to Windows Media</TITLE>",
				"<ENTRY>",
				"<REF HREF=\"http://example.com/stream?id=7&amp;fmt=mp3\" />",
				"<TITLE>Radio &amp; Talk</TITLE>",
				"</ENTRY>",
				"<ENTRY>",
				"<TITLE>Second Song</TITLE>",
				"<REF HREF=\"song2.mp3\" />",
				"</ENTRY>",
				"</ASX>" }, File.ReadAllLines(Asx));
		}

		[Fact]
		public void PlaylistWithoutEntriesWritesNoEntryTag()
		{
			var (code, _) = RunPlaylist("[playlist]\nNumberOfEntries=0\n");
			Assert.Equal(0, code);
			Assert.DoesNotContain("</ENTRY>", File.ReadAllLines(Asx));
		}

		[Theory]
		[InlineData("File=a.mp3")]
		[InlineData("File1")]
		public void BrokenPlaylistFailsWithoutPlayer(string line)
		{
			// "File=a.mp3" lacks an entry number and "File1" lacks '='; either must give a nonzero
			// exit and print no .asx path.
			var (code, lines) = RunPlaylist("[playlist]\n"+line+"\n");
			Assert.NotEqual(0, code);
			Assert.DoesNotContain(Asx, lines);
		}
	}
}
