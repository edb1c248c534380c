/*
 * Hosts a Windows Forms control as a Visual Studio tool window pane that lists the members of an
 * EnvDTE code class in two columns and shows details of the selected property below them.
 * FillMembers must be called to load a class. It stores the class and tags each row with that
 * member's 1-based index, which the selection handler later uses to fetch the member back from the
 * same class. Toolbar buttons sort the rows by type or by name through a column comparer, or open
 * the entity class manager. The IVsWindowPane members let the shell site the control and re-parent
 * its window.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;

namespace Vsip.GroveKit
{
	/// <summary>
	/// Tool window pane that lists the members of a class.
	/// </summary>
	[Guid("0AC8F388-5181-42B2-83FB-74CA2EAFA867")]
	public class ClassMembers : System.Windows.Forms.UserControl,IVsWindowPane
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.ListView classMemberView;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton toolBarButton3;
		private System.Windows.Forms.ToolBarButton toolBarButton4;
		private System.Windows.Forms.ImageList imageList1;
    private Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame windowFrame;
    public IVsWindowFrame Frame
    {
      get { return windowFrame; }
      set { windowFrame = value; }
    }
    private Microsoft.VisualStudio.OLE.Interop.IServiceProvider vsServiceProvider = null;
    #region ListViewItemComparer
    /// <summary>
    /// Orders list rows by the text of one sub-item column using String.Compare; column 0 is the
    /// type and column 1 the name, and the parameterless constructor picks column 0.
    /// </summary>
    private class ListViewItemComparer : System.Collections.IComparer
    {
      private int col;
      public ListViewItemComparer()
      {
        col = 0;
      }
      public ListViewItemComparer(int column)
      {
        col = column;
      }
      public int Compare(object x, object y)
      {
        return String.Compare(((ListViewItem)x).SubItems[col].Text, 
          ((ListViewItem)y).SubItems[col].Text);
      }
    }
    #endregion
    /// <summary>
    /// Class last passed to FillMembers; while it is null the selection handler does nothing.
    /// </summary>
    private EnvDTE.CodeClass _cc = null;

		public ClassMembers():base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Register event handlers
			this.classMemberView.SelectedIndexChanged+=new EventHandler(classMemberView_SelectedIndexChanged);
			// 清空类属性值
			this.richTextBox1.Text = "";
			// Keeps the detail panel below the splitter at least 10 pixels tall when the splitter
			// is dragged.
			this.splitter1.MinExtra = 10;
			this.Resize+=new EventHandler(ClassMembers_Resize);
			this.splitter1.SplitterMoved+=new SplitterEventHandler(splitter1_SplitterMoved);
		}
		#region 用户端事件
		/// <summary>
		/// Splits the width evenly between the two list columns and gives the list panel the height
		/// left after the toolbar, the splitter and a 20-pixel margin. At the designer size of 272
		/// by 320, with a 26-pixel toolbar and a 3-pixel splitter, each column gets 126 and the
		/// panel 271.
		/// </summary>
		private void ClassMembers_Resize(object sender, System.EventArgs e)
		{
			this.classMemberView.Columns[0].Width = this.Width/2-10;
			this.classMemberView.Columns[1].Width = this.classMemberView.Columns[0].Width;
			this.panel1.Height = this.Height-this.toolBar1.Height-this.splitter1.Height-20;
		}
		private void splitter1_SplitterMoved(object sender, SplitterEventArgs e)
		{
			
		}
		#endregion
		#region 对象外部操作
		public void FillMembers(EnvDTE.CodeClass cc)
		{
			// 清空类属性值
			this.richTextBox1.Text = "";
			this.classMemberView.Items.Clear();
			// Members is a 1-based collection, so i runs from 1 to Count; a member that is not a
			// function, variable or property gets an empty type text.
			for(int i=1;i<=cc.Members.Count;i++)
			{
				string type = "";
				if(cc.Members.Item(i) is EnvDTE.CodeFunction)
					type = "Function";
				else if(cc.Members.Item(i) is EnvDTE.CodeVariable)
					type = "Variable";
				else if(cc.Members.Item(i) is EnvDTE.CodeProperty)
					type = "Property";
				ListViewItem item = new ListViewItem(type);
				item.SubItems.Add(cc.Members.Item(i).Name);
				// The index travels with the row through any sort, so the selection handler can
				// look the member up again in _cc.
				item.Tag = i;
				classMemberView.Items.Add(item);
			}
			this._cc=cc;
		 
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ClassMembers));
			this.panel1 = new System.Windows.Forms.Panel();
			this.classMemberView = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.Gray;
			this.panel1.Controls.Add(this.classMemberView);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.DockPadding.All = 1;
			this.panel1.Location = new System.Drawing.Point(0, 26);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(272, 230);
			this.panel1.TabIndex = 7;
			// 
			// classMemberView
			// 
			this.classMemberView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.classMemberView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																											this.columnHeader1,
																											this.columnHeader2});
			this.classMemberView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.classMemberView.FullRowSelect = true;
			this.classMemberView.GridLines = true;
			this.classMemberView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.classMemberView.Location = new System.Drawing.Point(1, 1);
			this.classMemberView.Name = "classMemberView";
			this.classMemberView.Size = new System.Drawing.Size(270, 228);
			this.classMemberView.TabIndex = 2;
			this.classMemberView.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Type";
			this.columnHeader1.Width = 100;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Name";
			this.columnHeader2.Width = 100;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter1.Location = new System.Drawing.Point(0, 256);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(272, 3);
			this.splitter1.TabIndex = 8;
			this.splitter1.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Gray;
			this.panel2.Controls.Add(this.richTextBox1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.DockPadding.All = 1;
			this.panel2.Location = new System.Drawing.Point(0, 259);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(272, 61);
			this.panel2.TabIndex = 9;
			// 
			// richTextBox1
			// 
			this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBox1.Location = new System.Drawing.Point(1, 1);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
			this.richTextBox1.Size = new System.Drawing.Size(270, 59);
			this.richTextBox1.TabIndex = 7;
			this.richTextBox1.Text = "richTextBox1";
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																										this.toolBarButton1,
																										this.toolBarButton2,
																										this.toolBarButton3,
																										this.toolBarButton4});
			this.toolBar1.Divider = false;
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(272, 26);
			this.toolBar1.TabIndex = 10;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.ImageIndex = 0;
			this.toolBarButton1.ToolTipText = "Order by type";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.ImageIndex = 1;
			this.toolBarButton2.ToolTipText = "Order by ABC";
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButton4
			// 
			this.toolBarButton4.ImageIndex = 3;
			this.toolBarButton4.ToolTipText = "Entity Class Manager";
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ClassMembers
			// 
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.toolBar1);
			this.Name = "ClassMembers";
			this.Size = new System.Drawing.Size(272, 320);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		#region 控件事件处理方法
	
		private void classMemberView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(this._cc!=null && this.classMemberView.SelectedItems.Count>0)
			{
				// Uses the row's stored index, so the lookup works whatever order sorting has left
				// the rows in.
				EnvDTE.CodeElement ce = this._cc.Members.Item((int)this.classMemberView.SelectedItems[0].Tag);
				if(ce is EnvDTE.CodeProperty)
				{
					EnvDTE.CodeProperty cp = (EnvDTE.CodeProperty)ce;
					// 清空类属性值
					this.richTextBox1.SelectAll();
					richTextBox1.SelectionColor = Color.Black;
					this.richTextBox1.Text = cp.Type.AsString + " " + cp.Name;
					if(cp.Attributes.Count>0)
					{
						for(int i = 1;i<=cp.Attributes.Count;i++)
						{
							this.richTextBox1.Text = this.richTextBox1.Text + System.Environment.NewLine + cp.Attributes.Item(i).Name;
						}
					}
					// Find selects the first occurrence of the type text, which starts the box, so
					// the colour set next applies to it; for "string Name" only "string" turns
					// blue.
					if(this.richTextBox1.Find(cp.Type.AsString)>=0)
						richTextBox1.SelectionColor = Color.Blue;
				}
				else
					this.richTextBox1.Text = "";
			}
		}
		#endregion

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Dispatches on the button's position: 0 sorts by type, 1 by name, 2 is the separator
			// and 3 opens the entity class manager.
			switch(this.toolBar1.Buttons.IndexOf(e.Button))
			{
			case 0:
				// 按照类型排序
				if(this.toolBar1.Buttons[0].Pushed)
				{
					// 取消此按钮
					this.toolBar1.Buttons[0].Pushed = false;
					// Releasing the button returns here, before Sort is called.
					this.classMemberView.Sorting = SortOrder.None;
					break;
				}
				else
				{
					this.toolBar1.Buttons[0].Pushed = true;
					this.classMemberView.Sorting = SortOrder.Ascending;
				}
				// A new comparer is set on each press so that the sort column matches the button
				// pressed: 0 for Type, 1 for Name.
				this.classMemberView.ListViewItemSorter = new ClassMembers.ListViewItemComparer(0);
				this.classMemberView.Sort();
				break;
			case 1:
				// 按照ABC排序
				if(this.toolBar1.Buttons[1].Pushed)
				{
					// 取消此按钮
					this.toolBar1.Buttons[1].Pushed = false;
					this.classMemberView.Sorting = SortOrder.None;
					break;
				}
				else
				{
					this.toolBar1.Buttons[1].Pushed = true;
					this.classMemberView.Sorting = SortOrder.Ascending;
				}
				this.classMemberView.ListViewItemSorter = new ClassMembers.ListViewItemComparer(1);
				this.classMemberView.Sort();
				break;
			case 3:
				// 运行EntityClass管理器
				new EntityClassManager().Show();
				break;
			}
		}

    #region IVsWindowPane
    void IVsWindowPane.SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider)
		{
			vsServiceProvider = serviceProvider;
		}

    /// <summary>
    /// Returns S_FALSE (1), so the shell treats each keystroke as not handled by this pane.
    /// </summary>
    int IVsWindowPane.TranslateAccelerator(Microsoft.VisualStudio.OLE.Interop.MSG[] lpmsg)
    {
      return 1;
    }

    int IVsWindowPane.SaveViewState(Microsoft.VisualStudio.OLE.Interop.IStream pStream)
    {
      return 0;
    }

    int IVsWindowPane.LoadViewState(Microsoft.VisualStudio.OLE.Interop.IStream pStream)
    {
      return 0;
    }

    int IVsWindowPane.GetDefaultSize(Microsoft.VisualStudio.OLE.Interop.SIZE[] size)
    {
      //Set this appropriately if chosen as the default window by the IDE
      if (size.Length >= 1)
      {
        size[0].cx = 150;
        size[0].cy = 150;
      }
      return 0;
    }

    void IVsWindowPane.CreatePaneWindow(IntPtr hwndParent, int x, int y,
      int cx, int cy, out IntPtr hwnd)
    {
      // Reading Handle creates the control's window if needed; SetParent moves it under the
      // shell's window, and the same handle is handed back as the pane, sized to the extent given.
      NativeMethods.SetParent(this.Handle, hwndParent);
      hwnd = this.Handle;
      this.Size = new System.Drawing.Size(cx, cy);
    }

    void IVsWindowPane.ClosePane()
    {
    }
    #endregion
  }
}
