/*
 * Reads a named value from SerializationInfo as T. On any exception, such as a missing name or a
 * failed cast, it returns false with default(T).
 */
using System;
using System.Runtime.Serialization;

public static class SerializationInfoExtensions {
	public static bool TryGetValue<T>(this SerializationInfo serializationInfo, string name, out T value) {
		try {
			value = (T)serializationInfo.GetValue(name, typeof(T));
			return true;
		}
		catch (Exception) {
			value = default(T);
			return false;
		}
	}
}
