/*
 * Delivers decoded barcode reads to a listener. generateBarcodeReadData packs a read into a
 * ReadBarcodeEventArgs and hands it to onReadBarcode, which runs the stored handler on the thread
 * pool. addListener and removeListener update both the handler delegate fnReadBarcode and the
 * listener list, but reads are dispatched only through the delegate. destroy sets the list to
 * null, so addListener, removeListener and clear throw after it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.draderio.lib.module.barcode.types;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.module.barcode.events
{
    public sealed partial class ATBarcodeEventManager
    {
        /// <summary>
        /// Carries the five values of one read as a single object into the background task and into
        /// log lines.
        /// </summary>
        public sealed class ReadBarcodeEventArgs
        {
            public readonly ATBarcode Barcode;
            public readonly BarcodeType Type;
            public readonly String CodeId;
            public readonly String Data;
            public readonly Object Params;

            public ReadBarcodeEventArgs(ATBarcode barcode, BarcodeType type, String codeId, String data, Object parameters)
            {
                this.Barcode = barcode;
                this.Type = type;
                this.CodeId = codeId;
                this.Data = data;
                this.Params = parameters;
            }

            public override string ToString()
            {
                // A missing Params prints as NULL so the log line keeps all five bracketed slots.
                return string.Format("[{0}], {1}, [{2}], [{3}], [{4}]", Barcode, Type, CodeId, Data, Params == null ? "NULL" : Params);
            }
        }

        static readonly String TAG = typeof(ATBarcodeEventManager).Name;
        private static readonly int EVENT_READ_BARCODE = 2000;

        public delegate void ReadBarcodeEventHandler(ATBarcode barcode, BarcodeType type, string codeId, string data, object parameters);

        /// <summary>
        /// Per instance, so each manager calls the listener last added on it.
        /// </summary>
        private ReadBarcodeEventHandler fnReadBarcode;

        private AsyncCallback asyncCallbackReadBarcode;

        private List<IATBarcodeEventListener> mListeners;

        public ATBarcodeEventManager()
        {
            this.mListeners = new List<IATBarcodeEventListener>();
            this.asyncCallbackReadBarcode = EndReadBarcode;
        }

        /// <summary>
        /// Running it again is harmless: the first call empties the list and drops it, and later
        /// calls stop at the null check.
        /// </summary>
        public void destroy()
        {
            if (this.mListeners == null)
            {
                return;
            }

            if (this.mListeners != null)
            {
                this.mListeners.Clear();
                this.mListeners = null;
            }
        }

        public void addListener(IATBarcodeEventListener listener)
        {
            // Each call replaces the delegate with this listener's method and appends the listener
            // to the list.
            fnReadBarcode = listener.onBarcodeReadData;
            this.mListeners.Add(listener);
        }
        public void removeListener(IATBarcodeEventListener listener)
        {
            // The delegate is cleared whichever listener is passed, so no reads are dispatched
            // until addListener is called again.
            fnReadBarcode = null;
            this.mListeners.Remove(listener);
        }

        /// <summary>
        /// Only the list is emptied; fnReadBarcode stays set, so reads still reach the last added
        /// listener.
        /// </summary>
        public void clear()
        {
            this.mListeners.Clear();
        }

        public void generateBarcodeReadData(ATBarcode barcode, BarcodeType type, String codeId, String data, Object parameters)
        {
            ReadBarcodeEventArgs args = new ReadBarcodeEventArgs(barcode, type, codeId, data, parameters);

            this.onReadBarcode(args);
        }

        /// <summary>
        /// With Count 0 the index is -1, so an empty list gives null.
        /// </summary>
        private IATBarcodeEventListener getLastListener()
        {
            int index = this.mListeners.Count - 1;
            if (index < 0)
            {
                return null;
            }

            return this.mListeners[index];
        }

        /***
		 * READ BARCODE EVENT
		 */

        private async void onReadBarcode(ReadBarcodeEventArgs args)
        {
            // The caller regains control once Task.Run is scheduled, and the await rethrows any
            // handler exception here so it is logged rather than lost.
            try
            {
                if (fnReadBarcode != null)
                {
                    await Task.Run(() =>
                    {
                        fnReadBarcode(args.Barcode, args.Type, args.CodeId, args.Data, args.Params);
                    });
                }
            }
            catch (Exception)
            {
                ATLog.e(TAG, "ERROR. onReaderReadBarcode([{0}])", args);
            }
        }

        /// <summary>
        /// Completes an asynchronous invocation of the delegate and logs any exception instead of
        /// letting it escape.
        /// </summary>
        private void EndReadBarcode(IAsyncResult ar)
        {
            try
            {
                fnReadBarcode.EndInvoke(ar);
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. EndReadBarcode() - {0}", e.Message);
            }
        }
    }
}
