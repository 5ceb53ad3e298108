/*
 * Keeps a growable circular byte buffer. enqueue writes at mTail, while dequeue and remove advance
 * mFront, and both indices wrap modulo the array length. The queue is empty when mFront equals
 * mTail. One slot always stays unused so that a full buffer never looks empty, and enqueue grows
 * the array through resize before writing when a write would break that. peek, findKey and
 * findPattern read without consuming and report raw array indices, which callers can pass back as
 * start positions. Most members take thisLock, and because the lock is reentrant, the nested calls
 * between members do not deadlock.
 */
using System;

using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.util.collections {

	public class ByteQueue {
		
		private static readonly string TAG = typeof(ByteQueue).Name;
		private static readonly int INFO = ATLog.DUMP;
		private static readonly int DEBUG = ATLog.DEBUG;
		
		private static readonly int DEFAULT_QUEUE_SIZE = 4096;
		
		/// <summary>
		/// Backing store; its length is the capacity, of which at most Length - 1 bytes can hold
		/// data.
		/// </summary>
		private byte[]	mData;
		/// <summary>
		/// Index of the next byte to read; equal to mTail when the queue is empty.
		/// </summary>
		private int		mFront;
		/// <summary>
		/// Index where the next enqueued byte goes.
		/// </summary>
		private int		mTail;

		private object thisLock = new object();
		
		public ByteQueue() {
			
			mData = new byte[DEFAULT_QUEUE_SIZE];
			mFront = 0;
			mTail = 0;
			
		}
		
		public int getQueueSize() {
			lock(thisLock)
			{
				return mData.Length;
			}
		}
		
		/// <summary>
		/// Folds a position that ran past the array end back into range, e.g. 4100 becomes 4 with
		/// the default 4096 slots.
		/// </summary>
		public int getPos(int pos) {
			lock(thisLock)
			{
				return (pos % mData.Length);
			}
		}
		
		public int getFront() {
			lock(thisLock)
			{
				return mFront;
			}
		}
		
		public void setFront(int front) {
			lock(thisLock)
			{
				mFront = (front % mData.Length);
			}
		}
		
		public int getTail() {
			lock(thisLock)
			{
				return mTail;
			}
		}
		
		public void setTail(int tail) {
			lock(thisLock)
			{
				mTail = (tail % mData.Length);
			}
		}
		
		public int getSize() {
			
			return getSize(mFront, mTail);
			
		}
		
		public int getSize(int position) {
			
			return getSize(position, mTail);
			
		}
		
		public int getSize(int start, int end) {
			lock(thisLock)
			{
				// Counts bytes from start up to end with wrap-around: with 4096 slots, start 4090
				// and end 6 give 4096 + 6 - 4090 = 12. Equal indices give 0, never a full buffer.
				return (start <= end) ? (end - start) : (mData.Length + end - start);
			}
		}
		
		public int getFreeSize() {
			lock(thisLock)
			{
				// The reserved slot is subtracted, so an empty 4096-byte queue reports 4095 free.
				return mData.Length - getSize() - 1;
			}
		}
		
		public void clear() {
			lock(thisLock)
			{
				mFront = 0;
				mTail = 0;
			}
		}
		
		public void enqueue(byte[] data) {
			
			enqueue(data, 0, data.Length);
			
		}
		
		public void enqueue(byte[] data, int length) {
			
			enqueue(data, 0, length);
			
		}
		
		public void enqueue(byte[] data, int offset, int length) {
			lock(thisLock)
			{
				try {
				
					// Grows first so the writes below always fit without overtaking mFront.
					if(getFreeSize() < length) {
						
						resize(length);
						
					}
					
					// In case of [Front] < [Tail=>End] - Requeue[Data]
					if(mFront <= mTail) {
						
						// Used bytes do not wrap, so free space runs from mTail to the array end
						// and then from 0, and a write reaching the end is split. E.g. 4096 slots,
						// mTail 4090, length 10: 6 bytes go to 4090..4095, 4 go to 0..3, and mTail
						// becomes 4.
						if(mTail + length >= mData.Length) {
							
							var size = mData.Length - mTail;
	
							Array.Copy(data, offset, mData, mTail, size);
	                        Array.Copy(data, offset + size, mData, 0, length - size);

						}
						else {
							
							Array.Copy(data, offset, mData, mTail, length);
							
						}
						
					}
					else {
						
						// Data already wraps, so the free gap between mTail and mFront is
						// contiguous.
						Array.Copy(data, offset, mData, mTail, length);
						
					}
					
					mTail = (mTail + length) % mData.Length;
				
				}
				catch(Exception e) {
					
					ATLog.e(TAG, "ERROR. enqueue({0}, {1}) - Fialed to enqueue data [{2}, {3}, {4}]", offset, length, mFront, mTail, getSize());
					throw e;
					
				}
			}
		}
		
		public int dequeue(byte[] data) {
			
			return dequeue(data, 0, data.Length);
			
		}
		
		public int dequeue(byte[] data, int length) {
			
			return dequeue(data, 0, length);
			
		}
		
		public int dequeue(byte[] data, int offset, int length) {
			lock(thisLock)
			{
				// Empty queue: nothing is copied and the indices stay as they are.
				if(mFront == mTail) {
					
					return 0;
					
				}
				
				// Copies at most what is queued, so a larger destination is only partly filled;
				// the return value tells how much.
				int size = Math.Min(getSize(), length);
				
				try {
					
					// In case of [Tail] > [Front] - Copy data
					// Copy [Front=>Front+Size] in data
					if(mFront < mTail) {
						
						Array.Copy(mData, mFront, data, offset, size);
						
					}
					else if(mFront > mTail) {
						
						// The read crosses the array end: first the bytes up to the end, then the
						// rest from index 0.
						if(mFront + size > mData.Length) {
							
							int tSize = mData.Length - mFront;
							Array.Copy(mData, mFront, data, offset, tSize);	
							Array.Copy(mData, 0, data, offset + tSize, size - tSize);
							
						}
						else {
							
							Array.Copy(mData, mFront, data, offset, size);	
							
						}
						
					}
				
				}
				catch(Exception e) {
					
					ATLog.e(TAG, "ERROR. dequeue({0}, {1}) - Failed to dequeue data [{2}, {3}, {4}]", offset, length, mFront, mTail, getSize());
					throw e;
					
				}
				
				mFront = (mFront + size) % mData.Length;
				
				return size;
			}
		}
		
		public int peek() {
			
			return peek(mFront);
			
		}
		
		public int peek(int position) {
			lock(thisLock)
			{
				// Reads any slot, queued or not, without an emptiness check; the byte comes back
				// widened to int (0..255).
				return mData[position % mData.Length];
			}
		}
		
		/// <summary>
		/// Returns a new array with the bytes from start toward end, capped at the number queued.
		/// It returns null when the queue is empty, when start equals end, or when a copy fails
		/// (logged). E.g. 4096 slots with 16 bytes queued: peek(4094, 2) gives copySize 4 and
		/// copies 2 bytes from 4094 and 2 from index 0.
		/// </summary>
		public byte[] peek(int start, int end) {
			lock(thisLock)
			{
				if(mFront == mTail) {
					
					return null;
					
				}
				
				int frontSize = getSize();
				int copySize = getSize(start, end);
				
				int tSize = 0;
				byte[] temp = null;
				
				try {

					if(start < end) {
						
						if(frontSize > copySize) {
							
							frontSize = copySize;
							
						}
						
						temp = new byte[frontSize];
						
						Array.Copy(mData, start, temp, 0, frontSize);
						
					}
					else if(start > end) {
						
						if(frontSize > copySize) {
							
							frontSize = copySize;
							
						}
						
						temp = new byte[frontSize];
						
						if(start + frontSize > mData.Length) {
						
							tSize = mData.Length - start;
							Array.Copy(mData, start, temp, 0, tSize);
							Array.Copy(mData, 0, temp, tSize, frontSize - tSize);
							
						}
						else {
							
							Array.Copy(mData, start, temp, 0, frontSize);
							
						}
						
					}

				}
				catch(Exception e) {

					ATLog.e(TAG, "ERROR. peek {0}", e.StackTrace);
					ATLog.e(TAG, "ERROR. peek({0}, {1}) - Failed to copy data [{2}, {3}, {4}]", start, end, mFront, mTail, getSize());
					ATLog.e(TAG, "ERROR. peek start:{0}, copy:{1}, mData.Length:{2}", start, tSize, mData.Length);
					
					return null;
					
				}
				
				return temp;
			}
		}
		
		/// <summary>
		/// Discards one byte at the front; no effect on an empty queue.
		/// </summary>
		public void remove() {
			lock(thisLock)
			{
				if(mFront == mTail) {
					
					return;
					
				}
				
				mFront = (mFront + 1) % mData.Length;
			}
		}
		
		public int findKey(int key) {
			
			return findKey(mFront, key);
			
		}
		
		public int findKey(int position, int key) {

			lock(thisLock)
			{
				if(mFront == mTail) {
					
					return -1;
					
				}
				
				// Upper bound of the scan. It is mTail when the data does not wrap or the start
				// already lies in 0..mTail. Otherwise it is mTail + Length, so the loop runs
				// through the array end and goes on from 0, with indices folded by the modulo
				// below.
				int end = (mFront < mTail || position % mData.Length <= mTail) ? mTail : mTail + mData.Length;
				int sub = 0;
				
				position = position % mData.Length;
				
				for(int i = position ; i < end ; i++) {
					
					sub = i % mData.Length;
					
					if(mData[sub] == key) {
						
						// Returns the array index of the match, not an offset from mFront.
						return sub;
						
					}
					
				}
				
				return -1;
			}
		}
		
		public int findPattern(byte[] pattern) {
			
			return findPattern(mFront, pattern);
			
		}
		
		public int findPattern(int position, byte[] pattern) {
			lock(thisLock)
			{
				if(mFront == mTail) {
					
					return -1;
					
				}
				
				// Last exclusive start for which the whole pattern ends before mTail; e.g. mTail
				// 100 and a 4-byte pattern let starts run up to 96, covering bytes 96..99.
				int end = ((position < mTail) ? mTail : mTail + mData.Length) - pattern.Length + 1;
				
				int sub = 0;
				bool flag = true;
				
				position = position % mData.Length;
				
				for(int i = position ; i < end ; i ++) {
					
					flag = true;
					
					for(int j = 0 ; j < pattern.Length ; j++) {
						
						// Pattern bytes are compared across the array end through the modulo.
						sub = (i + j) % mData.Length;
						
						if(mData[sub] != pattern[j]) {
							
							flag = false;
							
							break;
							
						}
						
					}
					
					if(flag) {
						
						return (i % mData.Length);
						
					}
					
				}
				
				return -1;
			}
		}

		/// <summary>
		/// Grows by a whole multiple of the current length that exceeds size, placing each byte so
		/// the indices stay valid. E.g. length 4096 and size 5000: total = (1 + 1) * 4096 = 8192,
		/// so the new array has 12288 slots.
		/// </summary>
		private void resize(int size) {
			lock(thisLock)
			{
				var temp = (byte[])null;
				
				int total = ((size / mData.Length) + 1) * mData.Length;
				
				// Allocate New Queue
				temp = new byte[mData.Length + total];
				
				try {
					
					// In Case of [Front] < [Tail]
					// Copy [Data] :: Front - Tail
					if(mFront < mTail) {
						
						// Unwrapped data keeps its indices, so mFront and mTail need no change.
						Array.Copy(mData, mFront, temp, mFront, mTail - mFront);
						
					}
					// In Case of [Front] > [Tail]
					// Copy [Data] :: Index 0 - Tail
					// In case of [Data] :: Front - End
					else if(mFront > mTail) {
						
						Array.Copy(mData, 0, temp, 0, mTail);
						// Wrapped data: the part at 0..mTail stays, and the part from mFront to
						// the old end moves to the end of the new array. mFront shifts by total to
						// follow it.
						Array.Copy(mData, mFront, temp, mFront + total, mData.Length - mFront);
						mFront += total;
						
					}
				
				}
				catch(Exception e) {
					
					ATLog.e(TAG, "ERROR. resize({0}) - Failed to resize queue [{1}, {2}, {3}]", size, mFront, mTail, getSize());
					throw e;
					
				}
				
				mData = temp;
			}
		}
		
	}

}
