/*
 * Subclasses ATn88Reader and changes nothing but TAG, which it sets to this class's name.
 */
namespace com.draderio.lib.atx88
{
    using com.draderio.lib.transport;

    public class AT188Reader: ATn88Reader
    {
		public AT188Reader(ATransport transport): base(transport)
		{
			TAG = typeof(AT188Reader).Name;
		}
		
		/// <summary>
		/// sessionId goes straight to the base constructor.
		/// </summary>
		public AT188Reader(int sessionId, ATransport transport): base(sessionId, transport)
		{
			TAG = typeof(AT188Reader).Name;
		}
    }
}
