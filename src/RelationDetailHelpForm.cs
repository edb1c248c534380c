/*
 * Splits the relation's name into its two aliases and fills each field list from the table box
 * with the matching alias. On OK it appends a condition whose FieldsName is
 * "leftField:rightField", with the chosen operator. OK with either side unpicked just closes.
 * Closing by any route triggers Form_Closed, which redraws the diagram and rewrites the SQL text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Vsip.GroveKit.SQLView;

namespace Vsip.GroveKit
{
	/// <summary>
	/// Adds one join condition to a relation: a field of each of its two tables and the operator
	/// between them. The diagram and its SQL text are refreshed when the window closes, whether a
	/// condition was added or not.
	/// </summary>
	public class RelationDetailHelpForm : System.Windows.Forms.Form
	{
		private RelationDef							rd;
		private RelationBuilderHelpForm				rbf;
		private System.Windows.Forms.Label			leftLabel;
		private System.Windows.Forms.Label			rightLabel;
		private System.Windows.Forms.ComboBox		leftField;
		private System.Windows.Forms.ComboBox		compareBox;
		private System.Windows.Forms.ComboBox		rightField;
		private System.Windows.Forms.Button			okButton;
		private System.Windows.Forms.Button			cancelButton;
		private System.ComponentModel.Container		components = null;

		public RelationDetailHelpForm(RelationDef relationDef, RelationBuilderHelpForm diagram)
		{
			InitializeComponent();
			rd = relationDef;
			rbf = diagram;
			// Split keeps at most two parts, so "o:c" gives o and c. The name needs a colon, since
			// tn[1] is read.
			string[] tn = rd.Name.Split(new char[]{':'}, 2);
			leftLabel.Text = tn[0];
			rightLabel.Text = tn[1];
			foreach (TableDef td in rbf.TableDefs)
			{
				// Both checks run for every table, so a relation from an alias to itself fills
				// both lists.
				if (td.Alias == tn[0])
					leftField.Items.AddRange(td.Fields.ToArray());
				if (td.Alias == tn[1])
					rightField.Items.AddRange(td.Fields.ToArray());
			}
			// The list starts on "=", and a DropDownList cannot be cleared, so SelectedItem is
			// never null in okButton_Click.
			compareBox.SelectedIndex = 0;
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
			this.leftLabel = new System.Windows.Forms.Label();
			this.rightLabel = new System.Windows.Forms.Label();
			this.leftField = new System.Windows.Forms.ComboBox();
			this.compareBox = new System.Windows.Forms.ComboBox();
			this.rightField = new System.Windows.Forms.ComboBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// leftLabel
			// 
			this.leftLabel.Location = new System.Drawing.Point(8, 8);
			this.leftLabel.Name = "leftLabel";
			this.leftLabel.Size = new System.Drawing.Size(120, 16);
			this.leftLabel.TabIndex = 0;
			// 
			// rightLabel
			// 
			this.rightLabel.Location = new System.Drawing.Point(192, 8);
			this.rightLabel.Name = "rightLabel";
			this.rightLabel.Size = new System.Drawing.Size(120, 16);
			this.rightLabel.TabIndex = 1;
			// 
			// leftField
			// 
			this.leftField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.leftField.Location = new System.Drawing.Point(8, 28);
			this.leftField.Name = "leftField";
			this.leftField.Size = new System.Drawing.Size(120, 21);
			this.leftField.TabIndex = 2;
			// 
			// compareBox
			// 
			this.compareBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.compareBox.Items.AddRange(new object[] {"=", "<>", "<", "<=", ">", ">="});
			this.compareBox.Location = new System.Drawing.Point(136, 28);
			this.compareBox.Name = "compareBox";
			this.compareBox.Size = new System.Drawing.Size(48, 21);
			this.compareBox.TabIndex = 3;
			// 
			// rightField
			// 
			this.rightField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.rightField.Location = new System.Drawing.Point(192, 28);
			this.rightField.Name = "rightField";
			this.rightField.Size = new System.Drawing.Size(120, 21);
			this.rightField.TabIndex = 4;
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(156, 60);
			this.okButton.Name = "okButton";
			this.okButton.TabIndex = 5;
			this.okButton.Text = "OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(237, 60);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// RelationDetailHelpForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(320, 92);
			this.Controls.Add(this.leftLabel);
			this.Controls.Add(this.rightLabel);
			this.Controls.Add(this.leftField);
			this.Controls.Add(this.compareBox);
			this.Controls.Add(this.rightField);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RelationDetailHelpForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Relation Detail";
			this.Closed += new System.EventHandler(this.Form_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		private void okButton_Click(object sender, System.EventArgs e)
		{
			if (leftField.SelectedItem != null && rightField.SelectedItem != null)
			{
				RelationDetail	detail = new RelationDetail(leftField.SelectedItem + ":" + rightField.SelectedItem);
				detail.Compare = compareBox.SelectedItem.ToString();
				rd.RelationDetails.Add(detail);
			}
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
