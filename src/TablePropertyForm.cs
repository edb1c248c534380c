/*
 * Lists every field of a table box, with the currently selected ones checked. OK replaces
 * SelectedFields with the checked items and Cancel leaves them as they were. Either way the Closed
 * handler redraws the diagram and rewrites its SQL.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Vsip.GroveKit.SQLView;

namespace Vsip.GroveKit
{
	/// <summary>
	/// Chooses which of a table's fields are selected; OK keeps the checked fields in the table's
	/// column order. The diagram and its SQL text are refreshed when the window closes.
	/// </summary>
	public class TablePropertyForm : System.Windows.Forms.Form
	{
		private TableDef							td;
		private RelationBuilderHelpForm				rbf;
		private System.Windows.Forms.CheckedListBox	fieldList;
		private System.Windows.Forms.Button			okButton;
		private System.Windows.Forms.Button			cancelButton;
		private System.ComponentModel.Container		components = null;

		public TablePropertyForm(TableDef tableDef, RelationBuilderHelpForm diagram)
		{
			InitializeComponent();
			td = tableDef;
			rbf = diagram;
			this.Text = td.Alias + " Property";
			foreach (string field in td.Fields)
				fieldList.Items.Add(field, td.SelectedFields.Contains(field));
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.fieldList = new System.Windows.Forms.CheckedListBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// fieldList
			// 
			this.fieldList.CheckOnClick = true;
			this.fieldList.Location = new System.Drawing.Point(8, 8);
			this.fieldList.Name = "fieldList";
			this.fieldList.Size = new System.Drawing.Size(200, 154);
			this.fieldList.TabIndex = 0;
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(52, 172);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(133, 172);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// TablePropertyForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(216, 204);
			this.Controls.Add(this.fieldList);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TablePropertyForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Closed += new System.EventHandler(this.Form_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		private void okButton_Click(object sender, System.EventArgs e)
		{
			td.SelectedFields.Clear();
			// CheckedItems follow list order, which is td.Fields order. With Fields ID, Name,
			// Price and SelectedFields Price, ID, an unchanged OK gives ID, Price. Checking none
			// leaves SelectedFields empty.
			foreach (object field in fieldList.CheckedItems)
				td.SelectedFields.Add(field);
			this.Close();
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void Form_Closed(object sender, System.EventArgs e)
		{
			rbf.Refresh();
			rbf.SetParentFormSQLText();
		}
	}
}
