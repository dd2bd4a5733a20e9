using System;
using System.Drawing;
using System.Windows.Forms;
namespace ZEDUpdateManager
{
	public partial class MainForm
	{


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
			this.statusFilename = new System.Windows.Forms.ToolStripStatusLabel();
			this.lblProgress = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
            this.tmrStart = new System.Windows.Forms.Timer(this.components);
            this.pb = new System.Windows.Forms.ProgressBar();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel3,
            this.statusFilename});
            this.statusStrip1.Location = new System.Drawing.Point(0, 237);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(554, 22);
			this.statusStrip1.TabIndex = 5;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel3
			// 
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size =new System.Drawing.Size(37, 17);
            this.toolStripStatusLabel3.Text = "Datei:";
			// 
			// statusFilename
			// 
            this.statusFilename.Name = "statusFilename";
            this.statusFilename.Size = new System.Drawing.Size(0, 17);
 			// 
			// lblProgress
			// 
			this.lblProgress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lblProgress.BackColor = System.Drawing.Color.Cornsilk;
			this.lblProgress.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblProgress.Location = new System.Drawing.Point(12, 41);
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.Size = new System.Drawing.Size(530, 47);
			this.lblProgress.TabIndex = 7;
			this.lblProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label1
			// 
			this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(530, 23);
			this.label1.TabIndex = 6;
			this.label1.Text = "Die Programm-/Datenaktualisierung wird durchgeführt...";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// tmrStart
			// 
			this.tmrStart.Tick += new System.EventHandler(this.tmrStart_Tick);
			// 
			// pb

			this.pb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.pb.Location = new System.Drawing.Point(12, 91);
			this.pb.Name = "pb";
			this.pb.Size = new System.Drawing.Size(530, 23);
			this.pb.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.pb.TabIndex = 8;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(554, 259);			
            this.Controls.Add(this.statusStrip1);
 			this.Controls.Add(this.lblProgress);
			this.Controls.Add(this.label1);
            this.Controls.Add(this.pb);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.Text = "ZED - Update Manager";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion





		private System.Windows.Forms.StatusStrip statusStrip1;

        private ToolStripStatusLabel toolStripStatusLabel3;
		private ToolStripStatusLabel statusFilename;


		private System.Windows.Forms.Label lblProgress;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Timer tmrStart;
		private System.Windows.Forms.ProgressBar pb;

	}
}
