using System;
using System.Text;
using System.ComponentModel;


namespace PcProtLibrary
{
	/// <summary>
	/// The numeric values go on the wire as the type byte, so entries must never be reordered or
	/// inserted. New types belong only at the end.
	/// </summary>
	public enum TVarDef    // SEQUENCE 1  always SYNC !!!!  FIXED FIELD ORDERING
	{
		[Description("Dummy")]
		TYPE_DUMMY = 0,
		[Description("Char")]
		TYPE_CHAR,
		[Description("Short")]
		TYPE_SHORT,
		[Description("Long")]
		TYPE_LONG,
		[Description("Ascii")]
		TYPE_ASCII,
		[Description("String")]
		TYPE_STR_ASCII,
		[Description("Array")]
		TYPE_ARRAY_BYTE,
		[Description("Float")]
		TYPE_FLOAT,
		[Description("Bits")]
		TYPE_BIT_SEQ,
		[Description("Time")]
		TYPE_TIME_T,
		[Description("UChar")]
		TYPE_UCHAR,
		[Description("UShort")]
		TYPE_USHORT,
		[Description("ULong")]
		TYPE_ULONG,
	}
}
