/*
 * Edits a RelationDef in place. The combo writes RelationType on each change, Remove deletes from
 * RelationDetails, and Add opens RelationDetailHelpForm modally and then relists the conditions.
 * No copy is kept, so closing undoes nothing; closing instead redraws the diagram and rewrites its
 * SQL.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Vsip.GroveKit.SQLView;

namespace Vsip.GroveKit
{
	/// <summary>
	/// Shows a relation's join type and join conditions; every change applies at once, and the
	/// diagram and its SQL text are refreshed when the window closes.
	/// </summary>
	public class RelationPropertyHelpForm : System.Windows.Forms.Form
	{
		private RelationDef							rd;
		private RelationBuilderHelpForm				rbf;
		private System.Windows.Forms.ComboBox		joinType;
		private System.Windows.Forms.ListBox		detailList;
		private System.Windows.Forms.Button			addButton;
		private System.Windows.Forms.Button			removeButton;
		private System.Windows.Forms.Button			closeButton;
		private System.ComponentModel.Container		components = null;

		public RelationPropertyHelpForm(RelationDef relationDef, RelationBuilderHelpForm diagram)
		{
			InitializeComponent();
			rd = relationDef;
			rbf = diagram;
			this.Text = rd.Name + " Property";
			// Selecting the stored type fires joinType_SelectedIndexChanged, which writes the same
			// value back.
			joinType.SelectedItem = rd.RelationType;
			FillDetails();
		}

		/// <summary>
		/// Each condition is listed as "left.field compare right.field", using the relation's
		/// aliases.
		/// </summary>
		private void FillDetails()
		{
			string[] tn = rd.Name.Split(new char[]{':'}, 2);
			detailList.Items.Clear();
			foreach (RelationDetail detail in rd.RelationDetails)
			{
				string[] fields = detail.FieldsName.Split(new char[]{':'}, 2);
				// For name "o:c", FieldsName "CustomerID:ID" and compare "=", this lists
				// "o.CustomerID = c.ID".
				detailList.Items.Add(tn[0] + "." + fields[0] + " " + detail.Compare + " " + tn[1] + "." + fields[1]);
			}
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
			this.joinType = new System.Windows.Forms.ComboBox();
			this.detailList = new System.Windows.Forms.ListBox();
			this.addButton = new System.Windows.Forms.Button();
			this.removeButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// joinType
			// 
			this.joinType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.joinType.Items.AddRange(new object[] {"INNER JOIN", "LEFT OUTER JOIN", "RIGHT OUTER JOIN", "FULL OUTER JOIN"});
			this.joinType.Location = new System.Drawing.Point(8, 8);
			this.joinType.Name = "joinType";
			this.joinType.Size = new System.Drawing.Size(240, 21);
			this.joinType.TabIndex = 0;
			this.joinType.SelectedIndexChanged += new System.EventHandler(this.joinType_SelectedIndexChanged);
			// 
			// detailList
			// 
			this.detailList.Location = new System.Drawing.Point(8, 36);
			this.detailList.Name = "detailList";
			this.detailList.Size = new System.Drawing.Size(240, 95);
			this.detailList.TabIndex = 1;
			// 
			// addButton
			// 
			this.addButton.Location = new System.Drawing.Point(256, 36);
			this.addButton.Name = "addButton";
			this.addButton.TabIndex = 2;
			this.addButton.Text = "Add..";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// removeButton
			// 
			this.removeButton.Location = new System.Drawing.Point(256, 64);
			this.removeButton.Name = "removeButton";
			this.removeButton.TabIndex = 3;
			this.removeButton.Text = "Remove";
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.Location = new System.Drawing.Point(256, 108);
			this.closeButton.Name = "closeButton";
			this.closeButton.TabIndex = 4;
			this.closeButton.Text = "Close";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// RelationPropertyHelpForm
			// 
			this.AcceptButton = this.closeButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(340, 140);
			this.Controls.Add(this.joinType);
			this.Controls.Add(this.detailList);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.closeButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RelationPropertyHelpForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Closed += new System.EventHandler(this.Form_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		private void joinType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			rd.RelationType = joinType.SelectedItem.ToString();
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			new RelationDetailHelpForm(rd, rbf).ShowDialog();
			// The detail form has already appended any new condition to rd by the time ShowDialog
			// returns.
			FillDetails();
		}

		private void removeButton_Click(object sender, System.EventArgs e)
		{
			if (detailList.SelectedIndex >= 0)
			{
				// List positions match RelationDetails indexes because FillDetails clears the list
				// and relists the conditions in order.
				rd.RelationDetails.RemoveAt(detailList.SelectedIndex);
				FillDetails();
			}
		}

		private void closeButton_Click(object sender, System.EventArgs e)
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
