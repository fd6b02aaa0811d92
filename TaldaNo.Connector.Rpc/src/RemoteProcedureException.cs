/*
 * Exception whose Message and StackTrace return stored fields instead of the runtime's values, so
 * text from a remote failure can be shown locally. Both fields are written and read back during
 * binary serialization.
 */
using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Rpc
{
	[Serializable]
	public class RemoteProcedureException : Exception
	{
		private readonly string m_message;

		private readonly string m_stacktrace;

		public override string Message
		{
			get
			{
				return m_message;
			}
		}

		public override string StackTrace
		{
			get
			{
				return m_stacktrace;
			}
		}

		/// <summary>
		/// Leaves both fields null, so Message and StackTrace return null.
		/// </summary>
		public RemoteProcedureException()
		{
		}

		public RemoteProcedureException(string message)
			: base(message)
		{
			m_message = message;
		}

		public RemoteProcedureException(string message, Exception innerException)
			: base(message, innerException)
		{
			m_message = message;
		}

		/// <summary>
		/// The base exception gets no message; the remote text lives only in the overriding fields.
		/// </summary>
		public RemoteProcedureException(RpcHostSerializedException ex)
		{
			m_message = ex.Message;
			m_stacktrace = ex.StackTrace;
		}

		protected RemoteProcedureException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			if (!(info == null))
			{
				m_message = info.GetString("m_message");
				m_stacktrace = info.GetString("m_stacktrace");
			}
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("m_message", m_message);
			info.AddValue("m_stacktrace", m_stacktrace);
		}
	}
}
