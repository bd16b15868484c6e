/*
 * A Windows Forms dialog collects a source folder, a destination folder, an XML path and a rename
 * format string, and passes them to IOWrangler calls chosen by the active tab and radio button.
 * Calneria supplies the window title, icon and saved settings. The settings are loaded in the
 * constructor and written back when the form closes. Before calling IOWrangler, each action runs
 * checkParameters, which shows a message box and stops the action if a required field is blank.
 * Results appear in the two-panel status bar, which IOWrangler also receives.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DalsaLor
{
	/// <summary>
	/// Simple GUI front-end that uses the Windows Media SDK to log/write back
	///   Windows Media metadata based on an XML file and to populate metadata
	///   from an Excel spreadsheet in TSV format.
	/// </summary>
	public class CalneriaForm : System.Windows.Forms.Form
	{
		#region private_data
		/// <summary>
		/// Created in the field initializer so it already exists when the constructor passes it by
		/// reference to IOWrangler.
		/// </summary>
		private WMFWrangler wmw = new WMFWrangler();
		private System.Windows.Forms.Button cmdSelectXML;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtXMLPath;
		private System.Windows.Forms.RadioButton radRead;
		private System.Windows.Forms.RadioButton radWrite;
		private System.Windows.Forms.Button cmdProcess;

		// used to manage input and output of metadata
		private IOWrangler iow;
		
		private System.Windows.Forms.Label lblDir;
		private System.Windows.Forms.StatusBar statusBar;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel2;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage backupTags;
		private System.Windows.Forms.TabPage excelImport;
		private System.Windows.Forms.TabPage renameFiles;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem miAbout;
		private System.Windows.Forms.MenuItem miExit;
		private System.Windows.Forms.TextBox txtImport;
		private System.Windows.Forms.Button cmdImport;
		private System.Windows.Forms.RadioButton radClear;
		private System.Windows.Forms.Button cmdRename;
		private System.Windows.Forms.TextBox txtFormatString;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtFormatStringIns;
		private System.Windows.Forms.TextBox txtFromDir;
		private System.Windows.Forms.Button cmdSelectFromDir;
		private System.Windows.Forms.Button cmdSelectToDir;
		private System.Windows.Forms.Label lblDestPath;
		private System.Windows.Forms.TextBox txtToDir;

		/// <summary>
		///    Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Holds the persisted Settings table plus the title and icon applied to the form. It is
		/// also handed to the About dialog.
		/// </summary>
		private Calneria calneria;
		#endregion

		#region constructor
		public CalneriaForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// must be initialized after InitializeComponent call
			iow = new IOWrangler(ref wmw, ref statusBar);

			// Must exist before LoadPreferences and the Settings reads below. It is constructed
			// here and loaded only after the handlers are wired.
			calneria = new Calneria();

			// create event listeners
			miExit.Click += new EventHandler(this.miExit_Click);
			miAbout.Click += new EventHandler(this.miAbout_Click);
			cmdProcess.Click += new EventHandler(this.cmdProcess_Click);
			cmdImport.Click += new EventHandler(this.cmdImport_Click);
			cmdSelectFromDir.Click += new EventHandler(this.cmdSelectFromDir_Click);
			cmdSelectToDir.Click += new EventHandler(this.cmdSelectToDir_Click);
			cmdSelectXML.Click += new EventHandler(this.cmdSelectXML_Click);
			cmdRename.Click += new EventHandler(this.cmdRename_Click);
			// All three radio buttons route to updateMode, so the process button's caption follows
			// whichever mode becomes checked.
			radRead.CheckedChanged += new EventHandler(this.radRead_CheckedChanged);
			radClear.CheckedChanged += new EventHandler(this.radClear_CheckedChanged);
			radWrite.CheckedChanged += new EventHandler(this.radWrite_CheckedChanged);

			// load our preferences
			calneria.LoadPreferences();

			// apply our loaded preferences to our form
			this.Text = calneria.Title;
			this.Icon = calneria.CalneriaIcon;
			// These keys are the same ones OnClosing writes back, so the folders, XML path and
			// format string survive between runs.
			this.txtFromDir.Text = calneria.Settings["ReadDir"].ToString();
			this.txtToDir.Text = calneria.Settings["WriteDir"].ToString();
			this.txtXMLPath.Text = calneria.Settings["XmlPath"].ToString();
			this.txtFormatString.Text = calneria.Settings["FormatString"].ToString();
			// Depends on iow, so it has to stay after the IOWrangler construction above.
			this.txtImport.Text = iow.GetTSVFields();
			// The read-only help box lists each single-letter placeholder accepted in the rename
			// format string next to the tag it stands for. Case matters: %a and %A, and %p and %P,
			// name different tags.
			txtFormatStringIns.Text = "Example: \"%a - %t\"\r\n\r\n";
			txtFormatStringIns.Text += "%r - WM/ProviderRating\r\n%p - WM/Publisher\r\n%a - Author\r\n";
			txtFormatStringIns.Text += "%A - WM/AlbumTitle\r\n%x - WM/AlbumArtist\r\n%s - WM/ProviderStyle\r\n";
			txtFormatStringIns.Text += "%c - WM/Composer\r\n%g - WM/Genre\r\n%t - Title\r\n";
			txtFormatStringIns.Text += "%P - WM/Provider\r\n%y - WM/Year";
		}
		#endregion

		#region dispose
		/// <summary>
		///  Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// remove eventListeners
			if (disposing)
			{
				// Handlers are detached only when disposing is true, meaning an explicit Dispose
				// call, not finalization. A delegate built from the same target and method
				// compares equal, so -= removes the one added in the constructor.
				miExit.Click -= new EventHandler(this.miExit_Click);
				miAbout.Click -= new EventHandler(this.miAbout_Click);
				cmdProcess.Click -= new EventHandler(this.cmdProcess_Click);
				cmdImport.Click -= new EventHandler(this.cmdImport_Click);
				cmdSelectFromDir.Click -= new EventHandler(this.cmdSelectFromDir_Click);
				cmdSelectToDir.Click -= new EventHandler(this.cmdSelectToDir_Click);
				cmdSelectXML.Click -= new EventHandler(this.cmdSelectXML_Click);
				radRead.CheckedChanged -= new EventHandler(this.radRead_CheckedChanged);

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.cmdProcess = new System.Windows.Forms.Button();
            this.txtFromDir = new System.Windows.Forms.TextBox();
            this.lblDir = new System.Windows.Forms.Label();
            this.cmdSelectFromDir = new System.Windows.Forms.Button();
            this.cmdSelectXML = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.txtXMLPath = new System.Windows.Forms.TextBox();
            this.radRead = new System.Windows.Forms.RadioButton();
            this.radWrite = new System.Windows.Forms.RadioButton();
            this.statusBar = new System.Windows.Forms.StatusBar();
            this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
            this.statusBarPanel2 = new System.Windows.Forms.StatusBarPanel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.backupTags = new System.Windows.Forms.TabPage();
            this.radClear = new System.Windows.Forms.RadioButton();
            this.excelImport = new System.Windows.Forms.TabPage();
            this.cmdImport = new System.Windows.Forms.Button();
            this.txtImport = new System.Windows.Forms.TextBox();
            this.renameFiles = new System.Windows.Forms.TabPage();
            this.txtFormatStringIns = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtFormatString = new System.Windows.Forms.TextBox();
            this.cmdRename = new System.Windows.Forms.Button();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.miExit = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.miAbout = new System.Windows.Forms.MenuItem();
            this.txtToDir = new System.Windows.Forms.TextBox();
            this.cmdSelectToDir = new System.Windows.Forms.Button();
            this.lblDestPath = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.backupTags.SuspendLayout();
            this.excelImport.SuspendLayout();
            this.renameFiles.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdProcess
            // 
            this.cmdProcess.Location = new System.Drawing.Point(276, 126);
            this.cmdProcess.Name = "cmdProcess";
            this.cmdProcess.Size = new System.Drawing.Size(168, 36);
            this.cmdProcess.TabIndex = 4;
            this.cmdProcess.Text = "Log Metadata";
            // 
            // txtFromDir
            // 
            this.txtFromDir.Location = new System.Drawing.Point(6, 24);
            this.txtFromDir.Name = "txtFromDir";
            this.txtFromDir.ReadOnly = true;
            this.txtFromDir.Size = new System.Drawing.Size(426, 20);
            this.txtFromDir.TabIndex = 5;
            this.txtFromDir.TabStop = false;
            this.txtFromDir.Text = "";
            // 
            // lblDir
            // 
            this.lblDir.AutoSize = true;
            this.lblDir.Location = new System.Drawing.Point(6, 6);
            this.lblDir.Name = "lblDir";
            this.lblDir.Size = new System.Drawing.Size(66, 16);
            this.lblDir.TabIndex = 6;
            this.lblDir.Text = "Source Path";
            // 
            // cmdSelectFromDir
            // 
            this.cmdSelectFromDir.Location = new System.Drawing.Point(432, 24);
            this.cmdSelectFromDir.Name = "cmdSelectFromDir";
            this.cmdSelectFromDir.Size = new System.Drawing.Size(22, 22);
            this.cmdSelectFromDir.TabIndex = 2;
            this.cmdSelectFromDir.Text = "...";
            // 
            // cmdSelectXML
            // 
            this.cmdSelectXML.Location = new System.Drawing.Point(426, 48);
            this.cmdSelectXML.Name = "cmdSelectXML";
            this.cmdSelectXML.Size = new System.Drawing.Size(22, 22);
            this.cmdSelectXML.TabIndex = 3;
            this.cmdSelectXML.Text = "...";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(49, 16);
            this.label2.TabIndex = 9;
            this.label2.Text = "XML File";
            // 
            // txtXMLPath
            // 
            this.txtXMLPath.Location = new System.Drawing.Point(6, 48);
            this.txtXMLPath.Name = "txtXMLPath";
            this.txtXMLPath.ReadOnly = true;
            this.txtXMLPath.Size = new System.Drawing.Size(420, 20);
            this.txtXMLPath.TabIndex = 8;
            this.txtXMLPath.TabStop = false;
            this.txtXMLPath.Text = "";
            // 
            // radRead
            // 
            this.radRead.Checked = true;
            this.radRead.Location = new System.Drawing.Point(6, 6);
            this.radRead.Name = "radRead";
            this.radRead.Size = new System.Drawing.Size(136, 24);
            this.radRead.TabIndex = 0;
            this.radRead.TabStop = true;
            this.radRead.Text = "Scan Source Files";
            // 
            // radWrite
            // 
            this.radWrite.Location = new System.Drawing.Point(144, 6);
            this.radWrite.Name = "radWrite";
            this.radWrite.Size = new System.Drawing.Size(144, 24);
            this.radWrite.TabIndex = 1;
            this.radWrite.Text = "Update Ripped Files";
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 297);
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
                                                                                          this.statusBarPanel1,
                                                                                          this.statusBarPanel2});
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(466, 22);
            this.statusBar.SizingGrip = false;
            this.statusBar.TabIndex = 11;
            // 
            // statusBarPanel1
            // 
            this.statusBarPanel1.Width = 125;
            // 
            // statusBarPanel2
            // 
            this.statusBarPanel2.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.statusBarPanel2.Width = 341;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.backupTags);
            this.tabControl1.Controls.Add(this.excelImport);
            this.tabControl1.Controls.Add(this.renameFiles);
            this.tabControl1.Location = new System.Drawing.Point(6, 96);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(456, 192);
            this.tabControl1.TabIndex = 12;
            // 
            // backupTags
            // 
            this.backupTags.Controls.Add(this.radClear);
            this.backupTags.Controls.Add(this.label2);
            this.backupTags.Controls.Add(this.txtXMLPath);
            this.backupTags.Controls.Add(this.radRead);
            this.backupTags.Controls.Add(this.radWrite);
            this.backupTags.Controls.Add(this.cmdProcess);
            this.backupTags.Controls.Add(this.cmdSelectXML);
            this.backupTags.Location = new System.Drawing.Point(4, 22);
            this.backupTags.Name = "backupTags";
            this.backupTags.Size = new System.Drawing.Size(448, 166);
            this.backupTags.TabIndex = 0;
            this.backupTags.Text = "Backup & Restore Tags";
            // 
            // radClear
            // 
            this.radClear.Location = new System.Drawing.Point(288, 6);
            this.radClear.Name = "radClear";
            this.radClear.Size = new System.Drawing.Size(144, 24);
            this.radClear.TabIndex = 10;
            this.radClear.Text = "Clear Tags";
            // 
            // excelImport
            // 
            this.excelImport.Controls.Add(this.cmdImport);
            this.excelImport.Controls.Add(this.txtImport);
            this.excelImport.Location = new System.Drawing.Point(4, 22);
            this.excelImport.Name = "excelImport";
            this.excelImport.Size = new System.Drawing.Size(448, 166);
            this.excelImport.TabIndex = 1;
            this.excelImport.Text = "Excel Import";
            // 
            // cmdImport
            // 
            this.cmdImport.Location = new System.Drawing.Point(276, 128);
            this.cmdImport.Name = "cmdImport";
            this.cmdImport.Size = new System.Drawing.Size(168, 36);
            this.cmdImport.TabIndex = 10;
            this.cmdImport.Text = "Update Tags";
            // 
            // txtImport
            // 
            this.txtImport.Location = new System.Drawing.Point(0, 0);
            this.txtImport.Multiline = true;
            this.txtImport.Name = "txtImport";
            this.txtImport.Size = new System.Drawing.Size(444, 126);
            this.txtImport.TabIndex = 0;
            this.txtImport.Text = "";
            // 
            // renameFiles
            // 
            this.renameFiles.Controls.Add(this.txtFormatStringIns);
            this.renameFiles.Controls.Add(this.label1);
            this.renameFiles.Controls.Add(this.txtFormatString);
            this.renameFiles.Controls.Add(this.cmdRename);
            this.renameFiles.Location = new System.Drawing.Point(4, 22);
            this.renameFiles.Name = "renameFiles";
            this.renameFiles.Size = new System.Drawing.Size(448, 166);
            this.renameFiles.TabIndex = 2;
            this.renameFiles.Text = "Rename Based on Tags";
            // 
            // txtFormatStringIns
            // 
            this.txtFormatStringIns.Location = new System.Drawing.Point(6, 48);
            this.txtFormatStringIns.Multiline = true;
            this.txtFormatStringIns.Name = "txtFormatStringIns";
            this.txtFormatStringIns.ReadOnly = true;
            this.txtFormatStringIns.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtFormatStringIns.Size = new System.Drawing.Size(432, 72);
            this.txtFormatStringIns.TabIndex = 8;
            this.txtFormatStringIns.TabStop = false;
            this.txtFormatStringIns.Text = "";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 16);
            this.label1.TabIndex = 7;
            this.label1.Text = "Format String";
            // 
            // txtFormatString
            // 
            this.txtFormatString.Location = new System.Drawing.Point(6, 24);
            this.txtFormatString.Name = "txtFormatString";
            this.txtFormatString.Size = new System.Drawing.Size(432, 20);
            this.txtFormatString.TabIndex = 0;
            this.txtFormatString.TabStop = false;
            this.txtFormatString.Text = "";
            // 
            // cmdRename
            // 
            this.cmdRename.Location = new System.Drawing.Point(276, 126);
            this.cmdRename.Name = "cmdRename";
            this.cmdRename.Size = new System.Drawing.Size(168, 36);
            this.cmdRename.TabIndex = 5;
            this.cmdRename.Text = "Rename Files";
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.menuItem1,
                                                                                       this.menuItem2});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.miExit});
            this.menuItem1.Text = "&File";
            // 
            // miExit
            // 
            this.miExit.Index = 0;
            this.miExit.Shortcut = System.Windows.Forms.Shortcut.CtrlQ;
            this.miExit.Text = "E&xit";
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                       this.miAbout});
            this.menuItem2.Text = "&Help";
            // 
            // miAbout
            // 
            this.miAbout.Index = 0;
            this.miAbout.Shortcut = System.Windows.Forms.Shortcut.F1;
            this.miAbout.Text = "&About Calneria...";
            // 
            // txtToDir
            // 
            this.txtToDir.Location = new System.Drawing.Point(6, 66);
            this.txtToDir.Name = "txtToDir";
            this.txtToDir.ReadOnly = true;
            this.txtToDir.Size = new System.Drawing.Size(426, 20);
            this.txtToDir.TabIndex = 14;
            this.txtToDir.TabStop = false;
            this.txtToDir.Text = "";
            // 
            // cmdSelectToDir
            // 
            this.cmdSelectToDir.Location = new System.Drawing.Point(432, 66);
            this.cmdSelectToDir.Name = "cmdSelectToDir";
            this.cmdSelectToDir.Size = new System.Drawing.Size(22, 22);
            this.cmdSelectToDir.TabIndex = 13;
            this.cmdSelectToDir.Text = "...";
            // 
            // lblDestPath
            // 
            this.lblDestPath.AutoSize = true;
            this.lblDestPath.Location = new System.Drawing.Point(6, 48);
            this.lblDestPath.Name = "lblDestPath";
            this.lblDestPath.Size = new System.Drawing.Size(54, 16);
            this.lblDestPath.TabIndex = 15;
            this.lblDestPath.Text = "Dest Path";
            // 
            // CalneriaForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(466, 319);
            this.Controls.Add(this.lblDestPath);
            this.Controls.Add(this.txtToDir);
            this.Controls.Add(this.cmdSelectToDir);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.statusBar);
            this.Controls.Add(this.txtFromDir);
            this.Controls.Add(this.lblDir);
            this.Controls.Add(this.cmdSelectFromDir);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "CalneriaForm";
            this.Text = "Calneria v0.95 ALPHA";
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel2)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.backupTags.ResumeLayout(false);
            this.excelImport.ResumeLayout(false);
            this.renameFiles.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region static_functions
		/// <summary>
		///  The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Runs the message loop on this STA thread and returns once the form has closed.
			Application.Run(new CalneriaForm());
		}
		#endregion

		#region eventListeners
		private void cmdImport_Click(object sender, System.EventArgs e)
		{
			this.importMetadata();
		}

		private void cmdSelectFromDir_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog fbd = new FolderBrowserDialog();

			// Starts the browser at the current folder. If the dialog is cancelled, the text box
			// keeps its old value.
			fbd.SelectedPath = txtFromDir.Text;

			if (fbd.ShowDialog() == DialogResult.OK)
			{
				txtFromDir.Text = fbd.SelectedPath;
			}
		}

		private void cmdSelectToDir_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog fbd = new FolderBrowserDialog();

			fbd.SelectedPath = txtToDir.Text;

			if (fbd.ShowDialog() == DialogResult.OK)
			{
				txtToDir.Text = fbd.SelectedPath;
			}
		}

		private void cmdSelectXML_Click(object sender, EventArgs e)
		{
			// In scan mode the XML file is written, so a save dialog is used. Both restore and
			// clear modes fall through to an open dialog for an existing file.
			if(radRead.Checked)
			{
				SaveFileDialog sfd = new SaveFileDialog();
				
				sfd.InitialDirectory = txtXMLPath.Text;
				sfd.Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*";
				
				if (sfd.ShowDialog() == DialogResult.OK)
				{
					txtXMLPath.Text = sfd.FileName;
				}
			}
			else
			{
				OpenFileDialog ofd = new OpenFileDialog();
				
				ofd.InitialDirectory = "c:\\" ;
				ofd.Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*" ;
				if (ofd.ShowDialog() == DialogResult.OK)
				{
					txtXMLPath.Text = ofd.FileName;
				}
			}
		}

		/// <summary>
		/// Clear is the fallback branch, taken whenever neither scan nor update is checked.
		/// </summary>
		private void cmdProcess_Click(object sender, EventArgs e)
		{
			if(radRead.Checked)
			{
				this.logMetadata();
			}
			else if(radWrite.Checked)
			{
				this.restoreMetadata();
			}
			else
			{
				this.clearMetadata();
			}
		}

		private void cmdRename_Click(object sender, System.EventArgs e)
		{
			this.procRenameFiles();
		}

		private void miExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void miAbout_Click(object sender, System.EventArgs e)
		{
			About frmAbout = new About(calneria);

			frmAbout.ShowDialog();
		}

		private void radRead_CheckedChanged(object sender, System.EventArgs e)
		{
			this.updateMode();
		}

		private void radClear_CheckedChanged(object sender, System.EventArgs e)
		{
			this.updateMode();
		}

		private void radWrite_CheckedChanged(object sender, System.EventArgs e)
		{
			this.updateMode();
		}
		
		/// <summary>
		/// Settings are copied from the text boxes and saved before base.OnClosing raises the
		/// Closing event.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			calneria.Settings["XmlPath"] = this.txtXMLPath.Text;
			calneria.Settings["FormatString"] = this.txtFormatString.Text;
			calneria.Settings["ReadDir"] = this.txtFromDir.Text;
			calneria.Settings["WriteDir"] = this.txtToDir.Text;
			
			calneria.SavePreferences();

			base.OnClosing(e);
		}
		#endregion

		#region private_functions
		private void importMetadata()
		{
			// Only the destination folder is required. If the pasted text is blank, the method
			// returns without any message. The folder is trimmed, but the pasted rows are passed
			// untrimmed.
			if(this.checkParameters(false, true, false) && this.txtImport.Text.Trim() != "")
			{
				iow.ReadTSV(this.txtToDir.Text.Trim(), this.txtImport.Text);
			}
		}

		private void logMetadata()
		{
			if(this.checkParameters(true, false, true))
			{
				// The returned count goes to the left panel. The right panel changes only for a
				// count above zero, so a zero result leaves any earlier message in place.
				int records = iow.CreateLogFile(this.txtFromDir.Text.Trim(), this.txtXMLPath.Text.Trim());

				statusBar.Panels[0].Text = records.ToString() + " files processed.";
				if(records > 0)
				{
					statusBar.Panels[1].Text = "Operation complete.";
				}
			}
		}

		private void restoreMetadata()
		{
			if(this.checkParameters(false, true, true))
			{
				// ReadLogFile returns a success flag. A false result leaves the right status panel
				// unchanged.
				if(iow.ReadLogFile(this.txtToDir.Text.Trim(), this.txtXMLPath.Text.Trim()))
				{
					statusBar.Panels[1].Text = "Operation complete.";
				}
			}
		}

		private void procRenameFiles()
		{
			if(this.checkParameters(false, true, false))
			{
				// The format string is trimmed, so leading or trailing spaces typed by the user
				// never reach the renamer.
				iow.RenameFiles(this.txtFormatString.Text.Trim(), this.txtToDir.Text.Trim());
			}
		}

		private void clearMetadata()
		{
			if(this.checkParameters(false, true, false))
			{
				iow.ClearMetadata(this.txtToDir.Text.Trim());
			}
		}

		/// <summary>
		/// Checks run in a fixed order: source, destination, then XML. Only the first failure is
		/// reported. For example, checkParameters(false, true, true) with both destination and XML
		/// blank shows just the destination message and returns false. Text made only of whitespace
		/// counts as blank.
		/// </summary>
		private bool checkParameters(bool checkFrom, bool checkTo, bool checkXML)
		{			
			if(checkFrom && this.txtFromDir.Text.Trim().Length == 0)
			{
				MessageBox.Show("You must select a from directory.");
				return false;
			}
			
			if(checkTo && this.txtToDir.Text.Trim().Length == 0)
			{
				MessageBox.Show("You must select a destination directory.");
				return false;
			}

			if(checkXML && this.txtXMLPath.Text.Trim().Length == 0)
			{
				MessageBox.Show("You must specify an XML file.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// The captions mirror the branch order in cmdProcess_Click, so the button label always
		/// names the action that clicking it will run.
		/// </summary>
		private void updateMode()
		{
			if(this.radRead.Checked)
			{
				this.cmdProcess.Text = "Log Metadata";
			}
			else if(this.radWrite.Checked)
			{
				this.cmdProcess.Text = "Restore Metadata";
			}
			else
			{
				this.cmdProcess.Text = "Clear Metadata";
			}
		}
		#endregion
	}
}
