/*
 * Stores bytes in a growable circular array, where mFront marks the next byte to read and mTail
 * the next slot to write, and the two being equal means empty. Writers call enqueue. Readers
 * either call dequeue, or scan with peek, findKey or findPattern and then consume with remove or
 * setFront. Most methods run under one shared lock, and because C# locks are reentrant, the nested
 * calls from enqueue into getFreeSize and resize do not block. Positions passed in and returned
 * are raw array indexes, not offsets from the front.
 */
using System;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.util.collections
{
	public sealed class ByteQueue
	{
		#region Private Members

		private static readonly String TAG = typeof(ByteQueue).Name;

        private static readonly int INFO = draderio.lib.util.diagnotics.ATLog.DUMP;
        private static readonly int DEBUG = draderio.lib.util.diagnotics.ATLog.DEBUG;

        /// <summary>
        /// Backing store; resize swaps in a larger array, and its current length is the modulus for
        /// all index arithmetic.
        /// </summary>
        private byte[] mData;
        /// <summary>
        /// Index of the oldest unread byte, kept below mData.Length by the modulo updates and by
        /// the shift in resize.
        /// </summary>
        private int mFront;
        /// <summary>
        /// Index where the next enqueued byte goes; one slot always stays unused so that a full
        /// queue never brings mTail back onto mFront, which would read as empty.
        /// </summary>
        private int mTail;

        /// <summary>
        /// Guards mData, mFront and mTail together, including the array swap in resize.
        /// </summary>
        private Object thisLock = new Object();

        private static readonly int DEFAULT_QUEUE_SIZE = 4096;

        #endregion

        #region Constructor

        public ByteQueue()
		{
			mData = new byte[DEFAULT_QUEUE_SIZE];
			mFront = 0;
			mTail = 0;
		}

		#endregion

		#region Public Methods

		public int getQueueSize()
		{
			lock (thisLock)
			{
				return (mData.Length);
			}
		}

		public int getPos(int pos)
		{
			lock (thisLock)
			{
				// Wraps a logical position that ran past the array end, e.g. 4100 becomes 4 with
				// the default 4096-byte array.
				return (pos % mData.Length);
			}
		}

		public int getFront()
		{
			lock (thisLock)
			{
				return (mFront);
			}
		}

		public void setFront(int front)
		{
			lock (thisLock)
			{
				// Values past the array end wrap, so a front plus a byte count can be passed
				// without wrapping it first.
				mFront = (front % mData.Length);
			}
		}

		public int getTail()
		{
			lock (thisLock)
			{
				return (mTail);
			}
		}

		public void setTail(int tail)
		{
			lock (thisLock)
			{
				mTail = (tail % mData.Length);
			}
		}

		public int getSize()
		{
			return (getSize(mFront, mTail));
		}

		public int getSize(int position)
		{
			return (getSize(position, mTail));
		}

		public int getSize(int start, int end)
		{
			lock (thisLock)
			{
				// Wrapped range: with 4096 bytes, start 4000 and end 100 give 4096 + 100 - 4000 =
				// 196. Equal indexes give 0, so a completely full array has no encoding, which is
				// why getFreeSize holds one slot back.
				return (start <= end ? end - start : mData.Length + end - start);
			}
		}

		public int getFreeSize()
		{
			lock (thisLock)
			{
				// The minus one reserves the slot that keeps a full queue distinct from an empty
				// one.
				return (mData.Length - getSize() - 1);
			}
		}

		public void clear()
		{
			lock (thisLock)
			{
				mFront = 0;
				mTail = 0;
			}
		}

		public void enqueue(byte[] data)
		{
			enqueue(data, 0, data.Length);
		}

		public void enqueue(byte[] data, int length)
		{
			enqueue(data, 0, length);
		}

		public void enqueue(byte[] data, int offset, int length)
		{
			lock (thisLock)
			{
				try
				{
					// Growing first makes the copies below fit; resize may also move mFront, so
					// the branch below must be chosen after it.
					if (getFreeSize() < length)
					{
						resize(length);
					}

					if (mFront <= mTail)
					{
						// Free space runs from mTail to the array end and then from 0 up to
						// mFront, so the write splits at the end; a write ending exactly at the
						// end also takes this path, with an empty second copy.
						if (mTail + length >= mData.Length)
						{
							int frontLength = mData.Length - mTail;

							Array.Copy(
								data, offset,
								mData, mTail,
								frontLength);

							Array.Copy(
								data, offset + frontLength,
								mData, 0,
								length - frontLength);
						}
						else
						{
							Array.Copy(
								data, offset,
								mData, mTail,
								length);
						}
					}
					else
					{
						// With mTail behind mFront, the free space is one run between them, so no
						// split is needed.
						Array.Copy(
								data, offset,
								mData, mTail,
								length);
					}

					// Wraps to 0 when the write ends exactly at the array end.
					mTail = (mTail + length) % mData.Length;
				}
				catch (Exception e)
				{
					ATLog.e(TAG, "ERROR. enqueue({0}, {1}) - Fialed to enqueue data [{2}, {3}, {4}]",
						offset, length,
						mFront, mTail, getSize());
					throw e;
				}
			}
		}

		public int dequeue(byte[] data)
		{
			return (dequeue(data, 0, data.Length));
		}

		public int dequeue(byte[] data, int length)
		{
			return (dequeue(data, 0, length));
		}

		public int dequeue(byte[] data, int offset, int length)
		{
			lock (thisLock)
			{
				if (mFront == mTail)
				{
					return (0);
				}

				// Never reads more than is queued, so a larger request just gets a shorter count
				// back.
				int dataLength = Math.Min(getSize(), length);

				try
				{
					if (mFront < mTail)
					{
						Array.Copy(
							mData, mFront,
							data, offset,
							dataLength);
					}
					else if (mFront > mTail)
					{
						// Wrapped data runs to the array end and continues from 0; with 4096
						// bytes, mFront 4090 and 10 bytes requested, 6 come from the end and 4
						// from the start.
						if (mFront + dataLength > mData.Length)
						{
							int frontLength = mData.Length - mFront;

							Array.Copy(
								mData, mFront,
								data, offset,
								frontLength);

							Array.Copy(
								mData, 0,
								data, offset + frontLength,
								dataLength - frontLength);
						}
						else
						{
							Array.Copy(
								mData, mFront,
								data, offset,
								dataLength);
						}
					}
				}
				catch (Exception e)
				{
					ATLog.e(TAG, "ERROR. dequeue({0}, {1}) - Failed to dequeue data [{2}, {3}, {4}]",
						offset, length,
						mFront, mTail, getSize());
					throw e;
				}

				// Runs only after the copies succeed; an exception is rethrown above, leaving
				// mFront unchanged.
				mFront = (mFront + dataLength) % mData.Length;

				return (dataLength);
			}
		}

		public int peek()
		{
			// Reads the slot at mFront without an empty check, so on an empty queue it returns
			// whatever byte that slot last held.
			return (peek(mFront));
		}

		public int peek(int position)
		{
			lock (thisLock)
			{
				return (mData[position % mData.Length]);
			}
		}

		public byte[] peek(int start, int end)
		{
			lock (thisLock)
			{
				if (mFront == mTail)
				{
					return (null);
				}

				// The result length is the smaller of the queued count and the start-to-end span,
				// e.g. 40 bytes queued with start 20 and end 30 give 10 bytes; start equal to end
				// matches neither branch and returns null.
				int size = getSize();
				int interval = getSize(start, end);
				int copylength = 0;

				byte[] retValue = null;

				try
				{
					if (start < end)
					{
						if (size > interval)
						{
							size = interval;
						}

						retValue = new byte[size];

						Array.Copy(
							mData, start,
							retValue, 0,
							size);
					}
					else if (start > end)
					{
						if (size > interval)
						{
							size = interval;
						}

						retValue = new byte[size];

						if (start + size > mData.Length)
						{
							copylength = mData.Length - start;

							Array.Copy(
								mData, start,
								retValue, 0,
								copylength);

							Array.Copy(
								mData, 0,
								retValue, copylength,
								size - copylength);
						}
						else
						{
							Array.Copy(
								mData, start,
								retValue, 0,
								size);
						}
					}
				}
				catch (Exception e)
				{
					ATLog.e(TAG, "ERROR. peek {0}", e.StackTrace);
					ATLog.e(TAG, "ERROR. peek({0}, {1}) - Failed to copy data [{2}, {3}, {4}]", start, end, mFront, mTail, getSize());
					ATLog.e(TAG, "ERROR. peek start:{0}, copy:{1}, mData.Length:{2}", start, copylength, mData.Length);
					return (null);
				}

				return (retValue);
			}
		}

		public void remove()
		{
			lock (thisLock)
			{
				if (mFront == mTail)
				{
					return;
				}

				mFront = (mFront + 1) % mData.Length;
			}
		}

		/// <summary>
		/// The key is compared against byte values, so a key outside 0..255 never matches; a hit
		/// returns the array index, not an offset from the front.
		/// </summary>
		public int findKey(int key)
		{
			return (findKey(mFront, key));
		}

		public int findKey(int position, int key)
		{
			lock (thisLock)
			{
				if (mFront == mTail)
				{
					return (-1);
				}

				// When wrapped and the start lies before the array end, the scan end is extended by
				// the array length and indices are taken modulo length, so the search runs past the
				// array end into index 0.
				int end = (mFront < mTail || position % mData.Length < mTail ? mTail : mTail + mData.Length);
				int copyPos = 0;

				position = position % mData.Length;

				for (int idx = position; idx < end; idx++)
				{
					copyPos = idx % mData.Length;

					if (mData[copyPos] == key)
					{
						return (copyPos);
					}
				}

				return (-1);
			}
		}

		public int findPattern(byte[] pattern)
		{
			return (findPattern(mFront, pattern));
		}

		public int findPattern(int position, byte[] pattern)
		{
			lock (thisLock)
			{
				if (mFront == mTail)
				{
					return (-1);
				}

				// The last window start lies pattern.Length before the end, so the final byte
				// compared is the one just before mTail; e.g. mFront 0, mTail 10 and a 3-byte
				// pattern test starts 0 through 7. This test uses position before the modulo
				// below.
				int end = (position < mTail ? mTail : mTail + mData.Length) - pattern.Length + 1;
				int copyPos = 0;
				bool isFounded = true;

				position = position % mData.Length;

				for (int idx = position; idx < end; idx++)
				{
					isFounded = true;

					for (int sub = 0; sub < pattern.Length; sub++)
					{
						copyPos = (idx + sub) % mData.Length;

						if (mData[copyPos] != pattern[sub])
						{
							isFounded = false;
							break;
						}
					}

					if (isFounded)
					{
						// Array index of the first matching byte, wrapped back into range.
						return (idx % mData.Length);
					}
				}

				return (-1);
			}
		}

        #endregion

        #region Private Methods

        private void resize(int size)
        {
            lock (thisLock)
            {
                byte[] newData = null;

                // Adds a whole multiple of the current length that is strictly larger than size,
                // so the new free space covers the request: with 4096 bytes, size 100 adds 4096
                // and size 5000 adds 8192.
                int newLength = ((size / mData.Length) + 1) * mData.Length;

                newData = new byte[mData.Length + newLength];

                try
                {
                    // Unwrapped data keeps the same indexes in the larger array.
                    if (mFront < mTail)
                    {
                        Array.Copy(
                            mData, mFront,
                            newData, mFront,
                            mTail - mFront);
                    }
                    else if (mFront > mTail)
                    {
                        Array.Copy(
                            mData, 0,
                            newData, 0,
                            mTail);

                        // The run from mFront to the old end moves to the end of the new array so
                        // that it still flows into the run at 0..mTail; mFront shifts by the added
                        // length and mTail stays.
                        Array.Copy(
                            mData, mFront,
                            newData, mFront + newLength,
                            mData.Length - mFront);

                        mFront += newLength;
                    }
                }
                catch (Exception e)
                {
                    ATLog.e(TAG, "ERROR. resize({0}) - Failed to resize queue [{1}, {2}, {3}]", size, mFront, mTail, getSize());
                    throw e;
                }

                // An empty queue copies nothing and keeps both indexes.
                mData = newData;
            }
        }

        #endregion
    }
}
