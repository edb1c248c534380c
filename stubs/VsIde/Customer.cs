// Sample entity class of the stand-in IDE (stubs/VsIde), compiled into VsIde.exe: name it on the
// command line (Sample.Customer) to have it as the selected class of the Class Members window.
using System;
using System.ComponentModel;

namespace Sample
{
	public class Customer
	{
		private int id;
		private string company;
		private DateTime created;

		[Description("Customer key"), Browsable(false)]
		public int CustomerId
		{
			get { return id; }
			set { id=value; }
		}

		[Description("Company name")]
		public string CompanyName
		{
			get { return company; }
			set { company=value; }
		}

		public DateTime Since
		{
			get { return created; }
			set { created=value; }
		}

		public void Save()
		{
		}

		public bool Validate()
		{
			return company!=null;
		}
	}
}
