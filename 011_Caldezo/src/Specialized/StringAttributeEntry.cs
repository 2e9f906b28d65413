/*
 * Serializable pairing of an object handle with a string value, used as a workgroup or privilege
 * entry.
 */
using System;

namespace Caldezo.Specialized
{
	[Serializable]
	public struct StringAttributeEntry
	{
		public ObjectHandle Handle;
		public string Value;

		public StringAttributeEntry(ObjectHandle objectHandle, string value)
		{
			Handle = objectHandle;
			Value = value;
		}
	}
}
