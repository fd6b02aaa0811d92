using System;
using System.Runtime.Serialization;

namespace TaldaNo.Connector.Core.DirectoryServices
{
	/// <summary>
	/// <para>
	/// This exception is thrown when the target object is already present on the directory.
	/// </para>
	/// </summary>
	[Serializable]
	public class ObjectAlreadyExistException : TrinidadException
	{
		/// <summary>
		/// The usual exception constructors, so callers can raise this with or without a message
		/// and an inner exception.
		/// </summary>
		public ObjectAlreadyExistException() : base(){}

		public ObjectAlreadyExistException(string message) : base(message){}

		public ObjectAlreadyExistException(string message, Exception inner) : base(message, inner){}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectAlreadyExistException"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> to populate with data.</param>
		/// <param name="context">The destination (see <see cref="StreamingContext"/>) for this serialization.</param>
		/// <remarks>This constructor is called during deserialization to reconstitute the object graph referred to by info.</remarks>
		protected ObjectAlreadyExistException(SerializationInfo info, StreamingContext context)
			: base(info, context){}
	}
}
