/*
 * A sealed ATn88Reader whose two constructors forward their arguments to the base constructor and
 * then set TAG to this class's name.
 */
using com.draderio.lib.transport;

namespace com.draderio.lib.atx88
{
    public sealed class AT188Reader : ATn88Reader
    {
        public AT188Reader(ATransport transport) : base(transport)
        {
            // TAG is assigned only after the base constructor returns.
            TAG = nameof(AT188Reader);
        }

        public AT188Reader(int sessionId, ATransport transport) : base(sessionId, transport)
        {
            TAG = nameof(AT188Reader);
        }
    }
}
