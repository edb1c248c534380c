/*
 * Contract for code generators exposing a file name, output kind, generated text and underlying
 * string buffer.
 */
using System.Windows.Forms;
using System.Text;
using Microsoft.Win32;

namespace Vsip.GroveKit
{
	public enum BuilderCodeType
	{
		CS=0,
		XML=1
	};

	public interface CodeBuilder
	{
		string CurrentFileName
		{
			get ;
		}

		BuilderCodeType CodeType
		{
			get ;
		}

		string Generate();

		StringBuilder GetStringBuilder();
	}
}
