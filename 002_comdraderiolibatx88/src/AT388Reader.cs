/*
 * Reuses ATn88Reader unchanged, except that TAG holds this type's name.
 */
namespace com.draderio.lib.atx88
{
    using com.draderio.lib.transport;

    public class AT388Reader: ATn88Reader
    {
		public AT388Reader(ATransport transport): base(transport)
		{
			TAG = typeof(AT388Reader).Name;
		}
		
		public AT388Reader(int sessionId, ATransport transport): base(sessionId, transport)
		{
			// TAG is assigned after the base constructor has finished running.
			TAG = typeof(AT388Reader).Name;
		}
    }
}
