using System;
using System.Collections;
using System.Xml;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace DalsaLor
{
	/// <summary>
	/// Summary description for IOWrangler.
	/// </summary>
	public class IOWrangler
	{
		/// <summary>
		/// xWriter holds the log being written between createnewLog and closeNewLog; xReader holds
		/// the log being read between openLog and closeLog.
		/// </summary>
		private XmlTextWriter xWriter;
		private XmlTextReader xReader;
		/// <summary>
		/// The order of allFiles decides which file each log or TSV record is written to.
		/// </summary>
		private ArrayList allFiles=new ArrayList();
		private ArrayList allDirs=new ArrayList();
		/// <summary>
		/// Maps each found subdirectory path to whether its own subdirectories have been listed
		/// yet.
		/// </summary>
		private Hashtable dirStatus=new Hashtable();
		private WMFWrangler wmw;
		private StatusBar statusBar;
		
		public IOWrangler(ref WMFWrangler reader, ref StatusBar bar)
		{
			this.wmw=reader;
			statusBar=bar;
		}
		
		/// <summary>
		/// Exports the tags of every .wma file under rootDir, searched recursively, to xmlPath.
		/// Returns the number of tracks written, or 0 when none were found or the log could not be
		/// created.
		/// </summary>
		public int CreateLogFile(string rootDir, string xmlPath)
		{
			// build array of WMA files in all directories below root
			updateStatus("Scanning Directories...");
			allDirs.Clear();
			dirStatus.Clear();
			allDirs.Add(rootDir);
			getAllSubDirs(rootDir);
			// Sorting puts the files into the log in path order.
			allDirs.Sort();
			allFiles.Clear();
			for (int i=0; i < allDirs.Count; i++)
			{
				addFileList(allDirs[i].ToString());
			}
			if (allFiles.Count == 0) 
			{
				updateStatus("No files found in specified directory.");
				return 0;
			}
			wmw.SongData.Clear();
			if (!createnewLog(xmlPath)) return 0;
			updateStatus("Scanning song data...");
			try
			{
				// for each file in file list
				for (int i=0; i < allFiles.Count; i++)
				{
					// read song data
					wmw.ReadSongFile(allFiles[i].ToString());
					// write data to log
					writeSong();
				}
			}
			finally
			{
				closeNewLog();
			}
			return allFiles.Count;
		}
		
		/// <summary>
		/// Writes log records to the .wma files directly in rootDir, without subfolders, by
		/// position: the nth Track goes to the nth file in name order. Always returns
		/// true.
		/// </summary>
		public bool ReadLogFile(string rootDir, string xmlPath)
		{
			// build array of WMA files in root directory
			allFiles.Clear();
			addFileList(rootDir);
			wmw.SongData.Clear();
			openLog(xmlPath);
			try
			{
				readLog();
			}
			finally
			{
				closeLog();
			}
			return true;
		}
		
		public bool ClearMetadata(string rootDir)
		{
			// build array of WMA files in root directory
			allFiles.Clear();
			addFileList(rootDir);
			wmw.SongData.Clear();
			int recordCount=clearData();
			updateStatus(recordCount.ToString()+" tracks processed.", 0);
			updateStatus("Operation complete.");
			return true;
		}

		public bool RenameFiles(string format, string rootDir)
		{
			// build array of WMA files in root directory
			allFiles.Clear();
			addFileList(rootDir);
			updateStatus("Scanning song data...");
			int recordCount=renameFiles(format);
			updateStatus(recordCount.ToString()+" tracks processed.", 0);
			updateStatus("Operation complete.");
			return true;
		}
		
		/// <summary>
		/// Rows are matched to files by position, the same way as log records.
		/// </summary>
		public void ReadTSV(string rootDir, string text)
		{
			updateStatus("Scanning files...");
			allFiles.Clear();
			addFileList(rootDir);
			updateStatus("Parsing TSV...");
			int recordCount=parseTSV(text);
			updateStatus(recordCount.ToString()+" tracks processed.", 0);
			updateStatus("Operation complete.");
		}
		
		/// <summary>
		/// Builds a header row in SongAttributes order, each name followed by a tab, so the last
		/// column also ends in a tab.
		/// </summary>
		public string GetTSVFields()
		{
			string fieldNames;
			fieldNames="";
			for (int i=0; i <= wmw.SongAttributes.GetUpperBound(0); i++)
			{
				fieldNames=fieldNames+wmw.SongAttributes[i]+"\t";
			}
			return fieldNames;
		}
		
		/// <summary>
		/// Lists the children of rootDir, then keeps making passes until a pass finds no directory
		/// still marked false.
		/// </summary>
		private void getAllSubDirs(string rootDir)
		{
			//	builds array containing complete directory tree 
			//	starting at supplied node.
			bool goAgain=false;
			int dirCount;
			dirCount=addDirList(rootDir);
			if (dirCount>=0) goAgain=true;
			while (goAgain ==true)
			{
				goAgain=checkDirectories();
			}	
		}
		
		private bool checkDirectories()
		{
			//	builds array all unprocessed directories
			//	with single iteration
			//	returns true if other dirs added to list
			bool goAgain=false;
	
			for (int i=0; i < allDirs.Count; i++)
			{
				string dirAt=allDirs[i].ToString();
				try
				{
					// The root has no dirStatus entry, so unboxing its null entry throws and the
					// catch skips it; its children were already listed. Directories added during a
					// pass are reached in that same pass because Count is read on every iteration.
					if ((bool)dirStatus[dirAt]==false)
					{
						addDirList(dirAt);
						dirStatus[dirAt]=true;
						goAgain=true;
					}
				}
				catch {;}
			}
			return goAgain;
		}
		
		private int addDirList(string dir)
		{
			DirectoryInfo[] aDirs;
			int dirCount=0;
			aDirs=getDirs(dir);
			if (aDirs != null)
			{
				// Returns the upper bound, one less than the number found: -1 for none, 0 for one.
				// It also returns 0 when dir is missing.
				dirCount=aDirs.GetUpperBound(0);
				for (int i=0; i<=dirCount; i++)
				{
					allDirs.Add(aDirs[i].FullName);
					// Hashtable.Add throws if the path is already present.
					dirStatus.Add(aDirs[i].FullName, false);
				}
			}
			return dirCount;
		}

		private DirectoryInfo[] getDirs(string dir)
		{	
			DirectoryInfo[] aDirs=null;
			DirectoryInfo dirInfo = new DirectoryInfo(dir);
			if(dirInfo.Exists)
			{
				aDirs=dirInfo.GetDirectories();
			}
			return aDirs;
		}
			
		private int addFileList(string dir)
		{
			FileInfo[] files=getFiles(dir);
			if (files == null) return -1;
			// Returns the file count minus one, or -1 when the directory is missing.
			int fileCount=files.GetUpperBound(0);
			for (int i=0; i<=fileCount; i++)
			{
				allFiles.Add(files[i].Directory+"\\"+files[i].Name);
			}
			return fileCount;
		}
		
		
		
		private FileInfo[] getFiles(string dir)
		{
			FileInfo[] files=null;
			DirectoryInfo dirInfo = new DirectoryInfo(dir);
			if (dirInfo.Exists)
			{
				// Takes only .wma files, in name order ignoring case as Windows lists them; returns
				// null when dir does not exist.
				files=dirInfo.GetFiles("*.wma");
				Array.Sort(files, (a, b) => String.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
			}
			return files;
		}
		
		private void readSong()
		{
			// write start of song record
			xWriter.WriteStartElement("Track");
			string attr;
			string attrName;
			for (int i=0; i <= wmw.SongAttributes.GetUpperBound(0); i++)
			{
				attrName=xmlSafe(wmw.SongAttributes[i]);
				attr=xmlSafe(wmw.SongData[wmw.SongAttributes[i]].ToString());
				xWriter.WriteStartElement("Attribute");
				xWriter.WriteElementString("Name", attrName);
				xWriter.WriteElementString("Value", attr);
				xWriter.WriteEndElement();
			}
			xWriter.WriteEndElement();
		}
		
		private bool createnewLog(string fileName)
		{
			try
			{
				// Writes a UTF-16 log. On failure the message is shown and no writer is left open,
				// so callers must stop.
				xWriter = new XmlTextWriter(fileName, Encoding.Unicode);
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
				return false;
			}
			xWriter.Formatting = Formatting.Indented;
			xWriter.WriteStartDocument();
			xWriter.WriteStartElement("root");
			return true;
		}
		
		private void closeNewLog()
		{
			xWriter.WriteEndElement();
			xWriter.Close();
		}
		
		/// <summary>
		/// Writes one Track element holding a Name/Value pair for each SongAttributes entry, in
		/// that order; a missing SongData key throws.
		/// </summary>
		private void writeSong()
		{
			// write start of song record
			xWriter.WriteStartElement("Track");
			string attr;
			string attrName;
			for (int i=0; i <= wmw.SongAttributes.GetUpperBound(0); i++)
			{
				attrName=xmlSafe(wmw.SongAttributes[i]);
				attr=xmlSafe(wmw.SongData[wmw.SongAttributes[i]].ToString());
				xWriter.WriteStartElement("Attribute");
				xWriter.WriteElementString("Name", attrName);
				xWriter.WriteElementString("Value", attr);
				xWriter.WriteEndElement();
			}
			xWriter.WriteEndElement();
		}
		
		/// <summary>
		/// &amp; must be replaced first, or the &amp; of the entities added afterwards would be
		/// escaped again. XmlTextWriter escapes once more, so "R&amp;B" lands in the file as
		/// "R&amp;amp;amp;B"; the reader returns "R&amp;amp;B" and unXmlSafe restores "R&amp;B".
		/// </summary>
		private string xmlSafe(string inString)
		{
			// replaces all xml specific substrings within a supplied string
			string outString=inString;
			outString=outString.Replace("&", "&amp;");
			outString=outString.Replace(">", "&gt;");
			outString=outString.Replace("<", "&lt;");
			outString=outString.Replace("'", "&apos;");
			outString=outString.Replace("\x22", "&quot;");
			return outString;
		}
		
		
		// Read Log methods
		private void openLog(string fileName)
		{
			xReader= new XmlTextReader(fileName);
			// With no resolver, external DTDs or entities referenced by the log are not fetched.
			xReader.XmlResolver=null;
			// Without whitespace nodes, each Read lands on an element or its text.
			xReader.WhitespaceHandling=WhitespaceHandling.None;
		}
		
		private void readLog()
		{
			string attrName="";
			string attrValue;
			int rCount=0;
			// scan to first song element
			xReader.Read();
			while (xReader.Name != "Track"){
				if (xReader.EOF) break;
				xReader.Read();
			}

			// go until end of file
			while (xReader.EOF==false){
				xReader.Read();
				// The start and end tags of Track both report the name "Track". The first start
				// tag finds SongData empty and does nothing; each later one ends a record.
				switch (xReader.Name) {
					case "Name":
						attrName=xReader.ReadString();
						break;
					case "Value":
						attrValue="";
						// A Value without a preceding Name is skipped. Hashtable.Add throws if a
						// record repeats a name.
						if (attrName !="") 
						{
							attrValue=unXmlSafe(xReader.ReadString());
							wmw.SongData.Add(attrName, attrValue);
							attrName="";
						}
						break;
					case "Track":
						if (wmw.SongData.Count > 0) 
						{
							rCount +=1;
							if (rCount > allFiles.Count)
							{
								MessageBox.Show("Warning! More tracks in XML than in directory.");
								return;
							}
							// found end of song record
							wmw.WriteSongFile(allFiles[rCount-1].ToString());
							wmw.SongData.Clear();
						}
						break;
				}
			}
			if (allFiles.Count > rCount)
			{
				MessageBox.Show("Warning! More tracks in directory than in XML.");
				return;
			}
		}
		
		private void closeLog()
		{
			xReader.Close();
		}
		
		private string unXmlSafe(string inString)
		{
			// replaces all xml specific substrings within a supplied string
			string outString=inString;
			outString=outString.Replace("&gt;", ">");
			outString=outString.Replace("&lt;", "<");
			outString=outString.Replace("&apos;", "'");
			outString=outString.Replace("&quot;", "\x22");
			// & is restored last, so text such as "&lt;" that it uncovers stays as it is.
			outString=outString.Replace("&amp;", "&");
			return outString;
		}
		
		// TSV methods
		private int parseTSV(string text)
		{
			// LF and CR split separately, so CRLF text yields empty rows; these have no tab and
			// are skipped.
			char[] rowDelimiters= new char[2]{'\n', '\r'};
			char[] colDelimiters= new char[1]{'\t'};
			string[] rowValues;
			string[] colValues;
			int recordCount=0;
			int rowCount, colCount;
			rowValues=text.Split(rowDelimiters);
			for (rowCount=0; rowCount <= rowValues.GetUpperBound(0); rowCount++)
			{
				// A row that holds a tab is a record, even with an empty first cell; rows without
				// one are skipped.
				if (rowValues[rowCount].IndexOf('\t') >= 0)
				{
					colValues=rowValues[rowCount].Split(colDelimiters);
					colCount=0;
					wmw.SongData.Clear();
					// Columns map to SongAttributes by position and extra columns are dropped; for
					// example, "Song\tBand" gives Title=Song and Author=Band.
					while (colCount <= colValues.GetUpperBound(0) && colCount <= wmw.SongAttributes.GetUpperBound(0))
					{
						wmw.SongData.Add(wmw.SongAttributes[colCount], colValues[colCount]);
						colCount++;
					}
					if (recordCount < allFiles.Count)
					{
						wmw.WriteSongFile(allFiles[recordCount].ToString());
					}
					else
					{
						updateStatus("Warning: More records than files.");
						return recordCount;
					}
					recordCount++;
				}
				
			}
			updateStatus("Operation complete");
			return recordCount;
		}
		
		/// <summary>
		/// Blanks every attribute of every file in allFiles; returns the file count.
		/// </summary>
		private int clearData()
		{
			wmw.SongData.Clear();
			for (int i=0; i <= wmw.SongAttributes.GetUpperBound(0); i++)
			{
				wmw.SongData.Add(wmw.SongAttributes[i], "");
			}
			for (int i=0; i < allFiles.Count; i++)
			{
				wmw.WriteSongFile(allFiles[i].ToString());
			}
			return allFiles.Count;
		}

		/// <summary>
		/// Panel 1 holds progress messages; panel 0 holds the track counts.
		/// </summary>
		private void updateStatus(string text)
		{
			statusBar.Panels[1].Text=text;
		}
		
		private void updateStatus(string text, int panel)
		{
			statusBar.Panels[panel].Text=text;
		}
		

		
		
		// File Naming methods
		private int renameFiles(string format)
		{
			string oldFN;
			string newFN;
			int recordCount=0;
			for (recordCount=0; recordCount < allFiles.Count; recordCount++)
			{
				// read song data; a file that cannot be opened keeps its name
				if (!wmw.ReadSongFile(allFiles[recordCount].ToString())) continue;
				oldFN=allFiles[recordCount].ToString();
				newFN=buildFN(format, oldFN);
				if (newFN != oldFN)
				{
					renameFile(oldFN, newFN);
				}
			}
			// Counts every file visited, including those whose rename failed or was not needed.
			return recordCount;
		}

		/// <summary>
		/// Keeps the folder and extension and replaces only the base name: "C:\Music\01.wma" with
		/// "%a - %t", Author X and Title Y becomes "C:\Music\X - Y.wma". oldFN must contain a dot.
		/// </summary>
		private string buildFN(string format, string oldFN)
		{
			string newFN;
			string oldPath=oldFN.Substring(0, oldFN.LastIndexOf("\\")+1);
			string oldExt=oldFN.Substring(oldFN.LastIndexOf("."));
			
			newFN=oldPath+replaceTokens(format)+oldExt;
			return newFN;
		}
		
		private string replaceTokens(string orig)
		{
			// replaces supported format tokens with actual ID3 values
			try
			{
				// Replace is case-sensitive, so %a and %A are distinct. Each pass also scans
				// values inserted by earlier passes, so a tag containing "%t" is expanded too. A
				// missing key throws and leaves the remaining tokens as typed.
				orig=orig.Replace("%r", wmw.SongData["WM/ProviderRating"].ToString());
				orig=orig.Replace("%p", wmw.SongData["WM/Publisher"].ToString());
				orig=orig.Replace("%a", wmw.SongData["Author"].ToString());
				orig=orig.Replace("%A", wmw.SongData["WM/AlbumTitle"].ToString());
				orig=orig.Replace("%x", wmw.SongData["WM/AlbumArtist"].ToString());
				orig=orig.Replace("%s", wmw.SongData["WM/ProviderStyle"].ToString());
				orig=orig.Replace("%c", wmw.SongData["WM/Composer"].ToString());
				orig=orig.Replace("%g", wmw.SongData["WM/Genre"].ToString());
				orig=orig.Replace("%t", wmw.SongData["Title"].ToString());
				orig=orig.Replace("%P", wmw.SongData["WM/Provider"].ToString());
				orig=orig.Replace("%y", wmw.SongData["WM/Year"].ToString());
			}
			catch {;}
			// replaces all characters illegal in a filename
			orig=orig.Replace("?", "");
			// Runs after substitution, so tag values cannot add separators or other characters
			// Windows forbids in names; ':' becomes '-'.
			orig=orig.Replace("/", "");
			orig=orig.Replace("\\", "");
			orig=orig.Replace("<", "");
			orig=orig.Replace(">", "");
			orig=orig.Replace("|", "");
			orig=orig.Replace("*", "");
			orig=orig.Replace(":", "-");
			orig=orig.Replace("\x22", "");

			return orig;
		}
		
		/// <summary>
		/// Returns false, with a message, when the source is gone or the target exists; other
		/// failures go only to the console.
		/// </summary>
		private bool renameFile(string oldFN, string newFN)
		{
			// if file already exists, notify and return false
			try
			{
				if (File.Exists(oldFN)==false)
				{
					MessageBox.Show("File "+oldFN+" does not exist.");
					return false;
				}
				if (File.Exists(newFN)==true)
				{
					MessageBox.Show("File "+newFN+" already exists.");
					return false;
				}
				// if not, rename
				File.Move(oldFN, newFN);
			}
			catch (Exception e)
			{
				Console.WriteLine("The process failed: {0}", e.ToString());
				return false;
			}
			return true;
		}
	}
}
