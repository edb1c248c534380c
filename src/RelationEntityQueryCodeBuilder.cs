/*
 * Builds the C# source of a Grove.ORM relation query class from lists of relation definitions and
 * table definitions. GetStringBuilder writes a Relationship_n property with RelationReflect and
 * RelationField attributes for each join detail, collecting the aliases of the tables those
 * relations touch. It then writes a backing field and DataField property for each selected column
 * of every table definition whose alias was collected, reading the column type from the database
 * helper. Generate returns that text; the class name, and with it CurrentFileName, is replaced
 * during generation.
 */
using System;
using System.Collections;
using System.Text;

namespace Vsip.GroveKit
{
	/// <summary>
	/// RelationEntityQueryCodeBuilder 的摘要说明。
	/// </summary>
	public class RelationEntityQueryCodeBuilder : CodeBuilder
    {
      private string className;
      private string nameSpace;
	    private BuilderCodeType codeType;
	    private System.Collections.ArrayList RelationDefs;
	    private System.Collections.ArrayList TableDefs;
      public RelationEntityQueryCodeBuilder(string relationQueryName,string nameSpace,System.Collections.ArrayList relationDefs,System.Collections.ArrayList tableDefs)
      {
        this.className = relationQueryName;
        this.nameSpace = nameSpace;
        this.RelationDefs = relationDefs;
        this.TableDefs = tableDefs;
        codeType = BuilderCodeType.CS;
      }
	    public BuilderCodeType CodeType
	    {
	      get{return this.codeType;}
	    }
	    public string CurrentFileName
	    {
	      get{return this.className+".cs";}
	    }
	    public string Generate()
	    {
	      return GetStringBuilder().ToString();
	    }
    public StringBuilder GetStringBuilder()
    {
      string newLine = System.Environment.NewLine;
      StringBuilder sbcode = new StringBuilder();
      
      sbcode.Append("namespace "+this.nameSpace);
      sbcode.Append(newLine+"{"+newLine);
      sbcode.Append("\tusing System;"+newLine);
      sbcode.Append("\tusing Grove.ORM;"+newLine);
	    ArrayList alAlias = new ArrayList();
	    int index = 0;
      for(int i=0;i<this.RelationDefs.Count;i++)
      {
        SQLView.RelationDef rd = (SQLView.RelationDef)this.RelationDefs[i];
        // Name and RealTablesName each hold two parts split at the first colon, left table then
        // source table; without a colon the [1] lookups below throw.
        string[] mapname = rd.Name.Split(new char[]{':'},2);
		    string[] tablename = rd.RealTablesName.Split(new char[]{':'},2);
		    // The class header is written only while the first relation is handled, so
		    // RelationDefs needs at least one entry; the name comes from that relation's left real
		    // table with spaces removed, e.g. "Order Items" gives OrderItemsRelationQuery.
		    if(i==0)
        {
          this.className = tablename[0].Replace(" ","")+"RelationQuery";
			    sbcode.Append("\t[RelationTable(\""+this.className+"\",BeginWithTable=\""+tablename[0]+"\"");
          if(tablename[0]!=mapname[0])
            sbcode.Append(",BeginWithTableAlias=\""+mapname[0]+"\"");
          sbcode.Append(")]"+newLine);
          sbcode.Append("\tpublic class "+this.className+newLine);
	        sbcode.Append("\t{"+newLine);
			    alAlias.Add(mapname[0]);
        }
		    // Adds the source alias, or the left alias when the source alias is already listed;
		    // only tables whose alias is listed get fields below.
		    if(!alAlias.Contains(mapname[1]))
			    alAlias.Add(mapname[1]);
		    else
			    alAlias.Add(mapname[0]);
		    for(int j=0;j<rd.RelationDetails.Count;j++)
        {
		      // index counts details across all relations, so properties are numbered
		      // Relationship_1, Relationship_2 and onward without restarting for each relation.
		      index++;
          SQLView.RelationDetail rdt = (SQLView.RelationDetail)rd.RelationDetails[j];
          string[] detailName = rdt.FieldsName.Split(new char[]{':'},2);
			    sbcode.Append("\t\t[RelationReflect(\""+tablename[0]+"\",\""+tablename[1]+"\"");
          if(mapname[0]!=tablename[0])
            sbcode.Append(",TableAlias=\""+mapname[0]+"\"");
          if(mapname[1]!=tablename[1])
            sbcode.Append(",SourceTableAlias=\""+mapname[1]+"\"");
			    // INNER JOIN is left as the default; other join types lose their spaces, e.g. LEFT
			    // OUTER JOIN gives TableJOINType.LEFTOUTERJOIN.
			    if(rd.RelationType!="INNER JOIN")
			      sbcode.Append(",JoinType=TableJOINType."+rd.RelationType.Replace(" ",""));
          sbcode.Append(")]"+newLine);
          sbcode.Append("\t\t[RelationField(\""+detailName[0]+"\",\""+detailName[1]+"\"");
          if(rdt.Compare!="=")
            sbcode.Append(",Compare="+ToolUtil.CompareToCompareOptionString(rdt.Compare));
          sbcode.Append(")]"+newLine);
          sbcode.Append("\t\tpublic string Relationship_"+index.ToString()+newLine);
          sbcode.Append("\t\t{"+newLine);
          // For aliases O and C, fields Id and OrderId and compare "=", the getter returns
          // [O].[Id]=[C].[OrderId].
          sbcode.Append("\t\t\tget{return \"["+mapname[0]+"].["+detailName[0]+"]"+rdt.Compare+"["+mapname[1]+"].["+detailName[1]+"]\";}"+newLine);
          sbcode.Append("\t\t}"+newLine);
        }
      }
		
      // Field code is gathered separately and appended after all relationship properties, just
      // before the class is closed.
      StringBuilder tableFields = new StringBuilder(newLine);
      for(int i=0;i<this.TableDefs.Count;i++)
      {
        SQLView.TableDef td = (SQLView.TableDef)this.TableDefs[i];
	      if(alAlias.Contains(td.Alias))
	      {
					IDataBase dbHelper = DataBase.Instance();
					for(int j=0;j<td.SelectedFields.Count;j++)
					{
						string fieldName = td.SelectedFields[j].ToString();
						string dataType = dbHelper.GetTableColumnDataType(td.Name,fieldName);

						tableFields.Append("\t\t"+dataType+" _"+fieldName+";"+newLine);
						tableFields.Append("\t\t[DataField(\""+fieldName+"\",TableName=\""+td.Alias+"\")]"+newLine);
						tableFields.Append("\t\tpublic "+dataType+" "+fieldName+newLine);
						tableFields.Append("\t\t{"+newLine);
						tableFields.Append("\t\t\tget{return this._"+fieldName+";}"+newLine);
						tableFields.Append("\t\t\tset{this._"+fieldName+"=value;}"+newLine);
						tableFields.Append("\t\t}"+newLine);
					}
	      }
      }
      sbcode.Append(tableFields.ToString());
      sbcode.Append("\t}"+newLine);
      sbcode.Append(newLine+"}");
      return sbcode;
    }
	}
}
