namespace TaldaNo.Connector.Core.WindowsApi
{
    /// <summary>
    /// Values match the SSPI SECBUFFER constants and must keep these exact numbers for interop.
    /// </summary>
    public enum BufferType : int
    {
        /// <summary>
        /// The unchecked cast is needed because 0x80000000 exceeds int.MaxValue. This is a modifier
        /// bit: OR it onto a base type, and mask it off before comparing types.
        /// </summary>
        ReadOnlyFlag = unchecked((int)0x80000000),  // 32nd bit
        Empty = 0,   // Unused buffer
        Data = 1,   // Data buffer.  It is used either by EncryptMessage or by DecryptMessage.
        Token = 2,   // Security token.  This is the SECBUFFER_TOKEN value of the BufferType parameter.  It is used by DecryptMessage.
        Parameters = 3,   // Package-specific parameters.  This value is SECBUFFER_PKG_PARAMS.
        Missing = 4,   // Indicates the number of missing bytes in a data stream.  This is the SECBUFFER_MISSING value of the BufferType parameter. This value is not currently used.
        Extra = 5,   // Indicates the number of extra or unprocessed bytes in a data stream.  This is the SECBUFFER_EXTRA value of the BufferType parameter.
        Trailer = 6,   // Indicates the buffer contains a security trailer.  This is the SECBUFFER_STREAM_TRAILER value of the BufferType parameter.  It is not used with the Schannel security package.
        Header = 7,   // Version specific.  Represents a security header.  This is the SECBUFFER_STREAM_HEADER value of the BufferType parameter.
        Padding = 9,   // Version specific.  Represents either a security header or a trailer.  It is equivalent to the sum of the SECBUFFER_STREAM_TRAILER and SECBUFFER_STREAM_HEADER values of the BufferType parameter.
        Stream = 10,  // Version specific.  Indicates a buffer that is protected or will be protected by the security package.  If this flag is combined with another buffer type, the security package will encrypt either the entire buffer, or just those parts that are indicated  as needing protection by one or more SECBUFFER_READONLY_WITH_CHECKSUM buffers.  This is the SECBUFFER_DATA value of the BufferType parameter.  The Negotiate, Kerberos, and NTLM packages allow the caller to omit this buffer if an SSPI client or server performs Digest with Authentication (stateless server) or Connection (stateful server), or schannel renegotiates a secure connection.  The buffer must still be present for all other packages and scenarios.
        ChannelBindings = 14,  // A channel bindings structure (SEC_CHANNEL_BINDINGS) that identifies the communications channel. This is the SECBUFFER_CHANNEL_BINDINGS value of the BufferType parameter. This allows a client to bind the transport channel with the enclosed authentication channel to prevent man-in-the-middle attacks. The Schannel security package makes use of this to prevent the session-key-swap attack.
        TargetHost = 16,  // Specifies the DNS name of the server. Many packages require this buffer, and a Kerberos KDC may support a client request that does not provide this.
        /// <summary>
        /// Also a modifier bit that is OR-ed onto a base type, not used on its own.
        /// </summary>
        ReadOnlyWithChecksum = unchecked((int)0x10000000),  // Read-only buffer that is covered by the signature; usually a header.
    }
}
