/*
 * Shows the stored procedures returned by the database layer in a list, displays the definition of
 * the selected one with SQL keywords colored blue, and on double-click opens a code preview
 * generated from its parameters. The Load event calls FillSPs, which stores the result in sps and
 * fills the list. Selecting an item looks its row up in sps and recolors the text. Double-clicking
 * asks the database layer for that procedure's parameters and hands them, with the current
 * namespace from the environment object, to SPQueryCodeBuilder.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using EnvDTE;
using System.Data;

namespace Vsip.GroveKit
{
	  public class SPRelationQueryBuilder : System.Windows.Forms.Form
    {
        private EnvDTE._DTE applicationObject;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ListView splistView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.RichTextBox richTextBox1;

        /// <summary>
        /// Stays null until the Load handler runs FillSPs; the selection handler reads
        /// ROUTINE_DEFINITION from its "SPs" table, a column the list never shows.
        /// </summary>
        EntityData sps = null;  

        /// <summary>
        /// Words ChangeSPColor paints blue; matching is whole-word, so "proc" never colors part of
        /// "procedure" and "exec" never colors part of "execute".
        /// </summary>
        private ArrayList keywords;

		    private System.ComponentModel.Container components = null;

		    public SPRelationQueryBuilder(object application)
		    {
			      //
			      // Windows Form 디자이너 지원에 필요합니다.
			      //
			      InitializeComponent();

            keywords = new ArrayList();
            if ( keywords != null)
            {
                keywords.Add("select");
                keywords.Add("insert");
                keywords.Add("update");
                keywords.Add("delete");
                keywords.Add("from");
                keywords.Add("set");
                keywords.Add("create");
                keywords.Add("as");
                keywords.Add("declare");
                keywords.Add("values");
                keywords.Add("where");
                keywords.Add("proc");
                keywords.Add("procedure");
                keywords.Add("begin");
                keywords.Add("end");
                keywords.Add("execute");
                keywords.Add("if");
                keywords.Add("exec");
                keywords.Add("on");
                keywords.Add("exists");
                keywords.Add("null");
                keywords.Add("in");
                keywords.Add("not");
                keywords.Add("return");
                keywords.Add("tran");
                keywords.Add("commit");
                keywords.Add("rollback");
            }
            
            // Throws InvalidCastException unless the argument implements _DTE; the double-click
            // handler uses this object for the namespace and the preview window.
            applicationObject = (EnvDTE._DTE)application;

            this.Resize += new System.EventHandler(this.SPRelationQueryBuilder_Resize);
            splistView.DoubleClick += new System.EventHandler(this.splistView_DoubleClick);
        }

		    private void SPRelationQueryBuilder_Resize(object sender, System.EventArgs e)
		    {
		    }
		    /// <summary>
		    /// 사용하고 있는 리소스에 대한 정리를 수행합니다.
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

        /// <summary>
        /// Each row's subitems are added in the same order as the four column headers, so column
        /// text and header line up.
        /// </summary>
        private void FillSPs()
        {
            IDataBase data = DataBase.Instance();
            sps = data.GetSPs();
            data.Dispose();

            ListViewItem lvitem;
            foreach( DataRow row in sps.Tables["SPs"].Rows )
            {
                lvitem = new ListViewItem(row["ROUTINE_NAME"].ToString());
                lvitem.SubItems.Add(row["ROUTINE_CATALOG"].ToString());
                lvitem.SubItems.Add(row["ROUTINE_SCHEMA"].ToString());
                lvitem.SubItems.Add(row["CREATED"].ToString());

                splistView.Items.Add(lvitem);
            }

            // With 12 rows the caption becomes "Relation Query By StoredProcedure [Total 12]"; it
            // is appended, so running this twice would add a second suffix.
            this.Text = this.Text + " [Total " + sps.Tables["SPs"].Rows.Count.ToString() + "]";
        }
		    #region Windows Form 디자이너에서 생성한 코드
		    /// <summary>
		    /// 디자이너 지원에 필요한 메서드입니다.
		    /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
		    /// </summary>
		    private void InitializeComponent()
		    {
            panel1 = new System.Windows.Forms.Panel();
            this.splistView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel2 = new System.Windows.Forms.Panel();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.BackColor = System.Drawing.Color.Gray;
            panel1.Controls.Add(this.splistView);
            panel1.Dock = System.Windows.Forms.DockStyle.Top;
            panel1.DockPadding.All = 1;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(552, 100);
            panel1.TabIndex = 8;
            // 
            // splistView
            // 
            this.splistView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.splistView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.splistView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splistView.FullRowSelect = true;
            this.splistView.GridLines = true;
            this.splistView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.splistView.Location = new System.Drawing.Point(1, 1);
            this.splistView.MultiSelect = false;
            this.splistView.Name = "splistView";
            this.splistView.Size = new System.Drawing.Size(550, 98);
            this.splistView.TabIndex = 9;
            this.splistView.View = System.Windows.Forms.View.Details;
            this.splistView.SelectedIndexChanged += new System.EventHandler(this.splistView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "ROUTINE_NAME";
            this.columnHeader1.Width = 160;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "ROUTINE_CATALOG";
            this.columnHeader2.Width = 120;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "ROUTINE_SCHEMA";
            this.columnHeader3.Width = 120;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "CREATED";
            this.columnHeader4.Width = 120;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(0, 100);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(552, 3);
            this.splitter1.TabIndex = 9;
            this.splitter1.TabStop = false;
            // 
            // panel2
            // 
            panel2.BackColor = System.Drawing.Color.Gray;
            panel2.Controls.Add(this.richTextBox1);
            panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            panel2.DockPadding.All = 1;
            panel2.Location = new System.Drawing.Point(0, 103);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(552, 223);
            panel2.TabIndex = 10;
            // 
            // richTextBox1
            // 
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Location = new System.Drawing.Point(1, 1);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(550, 221);
            this.richTextBox1.TabIndex = 2;
            this.richTextBox1.Text = "";
            // 
            // SPRelationQueryBuilder
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(552, 326);
            this.Controls.Add(panel2);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(panel1);
            this.MaximizeBox = false;
            this.Name = "SPRelationQueryBuilder";
            this.Text = "Relation Query By StoredProcedure";
            this.Load += new System.EventHandler(this.SPRelationQueryBuilder_Load);
            panel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		    #endregion


        /// <summary>
        /// The procedure name comes from the first column, which holds ROUTINE_NAME; the preview is
        /// opened modeless with Show, so several can be open at once.
        /// </summary>
        private void splistView_DoubleClick(object sender, System.EventArgs e)
        {
            if (splistView.SelectedItems.Count > 0 )
            {
                ArrayList argList;                

                string nameSpace = ToolUtil.GetCurrentNameSpace(applicationObject);
                string procName = splistView.SelectedItems[0].SubItems[0].Text;

                IDataBase data = DataBase.Instance();
                argList = data.GetSPParameters(procName);
                data.Dispose();

                new CodePreview(new SPQueryCodeBuilder(argList,nameSpace,procName ), applicationObject).Show();
            }
        }

        private void splistView_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (splistView.SelectedItems.Count > 0 )
            {
                // Rows.Find needs a primary key, so ROUTINE_NAME is made the key before each
                // lookup; setting it throws if two rows share a name.
                DataColumn[] keys = new DataColumn[1];
                keys[0] = sps.Tables["SPs"].Columns["ROUTINE_NAME"];
                sps.Tables["SPs"].PrimaryKey = keys;

                DataRow row = sps.Tables["SPs"].Rows.Find(splistView.SelectedItems[0].SubItems[0].Text);
                richTextBox1.Text = row["ROUTINE_DEFINITION"].ToString();
                ChangeSPColor();
            }
        }
        /// <summary>
        /// Resets all text to black, then scans the text once per keyword, coloring every
        /// whole-word match. For "select * from t" and the keyword "from", Find returns 9,
        /// characters 9 to 12 turn blue, the search resumes at 13, and the next Find returns -1,
        /// ending that keyword's loop.
        /// </summary>
        private void ChangeSPColor()
        {
            richTextBox1.SelectAll();
            richTextBox1.SelectionColor = Color.Black;
            int location;
            foreach (string keyword in keywords)
            {
                location = 0;
            
                // Text가 끝나기 전(1)까지 이며, 찾는 키워드가 있을 때까지 실행, 없을때 -1 리턴
                while (location >=0 & location < richTextBox1.Text.Length)
                { 
                    location = richTextBox1.Find(keyword, location, RichTextBoxFinds.WholeWord);
                    if (location < 0)
                        break;                
                    // Mono's Find does not select the match it returns.
                    richTextBox1.Select(location, keyword.Length);

                    richTextBox1.SelectionColor = Color.Blue;
                    // Starting the next search after the match keeps Find from returning the same
                    // position forever.
                    location += keyword.Length;
                }

            }

        }

        /// <summary>
        /// Filling the list on Load guarantees sps is set before any item can be selected.
        /// </summary>
        private void SPRelationQueryBuilder_Load(object sender, System.EventArgs e)
        {
            FillSPs();
        }
    }
}
