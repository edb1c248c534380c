/*
 * Generates a C# Grove.ORM query class for a stored procedure, with one field and one property for
 * each parameter of a supported type. The class is named from the procedure name and bound to the
 * procedure through the DataTable attribute. GetStringBuilder writes the header, then a backing
 * field per parameter, then the collected properties, and Generate returns the text.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using System.Text;

namespace Vsip.GroveKit
{
	/// <summary>
	/// SPQueryCodeBuilder 的摘要说明。
	/// </summary>
	public class SPQueryCodeBuilder:CodeBuilder 
	{
		private System.Collections.ArrayList parameters; // 前活动参数列表
		private string className = "";   // 代码对象名称
		private BuilderCodeType codeType;   // 此Generator要生成的代码类型
		private string nameSpace; // 命名空间
		public SPQueryCodeBuilder(System.Collections.ArrayList parameters,string nameSpace,string SPName)
		{
			this.parameters = parameters;
			this.nameSpace = nameSpace;
			// Trims the name and replaces spaces, e.g. " Get Orders" becomes Get_Orders, giving
			// the class Get_Orders_Query, result table Get_Orders_QueryResult and file
			// Get_Orders.cs.
			this.className = SPName.Trim().Replace(" ","_");
			codeType = BuilderCodeType.CS;
		}

		/// <summary>
		/// 代码类型
		/// </summary>
		public BuilderCodeType CodeType
		{
			get{return this.codeType;}
		}
		public string CurrentFileName
		{
			get{return this.className+".cs";}
		}
		/// <summary>
		/// 生成代码
		/// </summary>
		public string Generate()
		{
			return GetStringBuilder().ToString();
		}
		/// <summary>
		/// Appends a public property that reads and writes the underscore-prefixed field of the
		/// same name.
		/// </summary>
		private void GenAttrDef(string columnName,StringBuilder propsb,string newLine,string dataType)
		{
			propsb.Append("\t\tpublic "+dataType+" "+columnName+newLine);
			propsb.Append("\t\t{"+newLine);
			propsb.Append("\t\t\tget{return this._"+columnName+";}"+newLine);
			propsb.Append("\t\t\tset{this._"+columnName+"=value;}"+newLine);
			propsb.Append("\t\t}"+newLine);
		}

		public StringBuilder GetStringBuilder()
		{
			string newLine = System.Environment.NewLine;
			StringBuilder sb = new StringBuilder();
			sb.Append("namespace "+nameSpace);
			sb.Append(newLine+"{"+newLine);
			sb.Append("\tusing System;"+newLine);
			sb.Append("\tusing Grove.ORM;"+newLine);
			//定义实体类型
			sb.Append("\t[DataTable(\""+className+"_QueryResult\",SelectStoredProcedure=\""+className+"\")]"+newLine);
			sb.Append("\tpublic class "+className+"_Query"+newLine);
			sb.Append("\t{"+newLine);

			// Properties go into a separate builder, so in the output all backing fields come
			// before all properties.
			StringBuilder propsb = new StringBuilder();
      
			for(int i=0;i<parameters.Count;i++)
			{
				SqlParameter sp = ((SqlParameter)parameters[i]);
				// Character types map to string, Int and TinyInt to int, and DateTime and
				// SmallDateTime to DateTime; a parameter of any other type produces no member.
				if(sp.SqlDbType.Equals(System.Data.SqlDbType.NChar) || sp.SqlDbType.Equals(System.Data.SqlDbType.NVarChar) || sp.SqlDbType.Equals(System.Data.SqlDbType.VarChar) || sp.SqlDbType.Equals(System.Data.SqlDbType.NText) || sp.SqlDbType.Equals(System.Data.SqlDbType.Text) || sp.SqlDbType.Equals(System.Data.SqlDbType.Char))
				{
					// Remove(0,1) drops the first character of the parameter name, e.g. @OrderId
					// becomes OrderId.
					sb.Append("\tstring _"+sp.ParameterName.Remove(0,1)+";"+newLine);
					GenAttrDef(sp.ParameterName.Remove(0,1),propsb,newLine,"string");
				}
				else if(sp.SqlDbType.Equals(System.Data.SqlDbType.Int) || sp.SqlDbType.Equals(System.Data.SqlDbType.TinyInt))
				{
					sb.Append("\tint _"+sp.ParameterName.Remove(0,1)+";"+newLine);
					GenAttrDef(sp.ParameterName.Remove(0,1),propsb,newLine,"int");
				}
				else if(sp.SqlDbType.Equals(System.Data.SqlDbType.DateTime) || sp.SqlDbType.Equals(System.Data.SqlDbType.SmallDateTime))
				{
					sb.Append("\tDateTime _"+sp.ParameterName.Remove(0,1)+";"+newLine);
					GenAttrDef(sp.ParameterName.Remove(0,1),propsb,newLine,"DateTime");
				}
			}
			if(propsb.ToString()!=null)
				sb.Append(propsb.ToString());
			sb.Append("\t}");

			// 写入所有代码
			sb.Append(System.Environment.NewLine+"}");

			return sb;
		}
	}
}
