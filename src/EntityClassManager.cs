/*
 * Lists the user table names read from the database and, whenever the selection or the namespace
 * text changes, rebuilds the selected table's entity class from its column data. Each lookup opens
 * its own database instance and disposes it afterwards.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Vsip.GroveKit
{
	/// <summary>
	/// Lists the database's user tables and shows the entity class of the selected one, in the
	/// namespace typed above the list.
	/// </summary>
	public class EntityClassManager : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox nameSpaceBox;
		private System.Windows.Forms.ListBox tableList;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TextBox codeText;

		public EntityClassManager()
		{
			InitializeComponent();
			IDataBase db = DataBase.Instance();
			try
			{
				foreach(DataRow row in db.GetUserTables().Tables["UserTables"].Rows)
					tableList.Items.Add(row["TABLE_NAME"].ToString());
			}
			catch(Exception)
			{
				// The error is swallowed, so the form still opens with an empty list and the
				// instance below is still disposed.
				MessageBox.Show("Please validate database connection string","Grove Tools Error");
			}
			db.Dispose();
		}

		private void InitializeComponent()
		{
			this.nameSpaceBox = new System.Windows.Forms.TextBox();
			this.tableList = new System.Windows.Forms.ListBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.codeText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// nameSpaceBox
			// 
			this.nameSpaceBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.nameSpaceBox.Name = "nameSpaceBox";
			this.nameSpaceBox.Text = "Entities";
			this.nameSpaceBox.TextChanged += new System.EventHandler(this.ShowEntityClass);
			// 
			// tableList
			// 
			this.tableList.Dock = System.Windows.Forms.DockStyle.Left;
			this.tableList.IntegralHeight = false;
			this.tableList.Name = "tableList";
			this.tableList.Size = new System.Drawing.Size(150, 380);
			this.tableList.SelectedIndexChanged += new System.EventHandler(this.ShowEntityClass);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(150, 20);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 380);
			// 
			// codeText
			// 
			this.codeText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.codeText.Font = new System.Drawing.Font("Courier New", 9F);
			this.codeText.Multiline = true;
			this.codeText.Name = "codeText";
			this.codeText.ReadOnly = true;
			this.codeText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.codeText.WordWrap = false;
			// 
			// EntityClassManager
			// 
			this.ClientSize = new System.Drawing.Size(600, 400);
			this.Controls.Add(this.codeText);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.tableList);
			this.Controls.Add(this.nameSpaceBox);
			this.Name = "EntityClassManager";
			this.Text = "Entity Class Manager";
			this.ResumeLayout(false);
		}

		private void ShowEntityClass(object sender, System.EventArgs e)
		{
			// Typing a namespace before any table is picked ends here.
			if(tableList.SelectedItem==null)
				return;
			string tableName = tableList.SelectedItem.ToString();
			IDataBase db = DataBase.Instance();
			codeText.Text = new EntityCodeBuilder(db.GetTableItems(tableName), nameSpaceBox.Text, tableName).Generate();
			db.Dispose();
		}
	}
}
