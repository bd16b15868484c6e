using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Text;
using System.Collections;
using System.Windows.Forms;

namespace DalsaLor
{
	/// <summary>
	/// Summary description for Calneria.
	/// </summary>
	public class Calneria
	{
		public Icon CalneriaIcon;
		public System.Drawing.Image CalneriaGraphic;
		public string CalneriaLicense;
		private XmlTextWriter xWriter;
		private XmlTextReader xReader;
		public string Version="1.00";
		public string LinkURL="www.tagtool.example";
		public string Title="WUMPUSone ID3 Tag Tool";
		/// <summary>
		/// Holds ReadDir, WriteDir, XmlPath and FormatString. SavePreferences needs all four, so
		/// LoadPreferences must run first.
		/// </summary>
		public Hashtable Settings=new Hashtable();
		private string workingDirectory;
		private string calneriaGraphicRes="DalsaLor.calneria.bmp";
		private string calneriaIconRes="DalsaLor.App.ico";
		private string calneriaLicenseRes="DalsaLor.license.txt";
		
		public Calneria()
		{
			// Captured once, so saves go here even if the working directory later changes.
			workingDirectory = Environment.CurrentDirectory;
			getResources();
		}

		/// <summary>
		/// Resource names are the namespace plus the file name and must match the embedded files; a
		/// missing one yields a null stream and the load throws.
		/// </summary>
		private void getResources()
		{
			// load embedded graphic, icon and license text
			Assembly assembly = Assembly.GetExecutingAssembly();
			Stream stream;
			stream= assembly.GetManifestResourceStream(calneriaGraphicRes);
			CalneriaGraphic=Image.FromStream(stream);
			stream= assembly.GetManifestResourceStream(calneriaIconRes);
			CalneriaIcon= new Icon(stream);
			stream= assembly.GetManifestResourceStream(calneriaLicenseRes);
			StreamReader sr=new StreamReader(stream);
			CalneriaLicense=sr.ReadToEnd();
		}
		
		public void SavePreferences()
		{
			try
			{
				// Overwrites any earlier file; on failure nothing is written.
				xWriter = new XmlTextWriter(workingDirectory+"\\calneria.xml", Encoding.Unicode);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Could not save preferences. "+ex.Message);
				return;
			}
			xWriter.Formatting = Formatting.Indented;
			xWriter.WriteStartDocument();
			xWriter.WriteStartElement("Settings");
			writePrefs();
			xWriter.Close();
		}
		
		private void writePrefs()
		{
			// Values are escaped here and escaped again by the writer; LoadPreferences undoes the
			// extra layer with unXmlSafe.
			xWriter.WriteElementString("XmlPath", xmlSafe(Settings["XmlPath"].ToString()));
			xWriter.WriteElementString("ReadDir", xmlSafe(Settings["ReadDir"].ToString()));
			xWriter.WriteElementString("WriteDir", xmlSafe(Settings["WriteDir"].ToString()));
			xWriter.WriteElementString("FormatString", xmlSafe(Settings["FormatString"].ToString()));
		}
		
		public void LoadPreferences()
		{
			// Defaults are added first, so a missing file or element keeps them. Add throws if
			// this runs twice.
			Settings.Add("ReadDir", "c:\\");
			Settings.Add("WriteDir", "c:\\");
			Settings.Add("XmlPath", "c:\\");
			Settings.Add("FormatString", @"%a - %t");
			try
			{
				xReader = new XmlTextReader(Environment.CurrentDirectory+"\\calneria.xml");
				xReader.XmlResolver = null;
				xReader.Read();
			}
			catch
			{
				// no readable preferences file: release it and keep the defaults
				xReader.Close();
				return;
			}
			// read to start node
			while (xReader.Name != "Settings" && xReader.EOF == false)
			{
				xReader.Read();
			}
			// if root found, read all attribute fields on pairs
			if (xReader.EOF == false)
			{
				while (xReader.EOF == false)
				{
					xReader.Read();
					// Whitespace nodes have an empty name and are skipped. ReadString leaves the
					// reader on the end tag, which the next Read passes. Every named element is
					// stored, including unknown ones.
					if (xReader.Name != "")
					{
						Settings[unXmlSafe(xReader.Name)]=unXmlSafe(xReader.ReadString());
					}
				}
			}
			xReader.Close();
		}

		private string xmlSafe(string inString)
		{
			// replaces all xml specific substrings within a supplied string
			string outString=inString;
			// & is replaced first, so entities added afterwards are not escaped twice.
			outString=outString.Replace("&", "&amp;");
			outString=outString.Replace(">", "&gt;");
			outString=outString.Replace("<", "&lt;");
			outString=outString.Replace("'", "&apos;");
			outString=outString.Replace("\x22", "&quot;");
			return outString;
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
	}
}
