/*
 * Loads the stored connection string into a text box. OK writes the box back and tells the owner
 * to reset, while Cancel or Escape just closes the dialog.
 */
using System;
using System.Windows.Forms;

namespace Vsip.GroveKit
{
	/// <summary>
	/// Edits the database connection string kept in the tool's settings file; OK saves it and
	/// reloads the owner's table list, Cancel changes nothing.
	/// </summary>
	public class PropForm : System.Windows.Forms.Form
	{
		private GroveToolsCTR owner;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox connString;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		public PropForm(GroveToolsCTR ctr)
		{
			InitializeComponent();
			owner = ctr;
			connString.Text = ToolUtil.Instance().GetDbConnString();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.connString = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(400, 16);
			this.label1.Text = "Database Connection String:";
			// 
			// connString
			// 
			this.connString.Location = new System.Drawing.Point(8, 28);
			this.connString.Name = "connString";
			this.connString.Size = new System.Drawing.Size(400, 20);
			this.connString.TabIndex = 0;
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(252, 60);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(333, 60);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			// 
			// PropForm
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(416, 92);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.connString);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PropForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Database Settings";
			this.ResumeLayout(false);
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			ToolUtil.Instance().SaveDbConnString(connString.Text);
			// The text is saved before ResetCurrentItems runs, so the setting already holds the
			// new value when the owner reloads.
			this.DialogResult = DialogResult.OK;
			owner.ResetCurrentItems();
		}
	}
}
