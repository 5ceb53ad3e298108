/*
 * A sealed ATn88Reader whose two constructors forward their arguments to the base constructor and
 * then set TAG to this class's name.
 */
using com.draderio.lib.transport;

namespace com.draderio.lib.atx88
{
    public sealed class AT388Reader : ATn88Reader
    {
        public AT388Reader(ATransport transport) : base(transport)
        {
            TAG = nameof(AT388Reader);
        }

        /// <summary>
        /// This overload passes the session id through to the base constructor along with the
        /// transport.
        /// </summary>
        public AT388Reader(int sessionId, ATransport transport) : base(sessionId, transport)
        {
            TAG = nameof(AT388Reader);
        }
    }
}
