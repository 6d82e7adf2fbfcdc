/*
 * Writes a landscape quality settings object to a file with BinaryFormatter and reads one back.
 * Serialize creates or overwrites the file. Deserialize opens an existing file and routes every
 * type named in the stream through a binder, and any type the binder rejects aborts the read with
 * a SerializationException.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class QualitySerializer
{
	public static void Serialize (string filepath, LandscapeQualitySettingsBase data)
	{
		Stream stream = File.Open (filepath, FileMode.Create);
		BinaryFormatter formatter = new BinaryFormatter ();
		formatter.Serialize (stream, data);
		stream.Close ();
	}

	public static LandscapeQualitySettingsBase Deserialize (string filepath)
	{
		LandscapeQualitySettingsBase data = null;
		Stream stream = File.Open (filepath, FileMode.Open);
		BinaryFormatter formatter = new BinaryFormatter ();
		formatter.Binder = new QualitySettingsBinder ();
		// The cast throws InvalidCastException if the stream's root object is some other allowed
		// type rather than a LandscapeQualitySettingsBase.
		data = (LandscapeQualitySettingsBase)formatter.Deserialize (stream);
		stream.Close ();
		return data;
	}

	// Only lets the settings types and plain data types through when reading a file
	sealed class QualitySettingsBinder : SerializationBinder
	{
		public override Type BindToType (string assemblyName, string typeName)
		{
			// A name that resolves to no loaded type is rejected the same way as a disallowed one.
			Type type = Type.GetType (typeName + ", " + assemblyName);
			if (type == null || !IsAllowed (type)) {
				throw new SerializationException ("Unexpected type in quality settings file: " + typeName);
			}
			return type;
		}

		/// <summary>
		/// Recurses through composite types. int[] is judged by int. List&lt;float&gt; passes
		/// because float is a core primitive and the open List&lt;&gt; is in
		/// System.Collections.Generic. A delegate anywhere inside, as in Dictionary&lt;string,
		/// Action&gt;, fails the whole type.
		/// </summary>
		static bool IsAllowed (Type type)
		{
			if (type.IsArray) {
				return IsAllowed (type.GetElementType ());
			}
			if (typeof(Delegate).IsAssignableFrom (type)) {
				return false;
			}
			if (type.IsGenericType && !type.IsGenericTypeDefinition) {
				foreach (Type argument in type.GetGenericArguments ()) {
					if (!IsAllowed (argument)) {
						return false;
					}
				}
				return IsAllowed (type.GetGenericTypeDefinition ());
			}
			if (type.Assembly == typeof(LandscapeQualitySettingsBase).Assembly) {
				return true;
			}
			if (type.Assembly == typeof(object).Assembly) {
				return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
					|| type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)
					|| type == typeof(Nullable<>) || type.Namespace == "System.Collections.Generic";
			}
			return false;
		}
	}
}
