/*
 * Shows an about dialog whose controls are built by the designer method and then filled in the
 * constructor from a Calneria object: link, version, picture, icon, caption and license text. The
 * close button, Enter and Esc all close it, and clicking the link opens the Calneria URL.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace DalsaLor
{
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cmdClose;
		private System.Windows.Forms.PictureBox picCalneria;
		private System.Windows.Forms.LinkLabel lblLink;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtLicense;
		private System.Windows.Forms.Label lblVersion;
		private Calneria calneria;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public About(Calneria calneriaTemp)
		{
			// Must run first, because it creates every control that the lines below wire up or
			// fill.
			InitializeComponent();
			calneria=calneriaTemp;
			cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
			lblLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblLink_LinkClicked);
			CancelButton=cmdClose;
			// Both keys press cmdClose, so Enter and Esc close the dialog through its Click
			// handler.
			AcceptButton=cmdClose;
			// configure form customizable elements
			lblLink.Text=calneria.LinkURL;
			// Links[0] is the label's default link; the click handler opens calneria.LinkURL
			// directly rather than reading this LinkData.
			lblLink.Links[0].LinkData=calneria.LinkURL;
			lblLink.Links[0].Enabled=true;
			lblVersion.Text=calneria.Version;
			setAboutText();
			picCalneria.Image=calneria.CalneriaGraphic;
			Icon=calneria.CalneriaIcon;
			// Replaces the designer caption with the title from Calneria.
			this.Text=calneria.Title;
			txtLicense.Text=calneria.CalneriaLicense;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				this.cmdClose.Click -= new System.EventHandler(cmdClose_Click);
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.cmdClose = new System.Windows.Forms.Button();
			this.picCalneria = new System.Windows.Forms.PictureBox();
			this.lblLink = new System.Windows.Forms.LinkLabel();
			this.label2 = new System.Windows.Forms.Label();
			this.txtLicense = new System.Windows.Forms.TextBox();
			this.lblVersion = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cmdClose
			// 
			this.cmdClose.Location = new System.Drawing.Point(252, 180);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new System.Drawing.Size(84, 36);
			this.cmdClose.TabIndex = 0;
			this.cmdClose.Text = "Close";
			// 
			// picCalneria
			// 
			this.picCalneria.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.picCalneria.Location = new System.Drawing.Point(6, 54);
			this.picCalneria.Name = "picCalneria";
			this.picCalneria.Size = new System.Drawing.Size(120, 120);
			this.picCalneria.TabIndex = 1;
			this.picCalneria.TabStop = false;
			// 
			// lblLink
			// 
			this.lblLink.AutoSize = true;
			this.lblLink.LinkColor = System.Drawing.Color.Red;
			this.lblLink.Location = new System.Drawing.Point(6, 36);
			this.lblLink.Name = "lblLink";
			this.lblLink.Size = new System.Drawing.Size(155, 16);
			this.lblLink.TabIndex = 2;
			this.lblLink.TabStop = true;
			this.lblLink.Text = "http://www.tagtool.example";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Arial", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.Location = new System.Drawing.Point(6, 6);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(280, 28);
			this.label2.TabIndex = 4;
			this.label2.Text = "WUMPUSone ID3 Tag Tool";
			// 
			// txtLicense
			// 
			this.txtLicense.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtLicense.Location = new System.Drawing.Point(132, 54);
			this.txtLicense.Multiline = true;
			this.txtLicense.Name = "txtLicense";
			this.txtLicense.ReadOnly = true;
			this.txtLicense.Size = new System.Drawing.Size(204, 120);
			this.txtLicense.TabIndex = 5;
			this.txtLicense.Text = "";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(186, 36);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(144, 15);
			this.lblVersion.TabIndex = 6;
			this.lblVersion.Text = "Version";
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// About
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(340, 220);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.txtLicense);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lblLink);
			this.Controls.Add(this.picCalneria);
			this.Controls.Add(this.cmdClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "About";
			this.Text = "About";
			this.ResumeLayout(false);

		}
		#endregion

		private void cmdClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void setAboutText()
		{
			string aboutText;
			aboutText="(C) Copyright 2005 Jane Sample. All rights reserved.";
			txtLicense.Text=aboutText;
		}

		private void lblLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Passes the URL to the shell, which opens it with its default handler.
			Process.Start(calneria.LinkURL);
		}

	}
}
