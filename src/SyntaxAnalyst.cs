/*
 * Declares an empty SyntaxAnalyst class that has only a parameterless constructor.
 */
using System.Data.SqlClient ;
using System.Data.OleDb ;
using System.Windows.Forms;
namespace Vsip.GroveKit
{
	public class SyntaxAnalyst
	{
		public SyntaxAnalyst()
		{
		}
		
	}
}
