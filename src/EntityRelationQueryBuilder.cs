/*
 * Hosts the relationship-query designer: a diagram form embedded in a panel, an editable SQL box
 * and a result grid. The diagram is given this window, and SetSQLText replaces the SQL box's text.
 * Run executes whatever the box holds, so hand edits run until the next replacement. The
 * entity-code and XML-definition buttons pass the query name, the IDE's current namespace and the
 * diagram's relations and tables to a preview window, which generates its text as it opens.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Vsip.GroveKit
{
	/// <summary>
	/// Window of "Build Relationship Query": holds the diagram (a RelationBuilderHelpForm living
	/// inside diagramPanel), the SQL text the diagram writes, and a grid for the rows Run returns.
	/// </summary>
	public class EntityRelationQueryBuilder : System.Windows.Forms.Form
	{
		private EnvDTE._DTE							applicationObject;
		private RelationBuilderHelpForm				diagram;
		private System.Windows.Forms.Panel			toolPanel;
		private System.Windows.Forms.Label			nameLabel;
		private System.Windows.Forms.TextBox		queryName;
		private System.Windows.Forms.Button			addTableButton;
		private System.Windows.Forms.Button			runButton;
		private System.Windows.Forms.Button			entityCodeButton;
		private System.Windows.Forms.Button			xmlDefButton;
		private System.Windows.Forms.Button			spButton;
		private System.Windows.Forms.Panel			diagramPanel;
		private System.Windows.Forms.Splitter		splitter1;
		private System.Windows.Forms.TextBox		sqlText;
		private System.Windows.Forms.DataGrid		resultGrid;
		private System.ComponentModel.Container		components = null;

		public EntityRelationQueryBuilder(EnvDTE._DTE dte)
		{
			InitializeComponent();
			applicationObject = dte;

			diagram = new RelationBuilderHelpForm(this);
			// A Form must stop being top-level before it can be added to another control's
			// Controls, and it stays hidden until Show is called.
			diagram.TopLevel = false;
			diagram.Dock = DockStyle.Fill;
			diagramPanel.Controls.Add(diagram);
			diagram.Show();
		}

		public void SetSQLText(string sql)
		{
			sqlText.Text = sql;
		}

		public void ShowAddTableForm()
		{
			Form	f = new Form();
			ListBox	tables = new ListBox();
			Button	add = new Button();
			foreach (DataRow row in DataBase.Instance().GetUserTables().Tables["UserTables"].Rows)
				tables.Items.Add(row["TABLE_NAME"].ToString());
			tables.Dock = DockStyle.Fill;
			add.Dock = DockStyle.Bottom;
			add.Text = "Add";
			// Clicking Add closes the dialog with OK; closing it any other way, or with no table
			// chosen, adds nothing.
			add.DialogResult = DialogResult.OK;
			f.AcceptButton = add;
			f.ClientSize = new Size(200, 240);
			f.Controls.Add(tables);
			f.Controls.Add(add);
			f.StartPosition = FormStartPosition.CenterParent;
			f.Text = "Add Table";
			if (f.ShowDialog() == DialogResult.OK && tables.SelectedItem != null)
				diagram.AddTableDef(tables.SelectedItem.ToString());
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
		/// <summary>
		/// Docked controls are laid out from the last added back, so toolPanel takes the top,
		/// resultGrid the very bottom, sqlText and the splitter above it, and diagramPanel fills
		/// what is left.
		/// </summary>
		private void InitializeComponent()
		{
			this.toolPanel = new System.Windows.Forms.Panel();
			this.nameLabel = new System.Windows.Forms.Label();
			this.queryName = new System.Windows.Forms.TextBox();
			this.addTableButton = new System.Windows.Forms.Button();
			this.runButton = new System.Windows.Forms.Button();
			this.entityCodeButton = new System.Windows.Forms.Button();
			this.xmlDefButton = new System.Windows.Forms.Button();
			this.spButton = new System.Windows.Forms.Button();
			this.diagramPanel = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.sqlText = new System.Windows.Forms.TextBox();
			this.resultGrid = new System.Windows.Forms.DataGrid();
			((System.ComponentModel.ISupportInitialize)(this.resultGrid)).BeginInit();
			this.toolPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolPanel
			// 
			this.toolPanel.Controls.Add(this.nameLabel);
			this.toolPanel.Controls.Add(this.queryName);
			this.toolPanel.Controls.Add(this.addTableButton);
			this.toolPanel.Controls.Add(this.runButton);
			this.toolPanel.Controls.Add(this.entityCodeButton);
			this.toolPanel.Controls.Add(this.xmlDefButton);
			this.toolPanel.Controls.Add(this.spButton);
			this.toolPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.toolPanel.Location = new System.Drawing.Point(0, 0);
			this.toolPanel.Name = "toolPanel";
			this.toolPanel.Size = new System.Drawing.Size(640, 32);
			this.toolPanel.TabIndex = 0;
			// 
			// nameLabel
			// 
			this.nameLabel.Location = new System.Drawing.Point(4, 8);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(72, 16);
			this.nameLabel.TabIndex = 0;
			this.nameLabel.Text = "Query Name";
			// 
			// queryName
			// 
			this.queryName.Location = new System.Drawing.Point(76, 5);
			this.queryName.Name = "queryName";
			this.queryName.Size = new System.Drawing.Size(120, 20);
			this.queryName.TabIndex = 1;
			this.queryName.Text = "";
			// 
			// addTableButton
			// 
			this.addTableButton.Location = new System.Drawing.Point(204, 4);
			this.addTableButton.Name = "addTableButton";
			this.addTableButton.Size = new System.Drawing.Size(72, 23);
			this.addTableButton.TabIndex = 2;
			this.addTableButton.Text = "Add Table";
			this.addTableButton.Click += new System.EventHandler(this.addTableButton_Click);
			// 
			// runButton
			// 
			this.runButton.Location = new System.Drawing.Point(280, 4);
			this.runButton.Name = "runButton";
			this.runButton.Size = new System.Drawing.Size(48, 23);
			this.runButton.TabIndex = 3;
			this.runButton.Text = "Run";
			this.runButton.Click += new System.EventHandler(this.runButton_Click);
			// 
			// entityCodeButton
			// 
			this.entityCodeButton.Location = new System.Drawing.Point(332, 4);
			this.entityCodeButton.Name = "entityCodeButton";
			this.entityCodeButton.Size = new System.Drawing.Size(80, 23);
			this.entityCodeButton.TabIndex = 4;
			this.entityCodeButton.Text = "Entity Code";
			this.entityCodeButton.Click += new System.EventHandler(this.entityCodeButton_Click);
			// 
			// xmlDefButton
			// 
			this.xmlDefButton.Location = new System.Drawing.Point(416, 4);
			this.xmlDefButton.Name = "xmlDefButton";
			this.xmlDefButton.Size = new System.Drawing.Size(96, 23);
			this.xmlDefButton.TabIndex = 5;
			this.xmlDefButton.Text = "XML Definition";
			this.xmlDefButton.Click += new System.EventHandler(this.xmlDefButton_Click);
			// 
			// spButton
			// 
			this.spButton.Location = new System.Drawing.Point(516, 4);
			this.spButton.Name = "spButton";
			this.spButton.Size = new System.Drawing.Size(112, 23);
			this.spButton.TabIndex = 6;
			this.spButton.Text = "Stored Procedure";
			this.spButton.Click += new System.EventHandler(this.spButton_Click);
			// 
			// diagramPanel
			// 
			this.diagramPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.diagramPanel.Location = new System.Drawing.Point(0, 32);
			this.diagramPanel.Name = "diagramPanel";
			this.diagramPanel.Size = new System.Drawing.Size(640, 245);
			this.diagramPanel.TabIndex = 1;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 277);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(640, 3);
			this.splitter1.TabIndex = 2;
			this.splitter1.TabStop = false;
			// 
			// sqlText
			// 
			this.sqlText.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.sqlText.Location = new System.Drawing.Point(0, 280);
			this.sqlText.Multiline = true;
			this.sqlText.Name = "sqlText";
			this.sqlText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.sqlText.Size = new System.Drawing.Size(640, 80);
			this.sqlText.TabIndex = 3;
			this.sqlText.Text = "";
			// 
			// resultGrid
			// 
			this.resultGrid.DataMember = "";
			this.resultGrid.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.resultGrid.Location = new System.Drawing.Point(0, 360);
			this.resultGrid.Name = "resultGrid";
			this.resultGrid.Size = new System.Drawing.Size(640, 120);
			this.resultGrid.TabIndex = 4;
			// 
			// EntityRelationQueryBuilder
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.Controls.Add(this.diagramPanel);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.sqlText);
			this.Controls.Add(this.resultGrid);
			this.Controls.Add(this.toolPanel);
			this.Name = "EntityRelationQueryBuilder";
			this.Text = "Build Relationship Query";
			((System.ComponentModel.ISupportInitialize)(this.resultGrid)).EndInit();
			this.toolPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void addTableButton_Click(object sender, System.EventArgs e)
		{
			ShowAddTableForm();
		}

		private void runButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// On failure the grid keeps its previous rows and only the message is shown.
				resultGrid.DataSource = DataBase.Instance().execSQL(sqlText.Text).Tables["execSQLResult"];
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Grove Tools Error");
			}
		}

		private void entityCodeButton_Click(object sender, System.EventArgs e)
		{
			new CodePreview(new RelationEntityQueryCodeBuilder(queryName.Text, ToolUtil.GetCurrentNameSpace(applicationObject), diagram.RelationDefs, diagram.TableDefs), applicationObject).Show();
		}

		private void xmlDefButton_Click(object sender, System.EventArgs e)
		{
			new CodePreview(new RelationXmlDefQueryCodeBuilder(queryName.Text, ToolUtil.GetCurrentNameSpace(applicationObject), diagram.RelationDefs, diagram.TableDefs), applicationObject).Show();
		}

		private void spButton_Click(object sender, System.EventArgs e)
		{
			new SPRelationQueryBuilder(applicationObject).Show();
		}
	}
}
