/*
 * Lets native code serialize, deserialize or remap the fields of a managed object that it
 * identifies by a GC handle. Each operation uses a reader, writer or remapper that must be
 * supplied beforehand through the setters. While an operation runs, the object's type is recorded
 * so that a diagnostic call can list the fields involved.
 */
using System;
using System.Text;
using BridgeInterface;

namespace WinRTBridge
{
	public sealed class MonoBehaviourSerialization : IMonoBehaviourSerialization
	{
		private SerializationReader _reader;
		private SerializationWriter _writer;
		private SerializationRemapper_GetScriptingWrapper _remapper;

		/// <summary>
		/// This is set before each operation and cleared after it. If the operation throws, the
		/// clearing line is skipped and the type stays set, so OutputFieldsOfLastSerializable can
		/// still report it.
		/// </summary>
		private Type _lastSerializableType;

		public void SetNativeReader (ISerializationReader reader)
		{
			// The `as` cast leaves _reader null if the argument is any other ISerializationReader
			// implementation; _writer behaves the same way.
			_reader = reader as SerializationReader;
		}

		public void SetNativeWriter (ISerializationWriter writer)
		{
			_writer = writer as SerializationWriter;
		}

		public void SetNativeRemapper (SerializationRemapper_GetScriptingWrapper remapper)
		{
			_remapper = remapper;
		}

		public void Deserialize (long targetHandle)
		{
			var target = GCHandledObjects.GCHandleToObject(targetHandle);
			_lastSerializableType = target.GetType();
			Serialization.DeserializeFieldsOf(target, target.GetType(), _reader);
			_lastSerializableType = null;
		}

		public void Serialize (long targetHandle)
		{
			var target = GCHandledObjects.GCHandleToObject (targetHandle);
			_lastSerializableType = target.GetType ();
			Serialization.SerializeFieldsOf (target, target.GetType (), _writer);
			_lastSerializableType = null;
		}

		public void Remap (long targetHandle)
		{
			var target = GCHandledObjects.GCHandleToObject (targetHandle);
			_lastSerializableType = target.GetType ();
			SerializationRemapper.RemapFieldsOf (target, target.GetType (), _remapper);
			_lastSerializableType = null;
		}

		public string OutputFieldsOfLastSerializable()
		{
			if(_lastSerializableType != null)
			{
				var sb = new StringBuilder();
				sb.AppendLine("Last serializable type was " + _lastSerializableType.FullName);
				sb.AppendLine("Fields which were being serialized:");
				foreach (var field in Serialization.GetFields(_lastSerializableType))
				{
					sb.AppendLine(String.Format("   {0} {1}",field.field.FieldType,field.field.Name));
				}
				return sb.ToString();
			}
			// Returns an empty string when no operation is in progress and none has failed since
			// the last one completed.
			return "";
		}
	}
}
