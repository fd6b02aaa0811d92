using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
	/// <summary>
	/// <para>
	/// This exception is thrown when the operation is attempted on a non-leaf object.
	/// </para>
	/// </summary>
	[Serializable]
	public class NotAllowedOnNonLeafObjectException : TrinidadException
	{
		/// <summary>
		/// The usual exception constructors, so callers can raise this with or without a message
		/// and an inner exception.
		/// </summary>
		public NotAllowedOnNonLeafObjectException() : base(){}

		public NotAllowedOnNonLeafObjectException(string message) : base(message){}

		public NotAllowedOnNonLeafObjectException(string message, Exception inner) : base(message, inner){}

		/// <summary>
		/// Initializes a new instance of the <see cref="NotAllowedOnNonLeafObjectException"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
		/// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
		/// <remarks>This constructor is called during deserialization to reconstitute the object graph referred to by info.</remarks>
		protected NotAllowedOnNonLeafObjectException(SerializationInfo info, StreamingContext context)
			: base(info, context){}
	}
}
