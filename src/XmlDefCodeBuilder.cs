/*
 * Emits an XML mapping definition for one table: an XML declaration, the table name, four fixed
 * operation types, then one DataField element per column row. The columns are read from the
 * "<xmlName>Columns" table of the EntityData. Unlike the entity builder, it makes no database
 * calls. Generate returns the text, and CurrentFileName is xmlName plus ".xml".
 */
namespace Vsip.GroveKit
{
    using System;
    using System.Data;
    using System.Text;

    public class XmlDefCodeBuilder : CodeBuilder
    {
        private EntityData entity;
        private string xmlName;
        private BuilderCodeType codeType;

        public XmlDefCodeBuilder(EntityData entity, string xmlName)
        {
            this.entity = entity;
            this.xmlName = xmlName;
            this.codeType = BuilderCodeType.XML;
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
                return (this.xmlName + ".xml");
            }
        }

        public string Generate()
        {
            return this.GetStringBuilder().ToString();
        }

        public StringBuilder GetStringBuilder()
        {
            string newLine = Environment.NewLine;
            StringBuilder builder = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + newLine);
            builder.Append("<Entity>" + newLine);
            builder.Append("<TableName>" + this.xmlName + "</TableName>" + newLine);
            builder.Append("<OperationTypes>" + newLine);
            builder.Append("\t<OperationType Name=\"select\" />" + newLine);
            builder.Append("\t<OperationType Name=\"insert\" />" + newLine);
            builder.Append("\t<OperationType Name=\"update\" />" + newLine);
            builder.Append("\t<OperationType Name=\"delete\" />" + newLine);
            builder.Append("</OperationTypes>" + newLine);
            builder.Append("<DataFields>" + newLine);
            // Needs a table named xmlName plus "Columns"; each row must carry a Column_Name value.
            foreach (DataRow row in this.entity.Tables[this.xmlName + "Columns"].Rows)
            {
                // Column_Name fills both Name and MapName, and IsKey is written as false for every
                // column because this builder does no key lookup.
                builder.Append("\t<DataField Name=\"" + row["Column_Name"].ToString() + "\" MapName=\"" + row["Column_Name"].ToString() + "\" IsKey=\"false\" />" + newLine);
            }
            builder.Append("</DataFields>" + newLine);
            // The closing Entity tag has no trailing newline.
            builder.Append("</Entity>");
            return builder;
        }
    }
}
