/*
 * Provides a Visual Studio tool window that lists the database's user tables from
 * DataBase.Instance() and shows the columns of the selected table. Its toolbar opens connection
 * settings, previews generated entity-class and XML-definition code, builds a relation query, and
 * shows help or about text. Selecting a table fills currentTableData, which the two preview
 * buttons hand to their code builders, so a table must be selected before previewing. Status
 * messages go to the IDE status bar through applicationObject, so that object must be set by the
 * one-argument constructor or the property before any database action. The IDE hosts the control
 * through IVsWindowPane, and CreatePaneWindow reparents it into the IDE's window.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.OLE.Interop;

namespace Vsip.GroveKit {
	[GuidAttribute("488C1ACB-23CD-4ACA-A0B9-D3F44BE7286D")]
	public class GroveToolsCTR : System.Windows.Forms.UserControl, IVsWindowPane{
		private System.Windows.Forms.ToolBarButton showGroveToolAbout;
		private System.Windows.Forms.ToolBarButton getDbParameters;
		private System.Windows.Forms.ToolBarButton setDbConnectionString;
		private System.Windows.Forms.ToolBarButton showGroveToolHelp;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ToolBarButton previewEntityClassCode;
		private System.Windows.Forms.ToolBarButton previewXmlDefinition;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBarButton buildRelationQuery;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListBox tablelist;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ListView tableColumns;
		private System.Windows.Forms.ColumnHeader ColumnHeader1;
		private System.Windows.Forms.ColumnHeader ColumnHeader2;
		private System.Windows.Forms.ColumnHeader ColumnHeader3;
		private EnvDTE._DTE applicationObject;
		private IVsWindowFrame windowFrame = null;
		private Microsoft.VisualStudio.OLE.Interop.IServiceProvider vsServiceProvider = null;
		/// <summary>
		/// Holds the columns of the last table whose lookup succeeded; it stays null until then and
		/// keeps its old data if a later lookup throws.
		/// </summary>
		private EntityData currentTableData = null;

		public IVsWindowFrame Frame {
			get{
				return windowFrame;
			}
			set{
				windowFrame = value;
			}
		}
		/// <summary>
		/// Chains to the parameterless constructor so the controls exist before the IDE object is
		/// stored; the cast throws if application is not an EnvDTE._DTE.
		/// </summary>
		public GroveToolsCTR(object application) : this() {
			applicationObject = (EnvDTE._DTE )application;
		}
		public GroveToolsCTR() {
			InitializeComponent();
					
			this.Resize += new System.EventHandler(Form_Resize);
			
		}

		private void Form_Resize(object sender, System.EventArgs e) {
		}
		#region Events
		public EnvDTE._DTE ApplicationObject{
			get{
				return applicationObject;
			}
			set{
				applicationObject = value;
			}
		}
		
		#endregion Events

		#region Windows
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent(){
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GroveToolsCTR));
			this.showGroveToolAbout = new System.Windows.Forms.ToolBarButton();
			this.getDbParameters = new System.Windows.Forms.ToolBarButton();
			this.setDbConnectionString = new System.Windows.Forms.ToolBarButton();
			this.showGroveToolHelp = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.previewEntityClassCode = new System.Windows.Forms.ToolBarButton();
			this.previewXmlDefinition = new System.Windows.Forms.ToolBarButton();
			this.buildRelationQuery = new System.Windows.Forms.ToolBarButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tablelist = new System.Windows.Forms.ListBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.tableColumns = new System.Windows.Forms.ListView();
			this.ColumnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.ColumnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.ColumnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// showGroveToolAbout
			// 
			this.showGroveToolAbout.ImageIndex = 6;
			this.showGroveToolAbout.ToolTipText = "About";
			// 
			// getDbParameters
			// 
			this.getDbParameters.ImageIndex = 0;
			this.getDbParameters.ToolTipText = "Connect Database";
			// 
			// setDbConnectionString
			// 
			this.setDbConnectionString.ImageIndex = 1;
			this.setDbConnectionString.ToolTipText = "Set Database Connection String";
			// 
			// showGroveToolHelp
			// 
			this.showGroveToolHelp.ImageIndex = 5;
			this.showGroveToolHelp.ToolTipText = "Help";
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.getDbParameters,
																					   this.setDbConnectionString,
																					   this.previewEntityClassCode,
																					   this.previewXmlDefinition,
																					   this.buildRelationQuery,
																					   this.showGroveToolHelp,
																					   this.showGroveToolAbout});
			this.toolBar.ButtonSize = new System.Drawing.Size(23, 22);
			this.toolBar.Divider = false;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageList;
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(208, 26);
			this.toolBar.TabIndex = 6;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// previewEntityClassCode
			// 
			this.previewEntityClassCode.ImageIndex = 2;
			this.previewEntityClassCode.ToolTipText = "Preview Entity Class";
			// 
			// previewXmlDefinition
			// 
			this.previewXmlDefinition.ImageIndex = 3;
			this.previewXmlDefinition.ToolTipText = "Preview Xml Definition";
			// 
			// buildRelationQuery
			// 
			this.buildRelationQuery.ImageIndex = 4;
			this.buildRelationQuery.ToolTipText = "Build Relationship Query";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Gray;
			this.panel1.Controls.Add(this.tablelist);
			this.panel1.DockPadding.All = 1;
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 26);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(208, 156);
			this.panel1.TabIndex = 10;
			// 
			// tablelist
			// 
			this.tablelist.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tablelist.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tablelist.IntegralHeight = false;
			this.tablelist.Location = new System.Drawing.Point(1, 1);
			this.tablelist.Name = "tablelist";
			this.tablelist.Size = new System.Drawing.Size(206, 154);
			this.tablelist.TabIndex = 5;
			this.tablelist.SelectedIndexChanged += new System.EventHandler(this.tablelist_SelectedIndexChanged);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 182);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(208, 3);
			this.splitter1.TabIndex = 11;
			this.splitter1.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Gray;
			this.panel2.Controls.Add(this.tableColumns);
			this.panel2.DockPadding.All = 1;
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 185);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(208, 207);
			this.panel2.TabIndex = 12;
			// 
			// tableColumns
			// 
			this.tableColumns.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.tableColumns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.ColumnHeader1,
																							this.ColumnHeader2,
																							this.ColumnHeader3});
			this.tableColumns.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableColumns.ForeColor = System.Drawing.SystemColors.WindowText;
			this.tableColumns.FullRowSelect = true;
			this.tableColumns.GridLines = true;
			this.tableColumns.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.tableColumns.Location = new System.Drawing.Point(1, 1);
			this.tableColumns.Name = "tableColumns";
			this.tableColumns.Size = new System.Drawing.Size(206, 205);
			this.tableColumns.TabIndex = 10;
			this.tableColumns.View = System.Windows.Forms.View.Details;
			// 
			// ColumnHeader1
			// 
			this.ColumnHeader1.Text = "Field Name";
			this.ColumnHeader1.Width = 80;
			// 
			// ColumnHeader2
			// 
			this.ColumnHeader2.Text = "Type";
			// 
			// ColumnHeader3
			// 
			this.ColumnHeader3.Text = "Size";
			// 
			// GroveToolsCTR
			// 
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.toolBar);
			this.Name = "GroveToolsCTR";
			this.Size = new System.Drawing.Size(208, 392);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Private Methods

		private void changeStatusBarText(String message) {
			// Throws NullReferenceException when applicationObject was never set.
			applicationObject.DTE.StatusBar.Text = message;
		}

		public void ResetCurrentItems() {
			// Clears the column view first so columns of a previously selected table don't linger
			// after the table list reloads.
			tableColumns.Items.Clear();
			FillTableList();
		}
		private void FillTableList() {
			tablelist.Items.Clear();
			IDataBase dbtools = DataBase.Instance();
			try {
				changeStatusBarText("Connecting DB...");
				EntityData data = dbtools.GetUserTables();
				// Rows are read from a table named "UserTables" in the returned data; if that
				// table is missing, the code throws and control lands in the catch below.
				foreach (DataRow tbItem in data.Tables["UserTables"].Rows ) {
					//only not system tables
					if(!tbItem["TABLE_NAME"].ToString().StartsWith("dtproperties"))
						tablelist.Items.Add(tbItem["TABLE_NAME"].ToString());
				}
				changeStatusBarText("Done");
			}catch(Exception e) {
				changeStatusBarText("Error:" + e.Message + "");
				MessageBox.Show("Please validate database connection string","Grove Tools Error");					
			}
			
			
		}
        #endregion

        #region Event Handlers
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e) {
			// Actions are chosen by position in toolBar.Buttons, so reordering the AddRange array
			// in InitializeComponent changes what each button does; for example, index 2 is
			// previewEntityClassCode.
			switch(toolBar.Buttons.IndexOf(e.Button)) {
				case 0: // Load Tables
					FillTableList();
					break;
				case 1: // Db Settings
					try {
						PropForm form = new PropForm(this);						
						form.ShowDialog();
					}catch(Exception ex) {
						MessageBox.Show(ex.Message);
					}
					break;
				case 2: // Generate Entity Class
					String nameSpace = ToolUtil.GetCurrentNameSpace(applicationObject);						
					if(tablelist.SelectedItem!=null) {
						string tableName = tablelist.SelectedItem.ToString();
						if(tableName!=null) {
							// A table can be selected while currentTableData is null, or still
							// holds an earlier table's data if the last lookup threw.
							if(currentTableData != null)
								new CodePreview(new EntityCodeBuilder(currentTableData, nameSpace ,tableName),applicationObject).Show();
							else
								MessageBox.Show("No table selected", "Grove Tools Error");
						}
					}
					break;
				case 3: // Generate XML Definition Strings
					if(tablelist.SelectedItem!=null) {
						string tableName = tablelist.SelectedItem.ToString();
						if(tableName!=null) {
							if(currentTableData != null) {
								new CodePreview(new XmlDefCodeBuilder(currentTableData, tableName),applicationObject).Show();
							}else {
								MessageBox.Show("No table selected", "Grove Tools Error");
							}
						}
					}	
					break;
				case 4: // Build Relation Query
					new EntityRelationQueryBuilder(applicationObject).Show();
					break;
				case 5: // Help 
					ToolUtil.ShowHelpFile();
					break;
				case 6: // About
					MessageBox.Show(ToolUtil.Instance().GetAboutString(), ToolUtil.Instance().GetAboutTitleString());					
					break;
			}
		}

		private void tablelist_SelectedIndexChanged(object sender, System.EventArgs e) {
			IDataBase dbtools = DataBase.Instance();
			// A cleared selection yields null, which leaves the column view and currentTableData
			// unchanged.
			string tableName = tablelist.SelectedItem != null ? tablelist.SelectedItem.ToString() : null;
			try {
				if(tableName!=null) {
					currentTableData = dbtools.GetTableItems(tableName);
					tableColumns.Items.Clear();
					// Columns come from a table named after the selection plus "Columns", so
					// "Orders" reads "OrdersColumns"; each row fills the name, type and size
					// headers.
					foreach (DataRow tbItem in currentTableData.Tables[tableName + "Columns"].Rows ) {	
					
						ListViewItem item = new ListViewItem(tbItem["Column_Name"].ToString());
						item.SubItems.Add(tbItem["Data_Type"].ToString());
						item.SubItems.Add(tbItem["Character_maximum_length"].ToString());
						tableColumns.Items.Add(item);
					}
				}
			}finally {
				// The database helper is disposed after every selection change, including when nothing
				// is selected or the call fails.
				dbtools.Dispose();
			}
		}
		#endregion
        #region IVsWindowPane interface
        void IVsWindowPane.SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider) {
			vsServiceProvider = serviceProvider;
		}
		int IVsWindowPane.TranslateAccelerator(MSG[] lpmsg){
			// Returns 1 (S_FALSE) to report that the message was not translated, so the IDE
			// handles its own accelerators.
			return 1;
		}
		int IVsWindowPane.SaveViewState(IStream pStream){
			// Do nothing. No user settings.
			return 0;
		}
		int IVsWindowPane.LoadViewState(IStream pStream){
			// Do nothing. No user settings.
			return 0;
		}
		int IVsWindowPane.GetDefaultSize(SIZE[] size){
			// Writes only when the caller supplies at least one element, and returns 0 either way.
			if(size.Length >= 1){	
				size[0].cx = 150;
				size[0].cy = 150;
			}
			return 0;			
		}

		void IVsWindowPane.CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd){ 
			// Attach window to Visual Studio's parent window handle.
			NativeMethods.SetParent(this.Handle, hwndParent);

			// Returns the control's own handle, so the IDE addresses this UserControl directly.
			hwnd = this.Handle;

			// Visual studio may give us the wrong default size, so make sure we set it correctly.
			this.Size = new Size(cx, cy);
		}
		void IVsWindowPane.ClosePane(){
		}
        #endregion
}
}
