using System;
using System.IO;
using System.Reflection;
using System.Security;

namespace VALLANIX.PLSinWindowsMedia
{
	/// <summary>
	/// This is a simple app that you can associate a .PLS filetype with. It will then read the PLS file
	/// and output a .ASX play list that has those tracks and send it to the Windows Media player.
	/// Useful when you want a means to display .PLS files in Windows Media player.
	/// </summary>
	class PLSinWindowsMedia
	{
		private static bool firstHit = true;

		/// <summary>
		/// Groups PLS lines by the number in their key: "File2=..." and "Title2=..." share entry 2,
		/// so an ENTRY opens only when that number changes; a key with no digits makes int.Parse
		/// throw.
		/// </summary>
		private static string CheckForNewEntry(string[] txt)
		{
			string ret = "";

			if (txt.Length>0)
			{
				int fno = int.Parse(CleanAllExceptNumbers(txt[0]));
								
				if (EntryNumber!=fno)
				{
					EntryNumber=fno;
					// The first ENTRY has nothing open to close; every later one closes its
					// predecessor.
					if (!firstHit) ret += "</ENTRY>\r\n";
					ret += "<ENTRY>\r\n";
					firstHit=false;
				}
			}

			return ret;
		}

		static int EntryNumber;
		
		[STAThread]
		static void Main(string[] args)
		{
			if (args.GetUpperBound(0)>-1)
			{
				string mypath = Assembly.GetExecutingAssembly().Location;
				FileInfo fi = new FileInfo(mypath);
				string fout = Path.Combine(fi.DirectoryName, "PLSinWindowsMedia.asx");

				Console.WriteLine("ASX FILE: "+fout);

				EntryNumber=0;

				using (StreamWriter sw = new StreamWriter(fout))
				{
					sw.WriteLine("<ASX VERSION=\"3.0\">");
					sw.WriteLine("<TITLE>wiki.vallanix.com PLS Winamp to Windows Media</TITLE>");
					
					string fn = args[0];
					using (StreamReader sr = new StreamReader(fn))
					{
						string line;						
						while ((line=sr.ReadLine())!=null)
						{
							// Splits at the first '=' only, so addresses containing '=' stay
							// whole; a line without '=' leaves txt[1] missing.
							string[] txt = line.Split(new char[] { '=' }, 2);

							if (line.ToLower().StartsWith("file"))
							{
								sw.Write(CheckForNewEntry(txt));
								// Escaping keeps '&' in stream addresses from breaking the ASX
								// XML.
								sw.WriteLine("<REF HREF=\""+SecurityElement.Escape(txt[1])+"\" />");															
							}
															
							if (line.ToLower().StartsWith("title"))
							{
								sw.Write(CheckForNewEntry(txt));
								sw.WriteLine("<TITLE>"+SecurityElement.Escape(txt[1])+"</TITLE>");
							}										
						}
						sr.Close();
					}
					// Closes the last ENTRY left open by CheckForNewEntry, if one was opened.
					if (!firstHit) sw.WriteLine("</ENTRY>");
					sw.WriteLine("</ASX>");
					sw.Close();
				}
				// The path is quoted so folders containing spaces reach the player as one
				// argument.
				System.Diagnostics.Process.Start("wmplayer.exe","\""+fout+"\"");
			}
			else
			{			
				Console.WriteLine("Usage: PLSinWindowsMedia \"playlist.pls\"");
				Console.WriteLine("Associate PLS file extension with this application to allow Windows Media Player to play them.");
			}
		}

		private static bool IsNumeric(string s) 
		{ 
			try 
			{
				int.Parse(s);
			}
			catch {return false;}  return true; 
		}
		
		private static string CleanAllExceptNumbers(string Txt)
		{		
			string ret="";
			for (int i=0; i<Txt.Length; i++)
			{
				// Keeps one character only when it parses as a digit.
				if (IsNumeric(Txt.Substring(i,1))) ret+=Txt.Substring(i,1);
			}
			
			return ret;
		}
	}
}
