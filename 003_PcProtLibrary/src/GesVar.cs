/*
 * Holds one protocol variable whose TVarDef type decides where its value lives: integers in a
 * 64-bit field, floats in a single-precision field, text in a string. Values arrive as
 * little-endian bytes through memoVar, as 16-bit registers, text or boxed numbers through
 * setValue, and as scaled input through setPrintableValue; fillBuff writes integers and text back
 * as bytes. Multiplier scales raw to printable on read, and setValue(object) and setPrintableValue
 * divide by it on write. Setters notify only when the value changes or before the first
 * initialization, and subscribing registers the variable with its Protocol's refresh list.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PcProtLibrary
{
	public class GesVar : ICloneable, INotifyPropertyChanged
	{
		public double scale;

		private int _idVar;
		private TVarDef _type;
		private int _len;
		private bool _isValid;
		private bool _inError;

		/// <summary>
		/// Until set, each setter notifies even when the new value equals the stored one, so the
		/// first accepted update reaches subscribers; memoVar neither reads nor sets it.
		/// </summary>
		private bool _isInitialized = false;
		private Int64 _lvalue;
		private float _fvalue;
		private string _strValue;


		public string Descriptor { get; set; }

		public string IdVarDescriptor
		{
			get
			{
				return string.Format("{0} - {1}", idVar, Descriptor);
			}
		}
		public double Multiplier { get; set; }

		public string MeasureUnit { get; set; }

		/// <summary>
		/// Null means the variable has no bit meanings: IsBitField tests exactly this, and
		/// InsertBitField creates the list on first use.
		/// </summary>
		public BitFieldMemoList bitFieldMemoList;

		public int minValue;
		public int maxValue;

		public bool Visible { get; set; }

		public int Level { get; set; }

		public string Format { get; set; }

		public string Group { get; set; }

		public bool IsWritable { get; set; }

		/// <summary>
		/// While null, subscribing and unsubscribing only change the local handler list, and
		/// nothing is registered for refresh.
		/// </summary>
		internal IProtocol Protocol { get; set; }

		/// <summary>
		/// This event is for client associated with this variable not for protocol
		/// Protocol is signaled by adding variable in a list that need to be updated if is queried
		/// </summary>
		private event PropertyChangedEventHandler _propertyChanged;
		/// <summary>
		/// Each add and each remove calls the Protocol, so two handlers added mean two
		/// InsertIntoRefreshList calls; the handlers themselves live in the private event.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				if (Protocol != null)
					this.Protocol.InsertIntoRefreshList(this);
				this._propertyChanged += value;
			}
			 
			remove
			{
				if (Protocol != null)
					this.Protocol.RemoveFromRefreshList(this);
				this._propertyChanged -= value;
			}
		}

		/// <summary>
		/// Output is the id, the descriptor if present, then the text value or, when there is none,
		/// the integer field. A float variable therefore shows its integer field, e.g. "12 Pressure
		/// :0".
		/// </summary>
		public override string ToString()
		{
			string str = _idVar.ToString();
			if (this.Descriptor != null)
				str += " " + this.Descriptor;

			if(_strValue != null)
				str += " :" + _strValue;
			else
				str += " :" + _lvalue.ToString();
			return str;
		}

		public GesVar() { _isValid = false; _isInitialized = false; Multiplier = 1; Visible = true; }

		public GesVar(int id) { _idVar = id; _isValid = false; _isInitialized = false; Multiplier = 1; Visible = true; }

		/// <summary>
		/// TYPE_DUMMY leaves the variable invalid with the default type. Any other type marks it
		/// valid, and only the six integer types get a byte length (1, 2 or 4), so FLOAT and the
		/// text types keep length 0.
		/// </summary>
		public GesVar(int id, Int64 value, TVarDef type = TVarDef.TYPE_DUMMY)
		{
			_idVar = id;
			_lvalue = value;
			_isInitialized = true;
			Visible = true;
			Multiplier = 1.0;
			if (type == TVarDef.TYPE_DUMMY)
			{
				_isValid = false;
			}
			else
			{
				_type = type;
				switch (_type)
				{
					case TVarDef.TYPE_LONG:
					case TVarDef.TYPE_ULONG:
						{
							_len = 4;
							break;
						}

					case TVarDef.TYPE_SHORT:
					case TVarDef.TYPE_USHORT:
						{
							_len = 2;
							break;
						}

					case TVarDef.TYPE_CHAR:
					case TVarDef.TYPE_UCHAR:
						{
							_len = 1;
							break;
						}
				}
				_isValid = true;
			}
		}

		/// <summary>
		/// The type stays at its default and the variable is invalid, so fillBuff writes nothing
		/// for it until memoVar or fillFromVar sets a type.
		/// </summary>
		public GesVar(int id, string strValue)
		{
			_idVar = id;
			_strValue = strValue;
			_isValid = false;
			_isInitialized = true;
			Multiplier = 1.0;
			Visible = true;
		}

		public int idVar { get { return _idVar; } }

		public Int64 value { get { return _lvalue; } }

		public float fvalue { get { return _fvalue; } }

		/// <summary>
		/// The raw field is masked to the declared width and reinterpreted before scaling. SHORT
		/// with raw 65535 reads (Int16)0xFFFF = -1, so Multiplier 0.5 yields -0.5, while USHORT
		/// yields 32767.5. CHAR is read as an unsigned byte, like UCHAR.
		/// </summary>
		public double PrintableValue
		{
			get
			{
				switch (_type)
				{
					case (TVarDef.TYPE_CHAR):
						return ((byte)(_lvalue & 0xff)) * this.Multiplier;
					case (TVarDef.TYPE_UCHAR):
						return ((byte)(_lvalue & 0xff)) * this.Multiplier;
					case (TVarDef.TYPE_SHORT):
						return ((Int16)(_lvalue & 0xffff)) * this.Multiplier;
					case (TVarDef.TYPE_USHORT):
						return ((UInt16)(_lvalue & 0xffff)) * this.Multiplier;
					case (TVarDef.TYPE_LONG):
						return _lvalue * this.Multiplier;
					case (TVarDef.TYPE_ULONG):
						return ((UInt64)_lvalue) * this.Multiplier;
					case (TVarDef.TYPE_FLOAT):
						return _fvalue * this.Multiplier;
					default:
						return _lvalue * this.Multiplier;
				}
			}
		}

		/// <summary>
		/// Format picks the composite format. A leading ':' or ',' is appended as is (":F2" gives
		/// "{0:F2}"), a leading digit becomes an alignment ("8" gives "{0,8}"), and anything else
		/// becomes a format string ("N1" gives "{0:N1}"). Unlike PrintableValue, the raw field is
		/// not masked to the type width. Types without a case, TYPE_ASCII included, give an empty
		/// string.
		/// </summary>
		public virtual string strValue
		{
			get
			{
				string strFormat;

				switch (_type)
				{
					case TVarDef.TYPE_STR_ASCII:
						return _strValue;
					case TVarDef.TYPE_CHAR:
					case TVarDef.TYPE_SHORT:
					case TVarDef.TYPE_LONG:
						if (string.IsNullOrEmpty(Format))
						{
							return (_lvalue * Multiplier).ToString();
						}
						if (Format.StartsWith(":") || Format.StartsWith(","))
						{
							strFormat = string.Format("{{0{0}}}", Format);
						}
						else if (Char.IsDigit(Format[0]))
						{
							strFormat = string.Format("{{0,{0}}}", Format);
						}
						else
						{
							strFormat = string.Format("{{0:{0}}}", Format);
						}
						return string.Format(strFormat, _lvalue * Multiplier);
					case TVarDef.TYPE_UCHAR:
					case TVarDef.TYPE_USHORT:
					case TVarDef.TYPE_ULONG:
						if (string.IsNullOrEmpty(Format))
						{
							return ((UInt64)_lvalue * Multiplier).ToString();
						}
						if (Format.StartsWith(":") || Format.StartsWith(","))
						{
							strFormat = string.Format("{{0{0}}}", Format);
						}
						else if (Char.IsDigit(Format[0]))
						{
							strFormat = string.Format("{{0,{0}}}", Format);
						}
						else
						{
							strFormat = string.Format("{{0:{0}}}", Format);
						}
						// The scaled double is cast back to UInt64 before formatting, so fractions
						// are dropped: raw 25 with Multiplier 0.1 prints 2.
						return string.Format(strFormat, (UInt64)(_lvalue * Multiplier));
					case TVarDef.TYPE_FLOAT:
						if (string.IsNullOrEmpty(Format))
						{
							return (_fvalue * Multiplier).ToString();
						}
						if (Format.StartsWith(":") || Format.StartsWith(","))
						{
							strFormat = string.Format("{{0{0}}}", Format);
						}
						else if (Char.IsDigit(Format[0]))
						{
							strFormat = string.Format("{{0,{0}}}", Format);
						}
						else
						{
							strFormat = string.Format("{{0:{0}}}", Format);
						}
						return string.Format(strFormat, _fvalue * Multiplier);
					default:
						return string.Empty;
				}
			}
		}

		public TVarDef type { get { return _type; } }

		public int len { get { return _len; } }

		/// <summary>
		/// The 32-bit types and FLOAT span two 16-bit registers, matching the two-word reads in
		/// setValue(UInt16[], int); every other type takes one.
		/// </summary>
		public int nModbusRegister
		{
			get
			{
				if (this.type == TVarDef.TYPE_FLOAT ||
				     this.type == TVarDef.TYPE_LONG ||
					  this.type == TVarDef.TYPE_ULONG)
					return (2);
				else
					return (1);
			}
		}

		public bool inError { get { return _inError; } set { _inError = value; } }

		/// <summary>
		/// Every notification names PrintableValue, whichever field changed.
		/// </summary>
		private void OnPropertyChanged()
		{
			if (_propertyChanged != null)
				this._propertyChanged(this, new PropertyChangedEventArgs("PrintableValue"));
		}

		/// <summary>
		/// Loads a value from text without notifying subscribers or touching the initialized flag.
		/// Integer types parse with Convert.ToInt64, which throws on bad text. TYPE_ASCII is
		/// accepted but stores nothing. FLOAT and any other type reach the default and are marked
		/// invalid and in error.
		/// </summary>
		public void memoVar(int id, TVarDef type, int len, string str)
		{
			_idVar = id;
			_type = type;
			_len = len;
			_isValid = true;
			_inError = false;
			switch (type)
			{
				case (TVarDef.TYPE_CHAR):
				case (TVarDef.TYPE_SHORT):
				case (TVarDef.TYPE_LONG):
				case (TVarDef.TYPE_UCHAR):
				case (TVarDef.TYPE_USHORT):
				case (TVarDef.TYPE_ULONG):
					{
						_lvalue = Convert.ToInt64(str);
						break;
					}
				case (TVarDef.TYPE_STR_ASCII):
					{
						_strValue = str;
						break;
					}
				case (TVarDef.TYPE_ASCII):
					{
						break;
					}
				default:
					{
						_isValid = false;
						_inError = true;
						break;
					}
			}
		}

		/// <summary>
		/// Bytes are little-endian, with the first byte least significant, and the number of bytes
		/// read follows the type, not len. Example: SHORT {0x34, 0x12} gives 0x1234 = 4660, and
		/// {0xFF, 0xFF} gives -1 as SHORT but 65535 as USHORT. The id is kept, and subscribers are
		/// not notified.
		/// </summary>
		public void memoVar(TVarDef type, int len, byte[] buff)
		{
			_type = type;
			_len = len;
			_isValid = true;
			_inError = false;
			switch (type)
			{
				case (TVarDef.TYPE_CHAR):
					{
						_lvalue = buff[0];
						break;
					}
				case (TVarDef.TYPE_SHORT):
					{
						_lvalue = (Int16)((buff[1] << 8) + buff[0]);
						break;
					}
				case (TVarDef.TYPE_LONG):
					{
						// The sum is computed in int, so {0xFF, 0xFF, 0xFF, 0xFF} gives -1,
						// sign-extended into the 64-bit field. ULONG below casts through UInt32
						// and gives 4294967295 instead.
						_lvalue = ((buff[3] << 24) + (buff[2] << 16) + (buff[1] << 8) + buff[0]);
						break;
					}
				case (TVarDef.TYPE_UCHAR):
					{
						_lvalue = buff[0];
						break;
					}
				case (TVarDef.TYPE_USHORT):
					{
						_lvalue = ((UInt16)((buff[1] << 8) + buff[0]));
						break;
					}
				case (TVarDef.TYPE_ULONG):
					{
						_lvalue = ((UInt32)((buff[3] << 24) + (buff[2] << 16) + (buff[1] << 8) + buff[0]));
						break;
					}
				case (TVarDef.TYPE_STR_ASCII):
					{
						// len is clipped to the last index so the terminator write stays in
						// bounds; for example, a 10-byte buffer with len 20 uses len 9. The
						// caller's buffer is modified, and the text ends at the first zero byte
						// from the start, which can come before len.
						if (len >= buff.Length)
						{
							len = buff.Length - 1;
						}
						buff[len] = 0;
						int idx = Array.IndexOf(buff, (byte)0x00);
						if (idx < 0)
						{
							idx = len;
						}
						_strValue = System.Text.Encoding.ASCII.GetString(buff, 0, idx);
						break;
					}
				case (TVarDef.TYPE_ASCII):
					{
						break;
					}
				default:
					{
						_isValid = false;
						_inError = true;
						break;
					}
			}
		}

		/// <summary>
		/// Writes the integer types little-endian from offset, the inverse of memoVar, and returns
		/// _isValid; an invalid variable writes nothing. FLOAT and TYPE_ASCII reach the default,
		/// write nothing and still return the validity flag. The buffer must have room for the
		/// type's bytes after offset.
		/// </summary>
		public bool fillBuff(byte[] buff, int offset)
		{
			if (_isValid)
			{
				switch (_type)
				{
					case (TVarDef.TYPE_CHAR):
						{
							buff[offset] = (byte)_lvalue;
							break;
						}
					case (TVarDef.TYPE_SHORT):
						{
							buff[offset++] = (byte)(((UInt16)_lvalue));
							buff[offset++] = (byte)(((UInt16)_lvalue) >> 8);
							break;
						}
					case (TVarDef.TYPE_LONG):
						{
							buff[offset++] = (byte)(_lvalue);
							buff[offset++] = (byte)(_lvalue >> 8);
							buff[offset++] = (byte)(_lvalue >> 16);
							buff[offset++] = (byte)(_lvalue >> 24);
							break;
						}
					case (TVarDef.TYPE_UCHAR):
						{
							buff[offset] = (byte)_lvalue;
							break;
						}
					case (TVarDef.TYPE_USHORT):
						{
							buff[offset++] = (byte)(_lvalue);
							buff[offset++] = (byte)(_lvalue >> 8);
							break;
						}
					case (TVarDef.TYPE_ULONG):
						{
							buff[offset++] = (byte)(_lvalue);
							buff[offset++] = (byte)(_lvalue >> 8);
							buff[offset++] = (byte)(_lvalue >> 16);
							buff[offset++] = (byte)(_lvalue >> 24);
							break;
						}
					case (TVarDef.TYPE_STR_ASCII):
						{
							// The whole tail of the buffer from offset is zeroed first, then the
							// text is copied and cut to fit, so shorter text leaves zero padding.
							// A null _strValue makes GetBytes throw.
							byte[] ValueBytes = System.Text.Encoding.ASCII.GetBytes(this._strValue);
							int copyLen = ValueBytes.Length;
							Array.Clear(buff, offset, buff.Length - offset);
							if (copyLen > buff.Length - offset)
								copyLen = buff.Length - offset;
							System.Buffer.BlockCopy(ValueBytes, 0, buff, offset, copyLen);
							break;
						}
					default:
						{
							break;
						}
				}
			}
			return _isValid;
		}

		/// <summary>
		/// Copies type, id and flags from myVar and marks this variable valid whatever myVar's
		/// validity; the two flags add the value and range, and the descriptive data. A null myVar
		/// does nothing. Level, Format, Group, Protocol, the error flag and subscribers are not
		/// copied.
		/// </summary>
		public void fillFromVar(GesVar myVar, bool loadDescription, bool loadValue)
		{
			if (myVar != null)
			{
				_len = myVar.len;
				_type = myVar.type;
				_idVar = myVar._idVar;
				_isValid = true;
				_isInitialized = myVar._isInitialized;
				Visible = myVar.Visible;
				IsParameter = myVar.IsParameter;
				IsWritable = myVar.IsWritable;
				if (loadValue)
				{
					_lvalue = myVar._lvalue;
					_fvalue = myVar._fvalue;
					// This reads the strValue property, so for a numeric source it stores the
					// formatted text, which ToString then shows instead of the integer.
					_strValue = myVar.strValue;
					minValue = myVar.minValue;
					maxValue = myVar.maxValue;
				}
				if (loadDescription)
				{
					this.Descriptor = myVar.Descriptor;
					scale = myVar.scale;
					MeasureUnit = myVar.MeasureUnit;
					Multiplier = myVar.Multiplier;
					if (myVar.bitFieldMemoList != null)
					{
						// The copy gets a new list holding the same BitFieldMemo objects; if the
						// source has no list, this variable keeps whatever list it had.
						bitFieldMemoList = new BitFieldMemoList();
						foreach (BitFieldMemo bf in myVar.bitFieldMemoList)
						{
							bitFieldMemoList.Add(bf);
						}
					}
				}
			}
		}

		public bool isValid { get { return _isValid; } }

		public bool isFloat()
		{
			return type == TVarDef.TYPE_FLOAT;
		}

		public bool isNumber()
		{
			return type == TVarDef.TYPE_FLOAT ||
				type == TVarDef.TYPE_LONG ||
				type == TVarDef.TYPE_ULONG ||
				type == TVarDef.TYPE_SHORT ||
				type == TVarDef.TYPE_USHORT ||
				type == TVarDef.TYPE_CHAR ||
				type == TVarDef.TYPE_UCHAR;
		}

		///
		/// The action of the following functions is limited to update of the datafield matching
		/// the argument type function signature in order to avoid ambiguous conversion when overloaded
		/// Calling 'setValue' with a TYPE of argument not matching with 'GesVar.type' is ignored
		/// 
		public void setValue(string val)
		{
			// Text that fails to parse is ignored, yet the variable still ends up marked
			// initialized. No Multiplier is applied, integer types get no range check for their
			// width, and non-numeric types store the text itself.
			if (isFloat())
			{
				try
				{
					float fVal = Convert.ToSingle(val);
					if (_fvalue != fVal || !_isInitialized)
					{
						_fvalue = fVal;
						OnPropertyChanged();
					}
				}
				catch (FormatException)
				{
				}
			}
			else if (isNumber())
			{
				try
				{
					// Convert.ToInt64 covers the unsigned 32-bit range; text outside the Int64
					// range throws OverflowException, which is not caught.
					Int64 iVal = Convert.ToInt64(val);
					if (_lvalue != iVal || !_isInitialized)
					{
						_lvalue = iVal;
						OnPropertyChanged();
					}
				}
				catch (FormatException)
				{
				}
			}
			else
			{
				if (_strValue != val || !_isInitialized)
				{
					_strValue = val;
					OnPropertyChanged();
				}
			}
			_isInitialized = true;
		}

		/// <summary>
		/// Boxed numbers are divided by Multiplier before storing, the inverse of PrintableValue:
		/// Int32 250 with Multiplier 0.5 stores 500. Integer quotients are truncated toward zero.
		/// Other boxed types, and numbers aimed at a non-numeric variable, are ignored without
		/// marking the variable initialized.
		/// </summary>
		public void setValue(object val)
		{
			if (val is Int16)
			{
				if (isFloat())
				{
					float fVal = (float)((Int16)val / Multiplier);
					if (_fvalue != fVal || !_isInitialized)
					{
						_fvalue = fVal;
						OnPropertyChanged();
					}
					_isInitialized = true;
					return;
				}
				else if (isNumber())
				{
					Int16 iVal = (Int16)((Int16)val / Multiplier);
					if (_lvalue != iVal || !_isInitialized)
					{
						_lvalue = iVal;
						OnPropertyChanged();
					}
					_isInitialized = true;
					return;
				}
			}
			else if (val is UInt16)
			{
				if (isFloat())
				{
					float fVal = (float)((UInt16)val / Multiplier);
					if (_fvalue != fVal || !_isInitialized)
					{
						_fvalue = fVal;
						OnPropertyChanged();
					}
					_isInitialized = true;
					return;
				}
				else if (isNumber())
				{
					UInt16 iVal = (UInt16)((UInt16)val / Multiplier);
					if (_lvalue != iVal || !_isInitialized)
					{
						_lvalue = iVal;
						OnPropertyChanged();
					}
					_isInitialized = true;
					return;
				}
			}
			else if (val is Int32)
			{
				if (isFloat())
				{
					float fVal = (float)((Int32)val / Multiplier);
					if (_fvalue != fVal || !_isInitialized)
					{
						_fvalue = fVal;
						OnPropertyChanged();
					}
					_isInitialized = true;
					return;
				}
				else if (isNumber())
				{
					Int32 iVal = (Int32)((Int32)val / Multiplier);
					if (_lvalue != iVal || !_isInitialized)
					{
						_lvalue = iVal;
						OnPropertyChanged();
					}
					_isInitialized = true;
					return;
				}
			}
			else if (val is UInt32)
			{
				if (isFloat())
				{
					float fVal = (float)((UInt32)val / Multiplier);
					if (_fvalue != fVal || !_isInitialized)
					{
						_fvalue = fVal;
						OnPropertyChanged();
					}
					_isInitialized = true;
					return;
				}
				else if (isNumber())
				{
					UInt32 iVal = (UInt32)((UInt32)val / Multiplier);
					if (_lvalue != iVal || !_isInitialized)
					{
						_lvalue = iVal;
						OnPropertyChanged();
					}
					_isInitialized = true;
					return;
				}
			}
			else if (val is float)
			{
				if (isFloat())
				{
					float fVal = (float)((float)val / Multiplier);
					if (_fvalue != fVal || !_isInitialized)
					{
						_fvalue = fVal;
						OnPropertyChanged();
					}
					_isInitialized = true;
					return;
				}
				else if (isNumber())
				{
					float tmp = (float)((float)val / Multiplier);
					if (_lvalue != tmp || !_isInitialized)
					{
						_lvalue = (Int64)tmp;
						OnPropertyChanged();
					}
					_isInitialized = true;
					return;
				}
			}
			else if (val is double)
			{
				if (isFloat())
				{
					float fVal = (float)((double)val / Multiplier);
					if (_fvalue != fVal || !_isInitialized)
					{
						_fvalue = fVal;
						OnPropertyChanged();
					}
					_isInitialized = true;
					return;
				}
				else if (isNumber())
				{
					double tmp = (double)val / Multiplier;
					if (_lvalue != tmp || !_isInitialized)
					{
						_lvalue = (Int64)tmp;
						OnPropertyChanged();
					}
					_isInitialized = true;
					return;
				}
			}
		}

		/// <summary>
		/// Stores without Multiplier. SHORT keeps only the low 16 bits, read as signed: 65535
		/// becomes -1 and 70000 becomes 4464. Every other type, FLOAT included, stores into the
		/// integer field.
		/// </summary>
		public void setValue(Int32 val)
		{
			if (_type == TVarDef.TYPE_SHORT)
			{
				if (_lvalue != (Int16)((UInt16)val) || !_isInitialized)
				{
					_lvalue = (Int16)((UInt16)val);
					OnPropertyChanged();
				}
			}
			else
			{
				if (_lvalue != val || !_isInitialized)
				{
					_lvalue = val;
					OnPropertyChanged();
				}
			}
			_isInitialized = true;
		}

		/// <summary>
		/// Reads register words high word first. Example: LONG {0x0001, 0x0002} at pos 0 gives
		/// 0x00010002 = 65538, and a first word of 0x8000 or above gives a negative LONG but a
		/// positive ULONG. A two-word type with fewer than two words left after pos keeps its
		/// value, though the variable is still marked initialized.
		/// </summary>
		public void setValue(UInt16[] vs, int pos)
		{
			UInt32 uVal32 = vs[pos];
			switch (_type)
			{
				case TVarDef.TYPE_SHORT:
					{
						Int16 iVal2 = (Int16)vs[pos];
						if (_lvalue != iVal2 || !_isInitialized)
						{
							_lvalue = iVal2;
							OnPropertyChanged();
						}
						break;
					}
				case TVarDef.TYPE_LONG:
					{
						if ((vs.Length - pos) >= 2)
						{
							Int32 iVal4 = ((vs[pos] << 16) + vs[pos + 1]);
							if (_lvalue != iVal4 || !_isInitialized)
							{
								_lvalue = iVal4;
								OnPropertyChanged();
							}
						}
						break;
					}
				case TVarDef.TYPE_ULONG:
					{
						if ((vs.Length - pos) >= 2)
						{
							UInt32 iVal4 = ((((UInt32)vs[pos]) << 16) + vs[pos + 1]);
							if (_lvalue != iVal4 || !_isInitialized)
							{
								_lvalue = iVal4;
								OnPropertyChanged();
							}
						}
						break;
					}
				case TVarDef.TYPE_FLOAT:
					{
						if ((vs.Length - pos) >= 2)
						{
							// switch to Big Endianness 
							// single word are sent by server with the msb first and after with the LSB

							byte[] vals = new byte[4] { 0x00, 0x00, 0x00, (byte)(vs[pos] >> 8) };
							vals[2] = (byte)vs[pos];
							vals[1] = (byte)(vs[pos + 1] >> 8);
							vals[0] = (byte)vs[pos + 1];

							// Example: words {0x3F80, 0x0000} become bytes {0x00, 0x00, 0x80,
							// 0x3F}, which BitConverter reads as 1.0 on a little-endian machine.
							float fVal4 = BitConverter.ToSingle(vals, 0);
							if (_fvalue != fVal4 || !_isInitialized)
							{
								_fvalue = fVal4;
								OnPropertyChanged();
							}
						}
						break;
					}
				default:
					{
						// Every other type, CHAR and USHORT included, stores the single word
						// unsigned, so 0xFFFF becomes 65535.
						if (_lvalue != uVal32 || !_isInitialized)
						{
							_lvalue = uVal32;
							OnPropertyChanged();
						}
						break;
					}
			}
			_isInitialized = true;
		}

		public void setPrintableValue(double val)
		{
			// For the integer types the scaled value is rounded to the nearest integer (halves away
			// from zero) before the cast: 3.3 with Multiplier 0.1 is 33, not the 32 that the quotient
			// 32.99... truncates to. FLOAT keeps the quotient.
			double raw = Math.Round(val / this.Multiplier, MidpointRounding.AwayFromZero);
			switch (_type)
			{
				case (TVarDef.TYPE_CHAR):
					// Out-of-range values are not checked before the cast.
					if (_lvalue != (byte)raw || !_isInitialized)
					{
						_lvalue = (byte)raw;
						OnPropertyChanged();
					}
					break;
				case (TVarDef.TYPE_UCHAR):
					if (_lvalue != (byte)raw || !_isInitialized)
					{
						_lvalue = (byte)raw;
						OnPropertyChanged();
					}
					break;
				case (TVarDef.TYPE_SHORT):
					if (_lvalue != (Int16)raw || !_isInitialized)
					{
						_lvalue = (Int16)raw;
						OnPropertyChanged();
					}
					break;
				case (TVarDef.TYPE_USHORT):
					if (_lvalue != (UInt16)raw || !_isInitialized)
					{
						_lvalue = (UInt16)raw;
						OnPropertyChanged();
					}
					break;
				case (TVarDef.TYPE_LONG):
					if (_lvalue != (Int64)raw || !_isInitialized)
					{
						_lvalue = (Int64)raw;
						OnPropertyChanged();
					}
					break;
				case (TVarDef.TYPE_ULONG):
					if (_lvalue != (Int64)raw || !_isInitialized)
					{
						_lvalue = (Int64)raw;
						OnPropertyChanged();
					}
					break;
				case (TVarDef.TYPE_FLOAT):
					if (_fvalue != (float)(val / this.Multiplier) || !_isInitialized)
					{
						_fvalue = (float)(val / this.Multiplier);
						OnPropertyChanged();
					}
					break;
				default:
					if (_lvalue != (Int64)raw || !_isInitialized)
					{
						_lvalue = (Int64)raw;
						OnPropertyChanged();
					}
					break;
			}
			_isInitialized = true;
		}

		/// <summary>
		/// Numeric types give an empty string; other types give the stored text, which may be null.
		/// </summary>
		public string getString()
		{
			if (!isNumber())
				return _strValue;
			return "";
		}

		/// <summary>
		/// For the narrow types and FLOAT, scales the masked raw value as PrintableValue does, then
		/// formats with the current culture's defaults. Non-numeric types give an empty string.
		/// </summary>
		public string getValue()
		{
			if (isNumber())
			{
				switch (_type)
				{
					case TVarDef.TYPE_CHAR:
						return string.Format("{0}", ((byte)(_lvalue & 0xff)) * Multiplier);
					case (TVarDef.TYPE_UCHAR):
						return string.Format("{0}", ((byte)(_lvalue & 0xff)) * Multiplier);
					case (TVarDef.TYPE_SHORT):
						return string.Format("{0}", ((Int16)(_lvalue & 0xffff)) * Multiplier);
					case (TVarDef.TYPE_USHORT):
						return string.Format("{0}", ((UInt16)(_lvalue & 0xffff)) * Multiplier);
					case (TVarDef.TYPE_FLOAT):
						return string.Format("{0}", _fvalue * Multiplier);
					default:
						// Wider integer types return the raw value without Multiplier, unlike the
						// types above.
						return string.Format("{0}", _lvalue);
				}
			}
			return "";
		}

		/// <summary>
		/// Right-aligns uppercase hex in eight characters, so 255 gives "      FF". A negative raw
		/// value prints all 16 hex digits of the 64-bit field.
		/// </summary>
		public string getValueHex()
		{
			if (!isNumber())
			{
				return "";
			}
			return string.Format("{0,8:X}", _lvalue);
		}

		public bool IsParameter { get; set; }

		/// <summary>
		/// A duplicate bit number is added again rather than replaced, and the result is true in
		/// every case.
		/// </summary>
		public bool InsertBitField(int bit, string str)
		{
			bool retVal = true; // successfully insertion was possible

				if (this.bitFieldMemoList == null)
				{
					this.bitFieldMemoList = new BitFieldMemoList();
				}
				this.bitFieldMemoList.Add(new BitFieldMemo(bit, str));


			return retVal;
		}

		public bool IsBitField()
		{
			return (this.bitFieldMemoList != null);
		}

		/// <summary>
		/// Builds the copy through fillFromVar with both flags, so the clone is valid and keeps the
		/// bit-field entries. Level, Format, Group, the Protocol link and subscribers are not
		/// carried over.
		/// </summary>
		public object Clone()
		{
			var result = new GesVar();
			result.fillFromVar(this, true, true);
			return result;
		}
	}

	public static class GesVarExtension
	{
		/// <summary>
		/// Linear scan returning the first entry with the id, or null if none matches.
		/// </summary>
		public static GesVar Search(this System.Collections.Generic.IList<GesVar> list, int id)
		{
			int k;
			for (k = 0; k < list.Count; k++)
			{
				if (list[k].idVar == id)
				{
					return list[k];
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the first entry with startId and walks forward while each id is one more than the
		/// last. Example: ids 3, 4, 5, 7 with startId 3 give 5, and an absent startId of 6 is
		/// returned unchanged. The list must be sorted by id, and a repeated id ends the run.
		/// </summary>
		public static int SearchLastIdContiguous(this System.Collections.Generic.IList<GesVar> listSorted, int startId)
		{
			for (int k = 0; k < listSorted.Count; k++)
			{
				if (listSorted[k].idVar == startId)
				{
					// found first var in the list, now update startId until a non contiguous id is found
					int newStart = startId;
					for (int m = k + 1; m < listSorted.Count; m++)
					{
						if (listSorted[m].idVar != newStart + 1) // list is ordered
							break; // the old newStart is the rigth value

						newStart++;	// the var is in list // update last  returned
					}
					return newStart;	// return id of last var registered in list
				}
			}
			return startId; // none element in list // leave startId unchanged
		}
	}

	public class GesVarList : System.Collections.Generic.List<GesVar>
	{
		public GesVarList() { }
	}

	public class BitFieldMemo
	{
		public int bitVal;
		public string memo;

		/// <summary>
		/// The text is copied into a new string; a null str throws NullReferenceException.
		/// </summary>
		public BitFieldMemo(int bit, string str)
		{
			bitVal = bit;
			memo = new string(str.ToCharArray());
		}
	}

	public class BitFieldMemoList : System.Collections.Generic.List<BitFieldMemo>
	{
		public BitFieldMemoList() { }
	}

}
