namespace ImageTilerAndPlater
{
	partial class Form1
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
			this.placeList = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// placeList
			// 
			this.placeList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.placeList.Name = "placeList";
			this.placeList.TabIndex = 0;
			// 
			// Form1
			// 
			this.ClientSize = new System.Drawing.Size(900, 300);
			this.Controls.Add(this.placeList);
			this.Name = "Form1";
			this.Text = "Image Tiler and Plater";
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.ListBox placeList;
	}
}
