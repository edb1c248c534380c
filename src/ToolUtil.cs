/*
 * Finds the add-in's files in the folder that holds its assembly and reads and writes the database
 * connection string in GroveToolKit.config there. It also supplies static helpers for code
 * generation: a namespace built from the IDE selection, primary and foreign key checks, operator
 * mapping, string splitting and bracket stripping. A single lazily created instance holds the
 * folder, and the static path helpers go through it. Config errors are shown in a message box
 * instead of being thrown.
 */
using System;
using System.IO ; 
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml;
using VSOLE=Microsoft.VisualStudio.OLE.Interop ;
using VSSHELL=Microsoft.VisualStudio.Shell.Interop ;
using VSIP=Microsoft.VisualStudio.VSIP.Helper ;
using EnvDTE ;
namespace Vsip.GroveKit
{
	public class ToolUtil
	{
		/// <summary>
		/// Created on the first Instance call and reused after that.
		/// </summary>
		private static ToolUtil tu = null;
		private string path;
		private string configFile;
		private ToolUtil()
		{
			path = this.GetType().Assembly.Location;
			path = Path.GetDirectoryName(path);
			// For example, an assembly in C:\Tools gives C:\Tools\GroveToolKit.config.
			configFile = path + "\\GroveToolKit.config";
		}
		public static ToolUtil Instance()
		{
			if(tu == null)
				tu = new ToolUtil();
			return tu;
		}
		
		public string GetRuntimePath()
		{
			return path;
		}
		
		public static string GetInstallBat()
		{
			return ToolUtil.Instance().GetRuntimePath() + "\\Install.bat";
		}
		public static string GetInstallPath()
		{
			return ToolUtil.Instance().GetRuntimePath();
		}
		
		public static void ShowHelpFile()
		{
			string helpFile = ToolUtil.Instance().GetRuntimePath() + "\\GroveHelp.chm";
			
			FileInfo fi = new FileInfo(helpFile);
			// Process.Start passes the .chm file to the shell's associated viewer.
			if(fi.Exists)
				System.Diagnostics.Process.Start(helpFile);
			else
				MessageBox.Show("Could not found the help file");
		}
		public string GetAboutString()
		{
			return "Provide some tool for Grove Component\nIf you have any question,please send mail to toolkit@mail.example\n\nBuild with Tallbridge 2003";
		}
		public string GetAboutTitleString()
		{
			return "About Gorve Tool Kit";
		}
		public string GetDbConnString()
		{
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.Load(configFile);
				XmlNode root = xmlDoc.DocumentElement;
				// Selects <add key="DBConnString" value="..."/> under <appSettings> in the root
				// element. A missing file or node throws, and the error is caught, shown, and
				// turned into a null return.
				XmlNode node = root.SelectSingleNode("appSettings/add[@key=\"DBConnString\"]");
				return node.Attributes["value"].Value;
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			return null;
		}
		
		public void SaveDbConnString(string dbConnStr)
		{
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.Load(configFile);
				XmlNode root = xmlDoc.DocumentElement;
				XmlNode node = root.SelectSingleNode("appSettings/add[@key=\"DBConnString\"]");
				// If the node is missing, this throws before Save runs, so the file stays
				// unchanged.
				node.Attributes["value"].Value = dbConnStr;
				xmlDoc.Save(configFile);
			}
			catch(System.Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		public static string GetCurrentNameSpace(_DTE dte)
		{
			string myNS = null ;
			if (dte.SelectedItems!=null)
			{
				string itemFileName = null ;
				// Only the first selected item is used. If it is neither a project nor a project
				// item, null is returned.
				SelectedItem si = dte.SelectedItems.Item(1) ;
				if( si.ProjectItem==null && si.Project!=null )
				{
					// A selected project gives the name of the folder that holds its project file,
					// e.g. C:\Src\MyApp\MyApp.csproj gives "MyApp".
					itemFileName = si.Project.FullName ;
					itemFileName = itemFileName.Substring(0,itemFileName.LastIndexOf(@"\")) ;
					myNS = itemFileName.Substring( itemFileName.LastIndexOf(@"\")+1 ) ;
				}
				else if( si.Project==null && si.ProjectItem!=null )
				{
					// prePath becomes the parent of the project folder with a trailing backslash,
					// e.g. C:\Src\, so the item path is cut to start at the project folder name.
					string prePath = si.ProjectItem.ContainingProject.FullName ;
					prePath = prePath.Substring(0,prePath.LastIndexOf(@"\")) ;
					prePath = prePath.Substring(0,prePath.LastIndexOf(@"\")+1) ;
					itemFileName = si.ProjectItem.get_FileNames(1) ;
					itemFileName = itemFileName.Substring(prePath.Length) ;
					// A folder item's path ends in a backslash, so only that backslash is dropped
					// (MyApp\Data\ gives "MyApp.Data"). A file drops its file name instead
					// (MyApp\Data\X.cs gives "MyApp.Data").
					if(itemFileName.EndsWith(@"\"))
					{
						itemFileName = itemFileName.Substring(0,itemFileName.Length-1) ;
						myNS = itemFileName.Replace(@"\",".") ;
					}
					else
					{
						itemFileName = itemFileName.Substring(0,itemFileName.LastIndexOf(@"\")) ;
						myNS = itemFileName.Replace(@"\",".") ;
					}
				}
			}
			return myNS ;
		}
		public static string GetCurrentNameSpace2(_DTE applicationObject) 
		{
			// Unlike GetCurrentNameSpace, this uses the project's Name rather than its folder and
			// returns an empty string, not null, when nothing fits.
			string myNS = "" ;

			if(applicationObject.SelectedItems.Count>0)
			{
				SelectedItem si = applicationObject.SelectedItems.Item(1) ;
				if(si.Project==null && si.ProjectItem!=null)
				{
					// The project's name and the folders from the project file to the item, e.g.
					// C:\Src\MyApp\Data\Sub\X.cs in MyApp gives "MyApp.Data.Sub".
					int projectDirEnd = si.ProjectItem.ContainingProject.FullName.LastIndexOf(@"\") ;
					string itemFileName = si.ProjectItem.get_FileNames(1) ;
					// projectDirEnd points at the backslash before the project file, so the cut
					// text starts with a backslash and becomes a leading "." when appended to the
					// name.
					itemFileName = itemFileName.Substring(projectDirEnd, itemFileName.LastIndexOf(@"\")-projectDirEnd) ;
					myNS = si.ProjectItem.ContainingProject.Name + itemFileName.Replace(@"\",".") ;
				}
				else if(si.Project!=null && si.ProjectItem==null)
					myNS = si.Project.Name ;
			}
			return myNS ;
		}

		/// <summary>
		/// Returns true if any row for the column has a constraint name starting with "PK_" or
		/// equal to "PrimaryKey". The comparisons are case-sensitive, and CheckFK applies the same
		/// test with "FK_".
		/// </summary>
		public static bool CheckPK(string columnName,DataTable pkTable)
		{
			foreach(DataRow c in pkTable.Rows)
				if(c["COLUMN_NAME"].ToString() == columnName)
					if(c["CONSTRAINT_NAME"].ToString().StartsWith("PK_") || c["CONSTRAINT_NAME"].ToString() == "PrimaryKey")
						return true;

			return false;
		}
		public static bool CheckFK(string columnName,DataTable fkTable)
		{
			foreach(DataRow c in fkTable.Rows)
				if(c["COLUMN_NAME"].ToString() == columnName)
					if(c["CONSTRAINT_NAME"].ToString().StartsWith("FK_"))
						return true;
			return false;
		}

		/// <summary>
		/// Turns a SQL comparison operator into the source text of a CompareOption member; an
		/// unknown or null operator gives IsEqual.
		/// </summary>
		public static string CompareToCompareOptionString(string compare)
		{
			string result = "CompareOption.IsEqual";
			switch(compare)
			{
				case "=":
					result = "CompareOption.IsEqual";
					break;
				case "<>":
					result = "CompareOption.IsNotEqual";
					break;
				case "<":
					result = "CompareOption.IsLessThan";
					break;
				case "<=":
					result = "CompareOption.IsLessThanOrEqual";
					break;
				case ">":
					result = "CompareOption.IsMoreThan";
					break;
				case ">=":
					result = "CompareOption.IsMoreThanOrEqual";
					break;
				default:
					result = "CompareOption.IsEqual";
					break;
			}
			return result;

		}

		/// <summary>
		/// Empty pieces between separators are kept, but a trailing empty piece is dropped, e.g.
		/// "a,,b," split on "," gives {"a","","b"}.
		/// </summary>
		public static string[] Split(string str,string spliter)
		{
			ArrayList arr = new ArrayList() ;
			while(str.IndexOf(spliter,0)>-1)
			{
				arr.Add(str.Substring(0,str.IndexOf(spliter))) ;
				str = str.Substring(str.IndexOf(spliter)+spliter.Length) ;
			}
			if(str.Length>0)
				arr.Add(str) ;
			return (string[]) arr.ToArray(typeof(string)) ;			 
		}
		public static string RetrieveString(string str)
		{
			// Removes every bracket and then trims, e.g. " [Order Id] " gives "Order Id".
			str = str.Replace("[","") ;
			str = str.Replace("]","") ;
			return str.Trim() ;
		}
	}
}
