using System.Runtime.CompilerServices;
using com.draderio.lib.protocol;
using com.draderio.lib.transport;
using com.draderio.lib.types;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.reader.protocol
{
    /// <summary>
    /// @interface ATProtocol
    /// 
    /// @version Release 1.0.0
    /// </summary>
    public abstract class ATProtocol : IProtocol
    {
        protected string TAG;

        protected static readonly int INFO = ATLog.INTER;
        protected static readonly int LEVEL_L4 = ATLog.L4;
        protected static readonly int LEVEL_IO = ATLog.IO;
        protected static readonly int DEBUG = ATLog.DEBUG;
        protected static readonly int DETAIL = ATLog.DUMP;

        protected ATransport mTransport;
        protected ResultCode mLastError;

        /// <summary>
        /// The protocol starts with SUCCESS as its last error and holds the transport it sends
        /// through.
        /// </summary>
        public ATProtocol(ATransport transport)
        {
            TAG = typeof(ATProtocol).Name;
            mTransport = transport;
            mLastError = ResultCode.SUCCESS;
        }

        /// <summary>
        /// @brief 프로토콜이 통신에 사용하는 전송 관리자 획득 함수
        /// 
        /// @return 
        /// 프로토콜에 사용하는 전송 관리자를 리턴한다.
        /// </summary>
        public ATransport getTransport()
        {
            return mTransport;
        }

        /// <summary>
        /// @brief 명령 처리 시작 함수
        /// 
        /// @return 
        /// 명령 처리 시작 성공 여부를 리턴한다.
        /// </summary>
        public abstract bool start();

        /// <summary>
        /// @brief 명령 처리 종료 함수
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public abstract void stop();

        /// <summary>
        /// @brief 명령 전송 함수
        /// 
        /// @return 
        /// 명령 성공 여부
        /// </summary>
        public abstract ResultCode post(byte cmd, byte sub, byte[] data);

        /// <summary>
        /// @brief 명령 전송 결과 획득 함수
        /// 
        /// @return 
        /// 명령 전송 결과를 나타내는 객체.
        /// </summary>
        public abstract Response send(byte cmd, byte sub, byte[] data, int timeout);
    }
}
