/*
 * Defines serializable exception types deriving from DevAgeApplicationException, each building its
 * message from the offending type, parameter or value. Every type has a constructor that also
 * takes an inner exception, keeping the cause while adding context. ConversionErrorException can
 * also prefix a caller-supplied explanation.
 */
using System;
using DevAge;

namespace DevAge
{
	[Serializable]
	public class TypeNotSupportedException : DevAgeApplicationException
	{
		/// <summary>
		/// pType.ToString() is called before the base constructor runs, so a null type throws
		/// NullReferenceException instead of this exception.
		/// </summary>
		public TypeNotSupportedException(Type pType) : base("Type " + pType.ToString() + " not supported exception")
		{
		}

		public TypeNotSupportedException(Type pType, Exception p_InnerException)
			: base("Type " + pType.ToString() + " not supported exception", p_InnerException)
		{
		}
	}

	[Serializable]
	public class UnrecognizedCommandLineParametersException : DevAgeApplicationException
	{
		public UnrecognizedCommandLineParametersException(string parameter) : base("Unrecognized command line parameter "+parameter+".")
		{
		}

		public UnrecognizedCommandLineParametersException(string parameter, Exception p_InnerException)
			: base("Unrecognized command line parameter "+parameter+".", p_InnerException)
		{
		}
	}
		
	[Serializable]
	public class ConversionErrorException : DevAgeApplicationException
	{
	    /// <summary>
	    /// The extended message leads, so ("Int32", "abc", "Empty field") gives "Empty field,
	    /// cannot convert abc to Int32.".
	    /// </summary>
	    public ConversionErrorException(string destinationType, string value, string extendedMessage) : base(extendedMessage+", cannot convert "+value+" to "+destinationType+".")
	    {
	    }

	    public ConversionErrorException(string destinationType, string value) : base("Cannot convert "+value+" to "+destinationType+".")
	    {
	        
	    }

	    public ConversionErrorException(string destinationType, string value, Exception p_InnerException)
			: base("Cannot convert "+value+" to "+destinationType+".", p_InnerException)
	    {
	        
	    }
	}
}
