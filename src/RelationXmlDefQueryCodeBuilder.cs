/*
 * Writes an XML definition of a relation query: the query name as TableName, a single select
 * operation, one RelationReflect element per relation with a Relation child for each join detail,
 * and a DataField element for every selected column of every table definition. Tables are referred
 * to only by alias, and the file name is the constructor's query name with .xml added.
 */
using System;
using System.Collections;
using System.Text;

namespace Vsip.GroveKit
{
	/// <summary>
	/// RelationXmlDefQueryCodeBuilder 的摘要说明。
	/// </summary>
	public class RelationXmlDefQueryCodeBuilder : CodeBuilder
	{
    private string className;
    private string nameSpace;
	  private BuilderCodeType codeType;
	  private System.Collections.ArrayList RelationDefs;
	  private System.Collections.ArrayList TableDefs;
    public RelationXmlDefQueryCodeBuilder(string relationQueryName,string nameSpace,System.Collections.ArrayList relationDefs,System.Collections.ArrayList tableDefs)
    {
      this.className = relationQueryName;
      this.nameSpace = nameSpace;
      this.RelationDefs = relationDefs;
      this.TableDefs = tableDefs;
      codeType = BuilderCodeType.XML;
    }
	  public BuilderCodeType CodeType
	  {
	    get{return this.codeType;}
	  }
	  public string CurrentFileName
	  {
	    get{return this.className+".xml";}
	  }
	  public string Generate()
	  {
	    return GetStringBuilder().ToString();
	  }
    public StringBuilder GetStringBuilder()
    {
      string newLine = System.Environment.NewLine;
      StringBuilder sbcode = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\" ?>"+newLine);
      
      sbcode.Append("<Entitys>"+newLine);
      sbcode.Append("<TableName>"+this.className+"</TableName>"+newLine);
      sbcode.Append("<OperationTypes>"+newLine);
      sbcode.Append("\t<OperationType Name=\"select\" />"+newLine);
      sbcode.Append("</OperationTypes>"+newLine);
      
      sbcode.Append("<Relationships>"+newLine);
		
      for(int i=0;i<this.RelationDefs.Count;i++)
      {
        SQLView.RelationDef rd = (SQLView.RelationDef)this.RelationDefs[i];
        // Name holds the left and source aliases split at the first colon; only these aliases are
        // written to the output.
        string[] mapname = rd.Name.Split(new char[]{':'},2);
        string[] tablename = rd.RealTablesName.Split(new char[]{':'},2);
		
        sbcode.Append("\t<RelationReflect Table=\""+mapname[0]+"\" SourceTable=\""+mapname[1]+"\">"+newLine);
        for(int j=0;j<rd.RelationDetails.Count;j++)
        {
          SQLView.RelationDetail rdt = (SQLView.RelationDetail)rd.RelationDetails[j];
          string[] detailName = rdt.FieldsName.Split(new char[]{':'},2);
          // The compare operator is copied as given; a detail with FieldsName Id:OrderId and
          // compare = gives Field Id, SourceField OrderId and Compare =.
          sbcode.Append("\t\t<Relation Field=\""+detailName[0]+"\" SourceField=\""+detailName[1]+"\" Compare=\""+rdt.Compare+"\" />"+newLine);
        }
        sbcode.Append("\t</RelationReflect>"+newLine);
      }
		  
      sbcode.Append("</Relationships>"+newLine);
      
      sbcode.Append("<DataFields>"+newLine);
      // No alias filter applies here: every selected field of every table is listed, with MapName
      // equal to the column name.
      for(int i=0;i<this.TableDefs.Count;i++)
      {
        SQLView.TableDef td = (SQLView.TableDef)this.TableDefs[i];
        for(int j=0;j<td.SelectedFields.Count;j++)
        {
          string fieldName = td.SelectedFields[j].ToString();
          sbcode.Append("\t<DataField TableName=\""+td.Alias+"\" Name=\""+fieldName+"\" MapName=\""+fieldName+"\" />"+newLine);
        }
      }
      sbcode.Append("</DataFields>"+newLine);
		
      sbcode.Append("</Entitys>");
      return sbcode;
    }
	}
}
