/*
 * Finds the serial ports Windows reports and keeps a ComboBox listing them under names such as
 * "COM3". It queries WMI for Plug and Play devices without a configuration error and keeps those
 * whose Name contains "(COM", cut down to the text inside the parentheses. A form passes its
 * window messages to WndProc. Device arrival, removal or node changes start a refresh on a
 * thread-pool thread, and its result is marshalled back to the UI thread through Invoke before the
 * list is replaced. The earlier selection is then restored by text, and ChangedSerialPort fires
 * when the selected index ends up different.
 */
using System;
using System.Windows.Forms;
using System.Management;
using System.Threading;
using System.Collections.Generic;

using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.util.control {

    public static class SerialPortNameManager {

		private const string TAG = "SerialPortNameManager";
		private const int LEVEL = 8;

		/// <summary>
		/// Lets AsyncEndFillSerialProc be re-entered through Control.Invoke.
		/// </summary>
		private delegate void AysncEndFillSerialInvokeHandler(List<string> ports, ComboBox combo);
        public delegate void ChangedSerialPortEventHandler();
        public static event ChangedSerialPortEventHandler ChangedSerialPort;
        
		/// <summary>
		/// Windows device-change message; its WParam carries the DBT_ event code tested in WndProc.
		/// </summary>
		private const int WM_DEVICECHANGE		= 0x0219;

		private const int DBT_DEVTYP_PORT		= 0x0003;
		private const int DBT_DEVICEARRIVAL		= 0x8000;
		private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
		private const int DBT_DEVNODES_CHANGED  = 0x0007;

		private const string SCOPE 				= @"root\CIMV2";
		/// <summary>
		/// ConfigManagerErrorCode 0 limits the result to devices working without a configuration
		/// error.
		/// </summary>
		private const string QUERY				= "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0";

        /// <summary>
        /// Returns true when the message was one of the three device-change events and a refresh
        /// was started, false for every other message or code.
        /// </summary>
        public static bool WndProc(Message m, ComboBox combo) {

            if (m.Msg != WM_DEVICECHANGE)
                return false;

            Int32 eventType = m.WParam.ToInt32();

            switch (eventType) {

                case DBT_DEVICEARRIVAL:
                case DBT_DEVICEREMOVECOMPLETE:
                case DBT_DEVNODES_CHANGED:
        
                    // The refresh runs in the background, so this returns at once.
                    AsyncFillSerialPortComboBox(combo);

                    ATLog.i(TAG, LEVEL, "INFO. WndProc() - Changed serial port");

                    return true;

            }

            return false;

        }

		#region Public Methods

		/// <summary>
		/// Synchronous variant: queries and fills the combo on the calling thread, which must own
		/// the combo.
		/// </summary>
		public static void FillSerialPortComboBox(ComboBox combo) {
			
			// Create Search Object
			var search = (ManagementObjectSearcher) null;		
			var items = (ManagementObjectCollection) null;
			
			// Get ManagementObjectCollection
			// With [SCOPE] & [QUERY]
			while(items == null) {

				// A failed query is retried every 100 ms with a new searcher and no limit, so the
				// calling thread waits until WMI answers.
				search = new ManagementObjectSearcher(SCOPE, QUERY);

				try {
					
					items = search.Get();
		
				}
				catch(Exception) {

					items = null;
					
					Thread.Sleep(100);
					
				}
				
			}
			
			// Clear Combo Box Items
			combo.Items.Clear();

			var name = string.Empty;

			foreach(ManagementObject item in items) {

				try {
					
					// A missing Name makes ToString throw; such devices are skipped.
					name = item["Name"].ToString();
					
				}
				catch(Exception) {
					
					continue;
					
				}

				// Check Serial Port
				if(name.LastIndexOf("(COM") >= 0 && combo.Items.Contains(name) == false) {

					// Keeps the text from the last "(COM" and strips the parentheses: "USB Serial
					// Device (COM3)" becomes "COM3".
					name = name.Substring(name.LastIndexOf("(COM"));
					name = name.Replace("(", string.Empty);
					name = name.Replace(")", string.Empty);

					combo.Items.Add(name);

					ATLog.i(TAG, LEVEL, "DEBUG. FillSerialPortComboBox() - Add : [{0}]", name);
					
				}

			}

			ATLog.i(TAG, LEVEL, "INFO. FillSerialPortComboBox()");

		}

		public static void AsyncFillSerialPortComboBox(ComboBox combo) {


			ThreadPool.QueueUserWorkItem(AsyncFillSerialPortProc, combo);

			ATLog.i(TAG, LEVEL, "INFO. AsyncFillSerialPortComboBox()");

		}

		public static string GetSerialPortName(string name) {

			var index = name.LastIndexOf("(COM");

			// A name without a "(COM" part gives an empty string.
			if(index < 0) {

				ATLog.e(TAG, "ERROR. GetSerialPortName([{0}]) - Failed to invalid serial port name", name);

				return string.Empty;

			}

			var comName = name.Substring(index);
			comName = comName.Replace("(", string.Empty).Replace(")", string.Empty);

			ATLog.i(TAG, LEVEL, "INFO. GetSerialPortName([{0}]) - [{1}]", name, comName);

			return comName;

		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Runs on a thread-pool thread and does not touch the combo; it only gathers names and
		/// hands them on.
		/// </summary>
		private static void AsyncFillSerialPortProc(object obj) {

			var combo = (ComboBox)obj;
			var ports = new List<string>();
			
			// Create Search Object
			var search = (ManagementObjectSearcher) null;		
			var items = (ManagementObjectCollection) null;
			
			// Get ManagementObjectCollection
			// With [SCOPE] & [QUERY]
			while(items == null) {
				
				search = new ManagementObjectSearcher(SCOPE, QUERY);
				
				try {
					
					items = search.Get();
					
				}
				catch(Exception) {
					
					items = null;
					
					Thread.Sleep(100);
					
				}
				
			}


			// Clear Port List
			ports.Clear();
			
			var name = string.Empty;
			
			foreach(ManagementObject item in items) {
				
				try {
					
					name = item["Name"].ToString();
					
				}
				catch(Exception) {
					
					continue;
					
				}
				
				// Check Serial Port
				if(name.LastIndexOf("(COM") >= 0 && ports.Contains(name) == false) {
					
					name = name.Substring(name.LastIndexOf("(COM"));
					name = name.Replace("(", string.Empty);
					name = name.Replace(")", string.Empty);
					
					ports.Add(name);

					ATLog.i(TAG, LEVEL, "DEBUG. AsyncFillSerialPortProc() - Add : [{0}]", name);

				}
				
			}

			AsyncEndFillSerialProc(ports, combo);
			
			ATLog.i(TAG, LEVEL, "INFO. AsyncFillSerialPortProc()");

		}

		private static void AsyncEndFillSerialProc(List<string> ports, ComboBox combo) {
			
			// The combo may have been closed while the query ran; the result is then dropped.
			if(combo.IsDisposed) {
				
				return;
				
			}
			
			if(combo.InvokeRequired) {
				
				try {
					
					// Re-enters this method on the UI thread and waits. The exceptions below come
					// from the combo or its handle going away meanwhile, and are only logged.
					combo.Invoke(new AysncEndFillSerialInvokeHandler(AsyncEndFillSerialProc), ports, combo);
					
				}
				catch(ObjectDisposedException) {
					
					ATLog.i(TAG, LEVEL, "INFO. AsyncEndFillSerialProc() - Combo box closed");
					
				}
				catch(InvalidOperationException) {
					
					ATLog.i(TAG, LEVEL, "INFO. AsyncEndFillSerialProc() - Combo box handle unavailable");
					
				}
				
				return;
				
			}
			
			// Text and index are saved first, because clearing the items resets the selection.
			var backup = combo.Text;
			var preIndex = combo.SelectedIndex;
			
			combo.Items.Clear();
			combo.Items.AddRange(ports.ToArray());
			
			// With empty text before the refresh, nothing is reselected and no event fires.
			if(string.IsNullOrEmpty(backup) == false) {
				
				var index = combo.Items.IndexOf(backup);
				
				// IndexOf returns -1 when the saved port is gone, which clears the selection; that
				// differs from the old index and so raises ChangedSerialPort.
				combo.SelectedIndex = index;
				
				if(preIndex != index) {
					
					if(ChangedSerialPort != null) {

						ChangedSerialPort();

					}
					
				}
				
			}
			
		}
		#endregion


    }

}
