/*
 * Wraps a 32-bit integer as a typed object handle that can be compared, hashed, parsed, formatted,
 * written to streams and converted through TypeDescriptor. The struct stores only an int, so wider
 * inputs (long, IntPtr, strings parsed as Int64) are narrowed into it. .NET serialization stores
 * the value as an IntPtr under the key "handle". ObjectHandleTypeConverter is attached by
 * attribute. It accepts strings (decimal, or hex with a #, 0x or &h prefix), Int32 and DBNull, and
 * turns handles into strings or any primitive type.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace Caldezo
{
	[Serializable()]
	[TypeConverter(typeof(ObjectHandleTypeConverter))]
	public struct ObjectHandle : ISerializable, IConvertible, IFormattable, IComparable
	{
		private int m_ObjectHandle;

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Stored as an IntPtr; the private deserializing constructor reads the same key back
			// and narrows it with ToInt32, so both sides must change together.
			info.AddValue("handle", new IntPtr(m_ObjectHandle));
		}

		public ObjectHandle(IntPtr handle)
		{
			// IntPtr.ToInt32 throws OverflowException in a 64-bit process when the pointer value
			// does not fit in 32 bits.
			m_ObjectHandle = handle.ToInt32();
		}

		public ObjectHandle(long handle)
		{
			// In the default unchecked context only the low 32 bits survive, so 4294967297 becomes
			// 1.
			m_ObjectHandle = (int) handle;
		}

		public ObjectHandle(int handle)
		{
			m_ObjectHandle = handle;
		}

		private ObjectHandle(SerializationInfo info, StreamingContext context)
		{
			m_ObjectHandle = ((IntPtr)info.GetValue("handle", typeof(IntPtr))).ToInt32();
		}

		public ObjectHandle(string value)
		{
			// Parses as a 64-bit value and then narrows, so "4294967296" gives 0. Non-numeric
			// text, or text outside the long range, throws.
			m_ObjectHandle = (int) Int64.Parse(value);
		}

		public IntPtr ToIntPtr()
		{
			return new IntPtr(m_ObjectHandle);
		}

		public int ToInt32()
		{
			return m_ObjectHandle;
		}

		public long ToInt64()
		{
			// Widens with sign, so Void stays -1 instead of becoming 4294967295.
			return m_ObjectHandle;
		}

		public override string ToString()
		{
			return m_ObjectHandle.ToString();
		}

		public override bool Equals(object obj)
		{
			// Only a boxed ObjectHandle with the same value counts as equal; a boxed int with the
			// same number does not.
			return ((obj != null) && (obj.GetType() == typeof(ObjectHandle)) && (((ObjectHandle)obj).m_ObjectHandle == m_ObjectHandle));
		}

		public override int GetHashCode()
		{
			return m_ObjectHandle.GetHashCode();
		}

		public static ObjectHandle Parse(string value, IFormatProvider format)
		{
			// Same narrowing as the string constructor; the format provider controls
			// culture-specific signs and separators.
			return new ObjectHandle(Int64.Parse(value, format));
		}

		public static ObjectHandle Parse(string value)
		{
			return new ObjectHandle(Int64.Parse(value));
		}

		public static bool operator == (ObjectHandle a, ObjectHandle b)
		{
			return a.m_ObjectHandle == b.m_ObjectHandle;
		}

		public static bool operator != (ObjectHandle a, ObjectHandle b)
		{
			return !(a.m_ObjectHandle == b.m_ObjectHandle);
		}

		public static explicit operator Int64(ObjectHandle a)
		{
			return a.m_ObjectHandle;
		}

		public static explicit operator Int32(ObjectHandle a)
		{
			return a.m_ObjectHandle;
		}

		public static ObjectHandle Null
		{
			// Value 0, which is also what default(ObjectHandle) holds.
			get { return new ObjectHandle(0); }
		}

		public static ObjectHandle Void
		{
			// Value -1.
			get { return new ObjectHandle(-1); }
		}

		public static ObjectHandle ReadFrom(Stream stream)
		{
			byte[] data = new byte[4];
			// Reads four bytes in BitConverter's machine byte order, the same order WriteTo uses,
			// so the two round-trip on one architecture.
			stream.Read(data, 0, 4);
			return new ObjectHandle(BitConverter.ToInt32(data, 0));
		}

		public static void WriteTo(Stream stream, ObjectHandle handle)
		{
			// Writes exactly four bytes; on a little-endian machine handle 1 becomes 01 00 00 00.
			stream.Write(BitConverter.GetBytes(handle.m_ObjectHandle), 0, 4);
		}


		#region IConvertible Members

		TypeCode IConvertible.GetTypeCode()
		{
			return TypeCode.Object;
		}

		bool IConvertible.ToBoolean(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		byte IConvertible.ToByte(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		char IConvertible.ToChar(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		DateTime IConvertible.ToDateTime(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		decimal IConvertible.ToDecimal(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		double IConvertible.ToDouble(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		short IConvertible.ToInt16(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		int IConvertible.ToInt32(IFormatProvider provider)
		{
			// Conversions that are supported go through the boxed int's own IConvertible, so they
			// follow Int32's range rules.
			return ((IConvertible)m_ObjectHandle).ToInt32(provider);
		}

		long IConvertible.ToInt64(IFormatProvider provider)
		{
			return ((IConvertible)m_ObjectHandle).ToInt64(provider);
		}

		sbyte IConvertible.ToSByte(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		float IConvertible.ToSingle(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		string IConvertible.ToString(IFormatProvider provider)
		{
			return ((IConvertible)m_ObjectHandle).ToString(provider);
		}

		object IConvertible.ToType(Type conversionType, IFormatProvider provider)
		{
			return ((IConvertible)m_ObjectHandle).ToType(conversionType, provider);
		}

		ushort IConvertible.ToUInt16(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		uint IConvertible.ToUInt32(IFormatProvider provider)
		{
			// Unsigned targets reject negatives: Void (-1) throws OverflowException here, while
			// ToInt64 returns -1.
			return ((IConvertible)m_ObjectHandle).ToUInt32(provider);
		}

		ulong IConvertible.ToUInt64(IFormatProvider provider)
		{
			return ((IConvertible)m_ObjectHandle).ToUInt64(provider);
		}

		#endregion

		#region IFormattable Members

		string IFormattable.ToString(string format, IFormatProvider formatProvider)
		{
			// Format strings apply to the raw int, so handle 255 with format "X" gives "FF".
			return ((IFormattable)m_ObjectHandle).ToString(format, formatProvider);
		}

		#endregion

		#region IComparable Members

		int IComparable.CompareTo(object obj)
		{
			// Equal handles give 0. This instance is reported as less than (-1) any null or
			// non-handle argument.
			if ((obj != null) && (obj.GetType() == typeof(ObjectHandle))) {
				ObjectHandle other = (ObjectHandle)obj;
				return ((IComparable)m_ObjectHandle).CompareTo(other.m_ObjectHandle);
			}
			return -1;
		}
		#endregion
	}

		
	/// <summary>
	/// Converter that TypeDescriptor finds through the attribute on ObjectHandle.
	/// </summary>
	public sealed class ObjectHandleTypeConverter : TypeConverter
	{
		/// <summary>
		///		Determines if this Type Converter can convert an object in the given
		///		source type to the native type of this converter.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// We can convert from a limit/set of string and integer values, and null:
			if (sourceType == typeof(String) ||
				sourceType == typeof(Int32) ||
				sourceType == typeof(DBNull))
			{
				// DBNull is accepted here and ConvertFrom later maps it to Null (0).
				return true;
			}
			else
			{
				return base.CanConvertFrom(context, sourceType);
			}
		}

		/// <summary>
		///		Determines if this converter can be used to convert from the native type
		///		of this converter to the destination type.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// We also support conversions to the native string or int types (or any primitive type):
			if (!base.CanConvertTo(context, destinationType) && !destinationType.IsPrimitive)
			{
				// Any primitive destination passes even where the base refuses, so int, long and
				// double all qualify.
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		///		Performs the conversion from the given value to the native type of this converter.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value != null)
			{
				// Convert from String:
				if (typeof(String).IsAssignableFrom(value.GetType()))
				{
					// Trimmed first, so leading spaces cannot hide a hex prefix.
					string strValue = value.ToString().Trim();

					try
					{
						bool hexNotation = this.AllowHex;
						// An empty or all-blank string makes strValue[0] throw, and the catch
						// below wraps that error; "#FF" parses in base 16 to 255.
						if (hexNotation && strValue[0] == '#') 
						{
							// #[value]
							return this.FromString(strValue.Substring(1), 16);
						} 
						else if (hexNotation) 
						{
							// "0x1A" and "&h1A" both parse in base 16 to 26. Without a prefix, the
							// text falls through to culture-aware decimal parsing.
							if ((strValue.StartsWith("0x") || strValue.StartsWith("0X")) ||
								(strValue.StartsWith("&h") || strValue.StartsWith("&H")))
							{
								// 0x[value] or &h[value]
								return this.FromString(strValue.Substring(2), 16);
							} 
						}

						if (culture == null)
							culture = CultureInfo.CurrentCulture;

						NumberFormatInfo formatInfo = culture.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;

						// NumberStyles.Any allows signs, group separators and currency symbols, so
						// "1,234" under en-US gives 1234.
						return this.FromString(strValue, formatInfo);
					}
					catch (Exception ex)
					{
						// Every parse failure, including overflow, is rethrown as a plain
						// Exception whose message is the failed text and whose inner exception is
						// the cause.
						throw this.FromStringError(strValue, ex);
					}
				}
				// Convert from Int32:
				else if (typeof(Int32).IsAssignableFrom(value.GetType()))
				{
					// Only a boxed Int32 reaches this branch.
					return new ObjectHandle(Convert.ToInt32(value));
				}
				// Set to Null
				else if (typeof(DBNull).IsAssignableFrom(value.GetType()))
				{
					// DBNull maps to Null, value 0.
					return ObjectHandle.Null;
				}
			}
			// Skip to base implementation (throws exception)
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		///		Performs the conversion from the native type of this converter to
		///		the given destination type.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
				throw new ArgumentNullException("destinationType");

			// Converting to a string
			if ((destinationType == typeof(System.String) && value != null) && (this.TargetType.IsInstanceOfType(value)))
			{
				if (culture == null)
					culture = CultureInfo.CurrentCulture;

				NumberFormatInfo formatInfo = culture.GetFormat(typeof(NumberFormatInfo)) as NumberFormatInfo;

				// Uses general format "G", so a handle that came from "#FF" is written back as
				// "255".
				return this.ToString(value, formatInfo);
			}
			else if (destinationType.IsPrimitive)
			{
				// Primitive targets go through ToInt32 and then Convert.ChangeType, so handle 300
				// to byte throws OverflowException and to double gives 300.0. A value that is not
				// a boxed ObjectHandle fails the cast.
				return Convert.ChangeType(((ObjectHandle)value).ToInt32(), destinationType);
			}

			// Skip to base implementation (throws exception)
			return base.ConvertTo(context, culture, value, destinationType);
		}

		private object FromString(string value, CultureInfo culture)
		{
			return new ObjectHandle(Int64.Parse(value, culture));
		}

		private object FromString(string value, NumberFormatInfo formatInfo)
		{
			return new ObjectHandle(Int64.Parse(value, NumberStyles.Any, formatInfo));
		}

		private object FromString(string value, int radix)
		{
			// Convert.ToInt64 reads "FFFFFFFF" as 4294967295, which narrows to -1 (Void).
			return new ObjectHandle(Convert.ToInt64(value, radix));
		}

	   public Exception FromStringError(string failedText, Exception innerException)
		{
			return new Exception(failedText, innerException);
		}

		private string ToString(object value, NumberFormatInfo formatInfo)
		{
			return ((ObjectHandle)value).ToInt64().ToString("G", formatInfo);
		}

		/// <summary>
		/// Always true, so hex prefixes are always honoured.
		/// </summary>
		private bool AllowHex
		{
			get { return true; }
		}

		private Type TargetType
		{
			get { return typeof(ObjectHandle); }
		}
	}
}
