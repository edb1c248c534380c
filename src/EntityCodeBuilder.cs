/*
 * Builds C# source text for an entity class from a table's column rows held in an EntityData,
 * adding a table attribute on the class and an attribute on each property. GetStringBuilder walks
 * the column rows once. For each column it writes a private field straight into the main buffer
 * and hands a matching attribute and property to GenAttrDef, which writes them into a second
 * buffer. That second buffer is appended after all the fields. Column types and the PFKs table
 * come from the DataBase singleton on every call. Generate returns the text, and CurrentFileName
 * is className plus ".cs".
 */
namespace Vsip.GroveKit
{
    using System;
    using System.Data;
    using System.Text;

    public class EntityCodeBuilder : CodeBuilder
    {
        private EntityData entity;
        private string nameSpace;
        private string className;
        private BuilderCodeType codeType;

        public EntityCodeBuilder(EntityData entity, string nameSpace, string className)
        {
            this.entity = entity;
            this.nameSpace = nameSpace;
            this.className = className;
            this.codeType = BuilderCodeType.CS;
        }

        public string Generate()
        {
            return this.GetStringBuilder().ToString();
        }

        public BuilderCodeType CodeType
        {
            get
            {
                return this.codeType;
            }
        }

        public string CurrentFileName
        {
            get
            {
                return (this.className + ".cs");
            }
        }

        public StringBuilder GetStringBuilder()
        {
            IDataBase instance = DataBase.Instance();
            // Looked up by className, so the table name and the generated class name must match;
            // its "PFKs" table feeds both key checks in the loop.
            EntityData primaryAndForeignKeys = instance.GetPFKs(this.className);
            string newLine = Environment.NewLine;
            StringBuilder builder = new StringBuilder();
            builder.Append("namespace " + this.nameSpace);
            builder.Append(newLine + "{" + newLine);
            builder.Append("\tusing System;" + newLine);
            builder.Append("\tusing Grove.ORM;" + newLine);
            builder.Append("\t[DataTable(\"" + this.className + "\")]" + newLine);
            builder.Append("\tpublic class " + this.className + newLine);
            builder.Append("\t{" + newLine);
            // A separate buffer lets a single pass over the columns emit every field first and
            // then every property.
            StringBuilder propertyBuilder = new StringBuilder();
            // Needs a table named className plus "Columns", e.g. "OrderColumns" for class "Order",
            // and each row needs a Column_Name value.
            foreach (DataRow row in this.entity.Tables[this.className + "Columns"].Rows)
            {
                bool isPK = ToolUtil.CheckPK(row["Column_Name"].ToString(), primaryAndForeignKeys.Tables["PFKs"]);
                bool isFK = ToolUtil.CheckFK(row["Column_Name"].ToString(), primaryAndForeignKeys.Tables["PFKs"]);
                // Makes one database call per column; the returned text is used verbatim as both
                // the field type and the property type.
                string columnDataType = instance.GetTableColumnDataType(this.className, row["Column_Name"].ToString());
                // The field name is the column name with an underscore prefix, e.g. column Id
                // becomes _Id, which the property accessors refer to.
                builder.Append("\t\t" + columnDataType + " _" + row["Column_Name"].ToString() + ";" + newLine);
                this.GenAttrDef(isPK, isFK, row["Column_Name"].ToString(), propertyBuilder, newLine, columnDataType);
            }
            builder.Append(newLine);
            builder.Append(propertyBuilder.ToString());
            builder.Append("\t}");
            // Closes the class brace, then the namespace brace, and returns the same builder so
            // callers can append more.
            return (builder.Append(Environment.NewLine + "}"));
        }
        private void GenAttrDef(bool isPK, bool isFK, string columnName, StringBuilder propsb, string newLine, string dataType)
        {
            // The key check comes first, so a column flagged as both key and foreign key gets only
            // KeyField.
            if (isPK)
            {
                propsb.Append("\t\t[KeyField(\"" + columnName + "\")]" + newLine);
            }
            else if (isFK)
            {
                propsb.Append("\t\t[ForeignKeyField(\"" + columnName + "\")]" + newLine);
            }
            else
            {
                propsb.Append("\t\t[DataField(\"" + columnName + "\")]" + newLine);
            }
            propsb.Append("\t\tpublic " + dataType + " " + columnName + newLine);
            propsb.Append("\t\t{" + newLine);

            propsb.Append("\t\t\tget{return this._" + columnName + ";}" + newLine);
            propsb.Append("\t\t\tset{this._" + columnName + "=value;}" + newLine);
            propsb.Append("\t\t}" + newLine);
        }
    }
}
