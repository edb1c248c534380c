/*
 * Holds a field name and a comparison operator string. Only the parameterless constructor sets the
 * operator, to "="; the other constructor leaves it null.
 */
namespace Vsip.GroveKit.SQLView
{
	public class RelationDetail
	{
		private string _compare;
		private string _fieldsName;

		public RelationDetail(string fieldsName)
		{
			_fieldsName=fieldsName;
		}
		public RelationDetail()
		{
			_compare="=";
		}

		public string FieldsName
		{
			get
			{
				return _fieldsName;
			}
			set
			{
				_fieldsName=value;
			}
		}
		public string Compare
		{
			get
			{
				return _compare;
			}
			set
			{
				_compare=value;
			}
		}
	}
}
