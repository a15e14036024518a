using System;

namespace DevAge
{
	/// <summary>
	/// Base class of the DevAge exceptions.
	/// </summary>
	[Serializable]
	public class DevAgeApplicationException : ApplicationException
	{
		public DevAgeApplicationException(string p_strErrDescription) : base(p_strErrDescription)
		{
		}

		public DevAgeApplicationException(string p_strErrDescription, Exception p_InnerException) : base(p_strErrDescription, p_InnerException)
		{
		}
	}
}
