/*
 * Tests the file jobs of IOWrangler end to end by giving it the same WMFWrangler the tests use for
 * setup. Each test builds tagged songs with makeSong, runs one job, and then checks the files with
 * readTag, the log text, the directory listing or the status bar panels. In the asserts, Panels[0]
 * carries the processed count and Panels[1] the message. The last two tests use Calneria and
 * CalneriaForm with the working directory moved into the temporary folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace DalsaLor
{
	/// <summary>
	/// One test a job, through IOWrangler joined to a WMFWrangler and a two-panel StatusBar as
	/// CalneriaForm joins them, on copies of sample.wma in a temporary folder. The tests share one
	/// class, so they run one at a time: two of them change the working directory.
	/// </summary>
	public class JobTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own random folder under
		/// the temporary path.
		/// </summary>
		private string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private string cwd = Environment.CurrentDirectory;
		/// <summary>
		/// makeSong and readTag overwrite this object's SongData, and iow holds the same object, so
		/// a test should read tags only after its job has returned.
		/// </summary>
		private WMFWrangler wmw = new WMFWrangler();
		private StatusBar statusBar = new StatusBar();
		private IOWrangler iow;

		public JobTests()
		{
			Directory.CreateDirectory(dir);
			statusBar.Panels.Add("");
			statusBar.Panels.Add("");
			iow = new IOWrangler(ref wmw, ref statusBar);
		}

		public void Dispose()
		{
			// The working directory is put back before the folder is deleted, so later tests do
			// not resolve calneria.xml inside a removed folder.
			Environment.CurrentDirectory = cwd;
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Copies sample.wma to path under dir and writes values in SongAttributes order, blanking
		/// the others.
		/// </summary>
		private string makeSong(string path, params string[] values)
		{
			string file = Path.Combine(dir, path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.wma"), file);
			// Clearing first keeps keys from the previous song out. With the loop, makeSong(path,
			// "Song1") gives Title "Song1" and every other attribute "".
			wmw.SongData.Clear();
			for (int i = 0; i < wmw.SongAttributes.Length; i++)
			{
				wmw.SongData[wmw.SongAttributes[i]] = i < values.Length ? values[i] : "";
			}
			// A failed write stops the test here instead of surfacing later as a wrong tag.
			Assert.True(wmw.WriteSongFile(file));
			return file;
		}

		private string readTag(string file, string name)
		{
			Assert.True(wmw.ReadSongFile(file));
			return wmw.SongData[name].ToString();
		}

		private static string box(Form form, string name)
		{
			// The search also goes through nested controls and takes the first match. It throws if
			// no control has that name.
			return form.Controls.Find(name, true)[0].Text;
		}

		[Fact]
		public void LogMetadataWritesTheTagsOfEveryFileBelowTheSource()
		{
			makeSong("src/01.wma", "Song1", "R&B <Band>");
			makeSong("src/disc1/cd/02.wma", "Song2", "Band2", "2001");
			string log = Path.Combine(dir, "log.xml");
			// a single subfolder with its own subfolder, and a second run in the same window
			Assert.Equal(2, iow.CreateLogFile(Path.Combine(dir, "src"), log));
			Assert.Equal(2, iow.CreateLogFile(Path.Combine(dir, "src"), log));
			string xml = File.ReadAllText(log);
			// After two runs there are still exactly two tracks, so the second run must replace
			// the log rather than append to it.
			Assert.Equal(2, Regex.Matches(xml, "<Track>").Count);
			Assert.Contains("<Value>Song1</Value>", xml);
			// The expected text holds the value escaped twice, for example & becomes &amp; and
			// then &amp;amp;.
			Assert.Contains("<Value>R&amp;amp;B &amp;lt;Band&amp;gt;</Value>", xml);
			Assert.Matches("<Name>WM/Year</Name>\\s*<Value>2001</Value>", xml);

			Directory.CreateDirectory(Path.Combine(dir, "empty"));
			// An empty folder returns 0 and puts its message in the second panel, not the first.
			Assert.Equal(0, iow.CreateLogFile(Path.Combine(dir, "empty"), log));
			Assert.Equal("No files found in specified directory.", statusBar.Panels[1].Text);
		}

		[Fact]
		public void RestoreMetadataWritesTheLoggedTracksToTheFilesInNameOrder()
		{
			makeSong("src/01.wma", "Song1", "R&B <Band>", "2001");
			makeSong("src/02.wma", "Song2");
			makeSong("src/03.wma", "Song3");
			string log = Path.Combine(dir, "log.xml");
			iow.CreateLogFile(Path.Combine(dir, "src"), log);
			// made in another order than their names, one with a capital
			string third = makeSong("dst/c.wma", "Old");
			string first = makeSong("dst/A.wma", "Old", "Old", "1999", "Composer");
			string second = makeSong("dst/b.wma", "Old");
			// The files were created in the order c, A, b, but the names in order A, b, c receive
			// tracks 01, 02 and 03.
			Assert.True(iow.ReadLogFile(Path.Combine(dir, "dst"), log));
			Assert.Equal("Song1", readTag(first, "Title"));
			Assert.Equal("R&B <Band>", readTag(first, "Author"));
			Assert.Equal("2001", readTag(first, "WM/Year"));
			// A.wma had Composer set, and the logged 01.wma had it blank, so the restore must
			// write blank attributes too.
			Assert.Equal("", readTag(first, "WM/Composer"));
			Assert.Equal("Song2", readTag(second, "Title"));
			Assert.Equal("Song3", readTag(third, "Title"));
		}

		[Fact]
		public void ClearMetadataBlanksEveryAttribute()
		{
			string song = makeSong("dst/01.wma", "Song1", "Band1", "1999", "Composer", "Publisher", "Genre", "Album");
			Assert.True(iow.ClearMetadata(Path.Combine(dir, "dst")));
			Assert.Equal("1 tracks processed.", statusBar.Panels[0].Text);
			wmw.ReadSongFile(song);
			foreach (string name in wmw.SongAttributes)
			{
				Assert.Equal("", wmw.SongData[name]);
			}
		}

		[Fact]
		public void ExcelImportWritesRowNToFileN()
		{
			string source = makeSong("src/01.wma", "Source");
			iow.CreateLogFile(Path.Combine(dir, "src"), Path.Combine(dir, "log.xml"));
			string first = makeSong("dst/01.wma", "Old", "Old");
			string second = makeSong("dst/02.wma", "Old", "Old", "1999");
			// an empty first cell, a short row, and a third row that finds no file
			iow.ReadTSV(Path.Combine(dir, "dst"), "\tBand1\t2001\r\nSong2\tBand2\r\nSong3\tBand3\t2003");
			// The count is 2 although there are three rows, because dst holds only two files.
			Assert.Equal("2 tracks processed.", statusBar.Panels[0].Text);
			// An empty first cell writes a blank title instead of skipping it.
			Assert.Equal("", readTag(first, "Title"));
			Assert.Equal("Band1", readTag(first, "Author"));
			Assert.Equal("2001", readTag(first, "WM/Year"));
			Assert.Equal("Song2", readTag(second, "Title"));
			Assert.Equal("Band2", readTag(second, "Author"));
			// Row two has only two cells, so WM/Year keeps the 1999 that makeSong wrote.
			Assert.Equal("1999", readTag(second, "WM/Year"));
			// The song in src sits outside the imported folder and keeps its title.
			Assert.Equal("Source", readTag(source, "Title"));
		}

		[Fact]
		public void RenameNamesTheFilesFromTheFormatTokens()
		{
			makeSong("dst/01.wma", "Song: 1?", "Band", "1999", "", "", "", "Album");
			// In the expected name, %a is the author, %A the album, %t the title and %y the year.
			// "Song: 1?" becomes "Song- 1", with the colon turned into a hyphen and the question
			// mark dropped.
			Assert.True(iow.RenameFiles("%a - %A - %t (%y)", Path.Combine(dir, "dst")));
			Assert.Equal(new string[] { "Band - Album - Song- 1 (1999).wma" },
				Array.ConvertAll(Directory.GetFiles(Path.Combine(dir, "dst")), Path.GetFileName));
		}

		[Fact]
		public void PreferencesAreSavedAndLoadedAtTheNextStart()
		{
			// LoadPreferences and SavePreferences then use the preferences file in dir, and
			// Dispose restores the old directory.
			Environment.CurrentDirectory = dir;
			Calneria saved = new Calneria();
			saved.LoadPreferences();
			// The & and < check that the value survives the round trip through the saved file.
			saved.Settings["ReadDir"] = "/music/R&B <new>";
			saved.Settings["WriteDir"] = "/ripped";
			saved.Settings["XmlPath"] = "/music/log.xml";
			saved.Settings["FormatString"] = "%y %t";
			saved.SavePreferences();
			Calneria loaded = new Calneria();
			loaded.LoadPreferences();
			foreach (string key in new string[] { "ReadDir", "WriteDir", "XmlPath", "FormatString" })
			{
				Assert.Equal(saved.Settings[key], loaded.Settings[key]);
			}
		}

		[Fact]
		public void StartFillsTheWindowAndTheAboutDialog()
		{
			Environment.CurrentDirectory = dir;
			// The file has no WriteDir, so the form falls back to "c:\\" for txtToDir.
			File.WriteAllText("calneria.xml", "<?xml version=\"1.0\"?><Settings><ReadDir>/music</ReadDir><FormatString>%t</FormatString></Settings>");
			using (CalneriaForm form = new CalneriaForm())
			{
				Assert.Equal("WUMPUSone ID3 Tag Tool", form.Text);
				Assert.Equal("/music", box(form, "txtFromDir"));
				Assert.Equal("%t", box(form, "txtFormatString"));
				Assert.Equal("c:\\", box(form, "txtToDir"));
				Assert.StartsWith("Title\tAuthor\tWM/Year\t", box(form, "txtImport"));
				Assert.Contains("%A - WM/AlbumTitle", box(form, "txtFormatStringIns"));
				// the cut keystroke in the format box is left to the box and keeps the window open
				form.Show();
				Message cut = new Message();
				// ProcessCmdKey is protected, so it is called through reflection on the format box
				// with a default Message.
				typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.Controls.Find("txtFormatString", true)[0], new object[] { cut, Keys.Control | Keys.X });
				Assert.True(form.Visible);
			}
			using (About about = new About(new Calneria()))
			{
				Assert.Equal("1.00", box(about, "lblVersion"));
				Assert.StartsWith("(C) Copyright 2005", box(about, "txtLicense"));
			}
		}
	}
}
