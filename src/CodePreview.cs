using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using EnvDTE;

namespace Vsip.GroveKit
{
	/// <summary>
	/// Shows what a builder generates, titled with its target file, and adds that file to the
	/// project or project folder selected in the IDE.
	/// </summary>
	public class CodePreview : System.Windows.Forms.Form
	{
		private CodeBuilder builder;
		private EnvDTE._DTE applicationObject;
		private System.Windows.Forms.TextBox codeText;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button addButton;

		public CodePreview(CodeBuilder codeBuilder, EnvDTE._DTE application)
		{
			InitializeComponent();
			builder = codeBuilder;
			applicationObject = application;
			// Generated first: a builder may settle its file name while generating.
			codeText.Text = builder.Generate();
			this.Text = builder.CurrentFileName;
		}

		private void InitializeComponent()
		{
			this.codeText = new System.Windows.Forms.TextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.addButton = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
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
			// panel1
			// 
			this.panel1.Controls.Add(this.addButton);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(520, 32);
			// 
			// addButton
			// 
			this.addButton.Location = new System.Drawing.Point(8, 4);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(120, 24);
			this.addButton.Text = "Add to Project";
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// CodePreview
			// 
			this.ClientSize = new System.Drawing.Size(520, 400);
			this.Controls.Add(this.codeText);
			this.Controls.Add(this.panel1);
			this.Name = "CodePreview";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void addButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				SelectedItem si = applicationObject.SelectedItems.Item(1);
				string folder;
				ProjectItems items;
				// A selected project takes the file in its own folder; a selected folder item
				// (its file name ends in a backslash) takes it in that folder.
				if(si.ProjectItem==null && si.Project!=null)
				{
					folder = si.Project.FullName;
					items = si.Project.ProjectItems;
				}
				else
				{
					folder = si.ProjectItem.get_FileNames(1);
					items = si.ProjectItem.ProjectItems;
				}
				string fileName = folder.Substring(0,folder.LastIndexOf(@"\")+1) + builder.CurrentFileName;
				using(StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8))
					sw.Write(codeText.Text);
				items.AddFromFile(fileName);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "Grove Tools Error");
			}
		}
	}
}
