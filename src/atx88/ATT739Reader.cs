/*
 * Adapts the shared reader base class to one device model. Wake, sleep and destroy reconnect or
 * disconnect the transport, and most configuration calls first check that the reader is idle, then
 * lock the device object, forward the call and record or clear the last error. When the transport
 * reports Connected, onStateChanged starts the device and runs initReader, which connects a
 * module-level reader, checks the firmware version and picks an RFID UHF module. It may then start
 * a background thread that polls the battery while the reader is idle. Device events are routed by
 * sub-code to the RFID or barcode module, action changes restart the polling timer, and many
 * settings simply throw NotSupported.
 */
using System;
using System.Threading;
using com.draderio.lib.diagnostics;
using com.draderio.lib.reader;
using com.draderio.lib.reader.parameters;
using com.draderio.lib.reader.types;
using com.draderio.lib.reader.events;
using com.draderio.lib.device;
using com.draderio.lib.transport;
using com.draderio.lib.transport.types;
using com.draderio.lib.types;
using com.draderio.lib.util;
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.module.rfid.uhf;
using com.draderio.lib.module.rfid.uhf.atm;
using com.draderio.lib.module.rfid.uhf.rm87x;
using com.draderio.lib.module.rfid.uhf.module.rm87x;
using com.draderio.lib.atx88.device;
using com.draderio.lib.atx88.types;
using com.draderio.lib.module.barcode;
using com.draderio.lib.module.barcode.ssi;
using com.draderio.lib.module.barcode.spc;
using Draderio.NetAPI.Core;
using Version = com.draderio.lib.util.Version;

namespace com.draderio.lib.atx88
{
	/// <summary>
	/// Reader for the ATT739 device. It handles the device's events itself, and features it does
	/// not support throw ATException with NotSupported.
	/// </summary>
	public class ATT739Reader : ATEAReader, ATDeviceATT739.IDeviceEventListener
	{
		private static readonly String PASSWORD_FORMAT = "*AT!{0}#";
		/// <summary>
		/// Sleep length in milliseconds for each idle pass of BackgroundProc while it waits for
		/// mCheckInterval to pass or for an action to stop.
		/// </summary>
		private static readonly int CHECK_INTERVAL = 200;	// Thread Check Interval (ms)
		
		/// <summary>
		/// Battery polling thread, started on Connected and joined on Disconnected; it loops while
		/// mIsThreadAlive is true.
		/// </summary>
		private Thread mKeepAliveThread;
		private bool mIsThreadAlive;

		/// <summary>
		/// Last battery value read by BackgroundProc; getBatteryState returns it without asking the
		/// device, so it stays 0 until the first successful poll.
		/// </summary>
		private int mBatteryState = 0;

		/// <summary>
		/// Created by the transport-only constructor and used by conn to move the state to
		/// Connecting.
		/// </summary>
		private ATransportVcp m_Transport;

		/// <summary>
		/// The module API reader that the RM87X module talks to. initReader creates and connects it.
		/// </summary>
		private BaseReader mE710Reader;

		#region Constructor
		/// <summary>
		/// Creates the device wrapper with this reader as its listener, so the device's state,
		/// action and data events come back to the handlers below.
		/// </summary>
		public ATT739Reader(ATransport transport)
			: base(transport)
		{
			TAG = typeof(ATT739Reader).Name;
			
			mDevice = new ATDeviceATT739(transport, this);
			m_Transport = new ATransportVcp();
			
			mIsThreadAlive = false;
			mKeepAliveThread = null;
		}

		public ATT739Reader(int sessionId, ATransport transport)
			: base(sessionId, transport)
		{
			TAG = typeof(ATT739Reader).Name;
			
			mDevice = new ATDeviceATT739(transport, this);
			
			mIsThreadAlive = false;
			mKeepAliveThread = null;
		}
		#endregion

		#region Life Cycle
		/// <summary>
		/// Disconnects before the base teardown; with no device object it only records
		/// InvalidModule and returns without tearing anything down.
		/// </summary>
		public void destroy()
		{
			if (mDevice == null)
			{
				mLastError = ResultCode.InvalidModule;
				ATLog.e(TAG, "ERROR. destroy() - Failed to invalid module object");
				return;
			}
			
			base.disconnect();
			
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. destroy()");

			base.destroy();
		}

		/// <summary>
		/// Hides the base method with new rather than overriding it, so the reconnect in OnWakeUp
		/// runs only when the call is made through an ATT739Reader reference.
		/// </summary>
		public new void wakeUp()
		{
			base.wakeUp();
			
			OnWakeUp();
			
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. wakeUp()");
		}

		public new void wakeUp(IATEAReaderEventListener listener)
		{
			base.wakeUp(listener);
			
			OnWakeUp();
			
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. wakeUp()");
		}

		/// <summary>
		/// As with wakeUp, the base sleep runs first, then OnSleep disconnects the transport; calls
		/// through a base-class reference skip OnSleep.
		/// </summary>
		public new void sleep()
		{
			base.sleep();
			
			OnSleep();
			
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. sleep()");
		}

		public new void sleep(IATEAReaderEventListener listener)
		{
			base.sleep(listener);
			
			OnSleep();
			
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. sleep()");
		}
		
		/// <summary>
		/// Only sets the transport to Connecting without attempting a connection, and always
		/// returns true.
		/// </summary>
		public bool conn()
		{
			m_Transport.setState(ConnectState.Connecting, null);
			return true;
		}

		private void OnWakeUp()
		{
			if (mDevice == null)
			{
				mLastError = ResultCode.InvalidModule;
				ATLog.e(TAG, "ERROR. OnWakeUp() - Failed to invalid module object");
				return;
			}

			// The state saved before sleep decides the path: Listen resumes listening, Connecting
			// or Connected both reconnect, and any other state only logs.
			ConnectState backupState = getBackupState();

			switch (backupState)
			{
			case ConnectState.Listen:
				{
					listen();
				}
				break;

			case ConnectState.Connecting:
			case ConnectState.Connected:
				{
					if (!connect())
					{
						// On a failed reconnect the success log is skipped and ConnectFail is left
						// in mLastError.
						mLastError = ResultCode.ConnectFail;
						ATLog.e(TAG, "ERROR. OnWakeUp() - Failed to reconnect");
						return;
					}
				}
				break;
			}
			
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. OnWakeUp()");
		}
		
		private void OnSleep()
		{
			if (mDevice == null)
			{
				mLastError = ResultCode.InvalidModule;
				ATLog.e(TAG, "ERROR. OnSleep() - Failed to invalid module object");
				return;
			}

			base.disconnect();

			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. OnSleep()");
		}

		/// <summary>
		/// Returns true without starting anything; connection progress arrives through
		/// onStateChanged.
		/// </summary>
		public new bool startConnect()
		{
			return true;
		}
		#endregion

		#region Reader Functions
		/// <summary>
		/// Follows the pattern of the other device calls: assertAction throws when the device is
		/// missing or busy, and here its code is stored and returned rather than rethrown. The
		/// device call runs under a lock on mDevice, so it cannot interleave with the battery poll.
		/// </summary>
		public override ResultCode reset()
		{
			try
			{
				assertAction();
			}
			catch (ATException e)
			{
				mLastError = e.getCode();
				
				checkError();
				
				ATLog.e(TAG, "ERROR. reset() - Failed to assert action");
				return mLastError;
			}

			lock (mDevice)
			{
				mLastError = ((ATDeviceATT739)mDevice).reset();
				
				if (mLastError != ResultCode.NoError)
				{
					checkError();
					
					ATLog.e(TAG, "ERROR. reset() - Failed to start reset");
					return mLastError;
				}

				resetError();
				
				ATLog.i(TAG, ATEAReader.LEVEL, "INFO. reset()");
				return ResultCode.NoError;
			}
		}
		
		public override ResultCode defaultParameter()
		{
			try
			{
				assertAction();
			}
			catch (ATException e)
			{
				mLastError = e.getCode();
				
				checkError();
				
				ATLog.e(TAG, "ERROR. defaultParameter() - Failed to assert action");
				return mLastError;
			}

			lock (mDevice)
			{
				// Once the device has restored its defaults, RSSI reporting is switched back on
				// for the UHF module.
				mLastError = ((ATDeviceATT739)mDevice).resetParams();
				
				if (mLastError != ResultCode.NoError)
				{
					checkError();
					
					ATLog.e(TAG, "ERROR. defaultParameter() - Failed to start default parameters");
					return mLastError;
				}
				
				// rssi value display setting
				getRfidUhf().setReportRssi(true);

				resetError();
				
				ATLog.i(TAG, ATEAReader.LEVEL, "INFO. defaultParameter()");
				return ResultCode.NoError;
			}
		}

		#region Agent Functions
		public override ResultCode loadStoredData()
		{
			// Stored data is not available on this device, so callers get an exception rather than
			// a result code.
			throw new ATException(ResultCode.NotSupported);
		}

		public override ResultCode saveStoredData(StoredDataList datas)
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public override ResultCode removeAllStoreadData()
		{
			throw new ATException(ResultCode.NotSupported);
		}
		#endregion

		#region Buzzer Funtions
		public override BuzzerState getBuzzer()
		{
			BuzzerState state = BuzzerState.Off;
			
			assertAction();
			
			lock (mDevice)
			{
				try
				{
					// The device's integer is mapped to a BuzzerState by EnumExtension.valueOf. On
					// failure the code goes to mLastError and the exception is rethrown, unlike
					// reset, which returns the code.
					state = (BuzzerState)EnumExtension.valueOf(typeof(BuzzerState), ((ATDeviceATT739)mDevice).getBuzzer());
				}
				catch (ATException e)
				{
					mLastError = e.getCode();
					
					checkError();
					
					ATLog.e(TAG, "ERROR. getBuzzer() - Failed to get buzzer [{0}]", mLastError);
					throw e;
				}

				resetError();
			}
			
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. getBuzzer() - [{0}]", state);
			return state;
		}
		
		public override void setBuzzer(BuzzerState state)
		{
			assertAction();

			lock (mDevice)
			{
				try
				{
					((ATDeviceATT739)mDevice).setBuzzer((int)state);
				}
				catch (ATException e)
				{
					mLastError = e.getCode();

					checkError();

					ATLog.e(TAG, "ERROR. setBuzzer({0}) - Failed to set buzzer [{1}]", state, mLastError);
					throw e;
				}

				resetError();
			}
			
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. setBuzzer({0})", state);
		}
		#endregion

		#region Button Action Key Functions
		public override bool getUseActionKey()
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public override void setUseActionKey(bool enabled)
		{
			throw new ATException(ResultCode.NotSupported);
		}
		#endregion
		#endregion

		#region Power Management & Auto Off
		/// <summary>
		/// Returns the value cached by BackgroundProc, which is not refreshed when polling is off,
		/// that is when mCheckInterval is 0 or the transport is a network transport.
		/// </summary>
		public override int getBatteryState()
		{
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. getBatteryState() - [{0}]", mBatteryState);
			return mBatteryState;
		}

		public override int getBatteryPercentage()
		{
			// Always returns -1 as not supported, logging the library's full version in hex.
			ATLog.e(TAG, "ERROR. getBatteryPercentage() - Not supported. [{0:X8}]", Version.getFullVersion());

			return -1;
		}

		public int getDisplayOffTime()
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public void setDisplayOffTime(int time)
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public override int getAutoOffTime()
		{
			throw new ATException(ResultCode.NotSupported);
		}

		/// <summary>
		/// Logs the requested time, then throws like the other unsupported setters.
		/// </summary>
		public override void setAutoOffTime(int time)
		{
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. setAutoOffTime({0})", time);
			
			throw new ATException(ResultCode.NotSupported);
		}
		#endregion

		#region Device States
		/// <summary>
		/// Only checks that the reader is idle; the mode is fixed at Normal and setOperationMode
		/// throws.
		/// </summary>
		public override OperationMode getOperationMode()
		{
			assertAction();
			return OperationMode.Normal;
		}

		public override void setOperationMode(OperationMode mode)
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public override DateTime getTime()
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public override void setTime(DateTime time)
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public override String getSerialNo()
		{
			String serialNo = "";

			assertAction();

			lock (mDevice)
			{
				try
				{
					serialNo = ((ATDeviceATT739)mDevice).getSerialNo();
				}
				catch (ATException e)
				{
					mLastError = e.getCode();

					checkError();

					ATLog.e(TAG, e, "ERROR. getSerialNo() - Failed to get serial no [{0}]", mLastError.toString());
					throw e;
				}

				resetError();
			}

			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. getSerialNo() - [{0}]", serialNo);
			return serialNo;
		}

		public override void setSerialNo(String serialNo, String password)
		{
			throw new ATException(ResultCode.NotSupported);
		}
		#endregion

		#region Stored Tag
		public override int getStoredTagCount()
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public bool getAutoSaveMode()
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public void setAutoSaveMode(bool enabled)
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public override bool getStoredMode()
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public override void setStoredMode(bool enabled)
		{
			throw new ATException(ResultCode.NotSupported);
		}
		#endregion

		#region Event Handler
		/// <summary>
		/// Connected runs three checks in order: device start, initReader, then firmware validity.
		/// A failure at any one disconnects and returns before the base listener is told of
		/// Connected.
		/// </summary>
		public override void onStateChanged(ConnectState state, object parameters)
		{
			switch (state)
			{
			case ConnectState.Connected:
				{
					if (!mDevice.start())
					{
						ATLog.e(TAG, "ERROR. onStateChnaged({0}) - Failed to start module", state.toString());
						base.disconnect();
						return;
					}

					if (!initReader())
					{
						ATLog.e(TAG, "ERROR. onStateChnaged({0}) - Failed to initialize reader", state.toString());
						base.disconnect();
						return;
					}

					if (!Version.isValidDevice(TAG))
					{
						ATLog.e(TAG, "ERROR. onStateChnaged({0}) - Invalid device", state.toString());
						base.disconnect();
						return;
					}

					// Resetting the fail count and timestamp makes the first battery poll wait
					// more than one mCheckInterval after connecting.
					mFailCount = 0;
					mLastTime = Environment.TickCount;

					if (mCheckInterval > 0)
					{
						// Battery polling starts only when mCheckInterval is positive and the
						// transport is not a network transport.
						if (!mDevice.getTransport().GetType().Equals(typeof(ATransportNetwork)))
						{
							mKeepAliveThread = new Thread(new ThreadStart(BackgroundProc));
							mKeepAliveThread.IsBackground = true;
							mIsThreadAlive = true;
							mKeepAliveThread.Start();
						}
					}
					else
					{
						mKeepAliveThread = null;
					}
				}
				break;

			case ConnectState.Disconnected:
				{
					// The flag must be cleared before Join, or BackgroundProc would keep looping
					// and Join would not return; the wait lasts at most one CHECK_INTERVAL sleep
					// or one battery read.
					mIsThreadAlive = false;

					if (mKeepAliveThread != null && mKeepAliveThread.IsAlive)
					{
						try
						{
							mKeepAliveThread.Join();
						}
						catch (Exception)
						{
						}
					}

					mKeepAliveThread = null;

					// Forcing the action back to Stop lets assertAction accept calls after a
					// reconnect.
					mDevice.stop();

					mAction = ActionState.Stop;
				}
				break;
			}
			
			base.onReaderStateChanged(state, parameters);
			
			ATLog.i(TAG, ATEAReader.LEVEL, "EVENT. onStateChanged({0})", state.toString());
		}

		/// <summary>
		/// Pool-thread callback that reinitialises the UHF module, so the event thread that queued
		/// it is not blocked.
		/// </summary>
		private void InitModuleProc(Object obj)
		{
			mRfidUhf.initMoudle();
		}

		/// <summary>
		/// Any action change counts as device activity and restarts the polling timer. When the
		/// action becomes Stop after InventoryAndDecode, the UHF module is reinitialised on a pool
		/// thread. mLastAction is updated only after the base listener is told, so this check sees
		/// the previous action.
		/// </summary>
		public void onActionChanged(ResultCode code, ActionType action, Object parameters)
		{
			mFailCount = 0;
			mLastTime = Environment.TickCount;
			
			mAction = ActionUtil.getAction(action);

			if (mAction == ActionState.Stop)
			{
				if (mLastAction == ActionState.InventoryAndDecode)
				{
					ThreadPool.QueueUserWorkItem(new WaitCallback(InitModuleProc));
				}
			}

			base.onReaderActionChanged(code, mAction, parameters);
			
			mLastAction = mAction;
			
			// A successful change to ActionType.NONE also stops the UHF module, or the barcode
			// module when there is no UHF module.
			if (code == ResultCode.NoError && action == ActionType.NONE)
			{
				if (mRfidUhf != null)
				{
					mRfidUhf.stop();
				}
				else if (mBarcode != null)
				{
					mBarcode.stop();
				}
			}
			
			ATLog.i(TAG, ATEAReader.LEVEL, "EVENT. onActionChanged([{0}], {1})", code.toString(), action.toString());
		}

		public void onOperationModeChanged(OperationMode mode, Object parameters)
		{
			mFailCount = 0;
			mLastTime = Environment.TickCount;

			base.onReaderOperationModeChanged(mode, parameters);
			
			ATLog.i(TAG, ATEAReader.LEVEL, "EVENT. onOperationModeChanged({0})", mode.toString());
		}

		/// <summary>
		/// Only logs; BackgroundProc updates mBatteryState before calling this.
		/// </summary>
		public void onBatteryState(int batteryState, Object parameters)
		{
			ATLog.i(TAG, ATEAReader.LEVEL, "EVENT. onBatteryState({0})", batteryState);
		}

		public void onKeyEvent(byte keyCode, byte keyState) 
		{
			ATLog.i(TAG, ATEAReader.LEVEL, "Not supported");
		}

		/// <summary>
		/// Routes raw device events by their character sub-code. A, F, p and T go to the UHF module
		/// and C goes to the barcode module; any other code, or a missing module, drops the data.
		/// </summary>
		public void onEvent(int sub, byte[] data)
		{
			switch (sub)
			{
			case 'A':
			case 'F':
			case 'p':
			case 'T':
				{
					if (mRfidUhf != null)
					{
						mRfidUhf.PumpEvent(sub, data);
					}
				}
				break;

			case 'C':
				{
					if (mBarcode != null)
					{
						mBarcode.PumpEvent(sub, data);
					}
				}
				break;
			}
		}
		#endregion
        
		#region Internal Functions
        /// <summary>
        /// Runs under lock(this) when the connection comes up. The module-level reader is created
        /// on the transport's address, connected, and published through a static field of
        /// ATModuleRfidUhfRM87X before the version check, so it stays set even when a later step
        /// fails. An empty firmware version or a failed module-info read returns false, which makes
        /// onStateChanged disconnect.
        /// </summary>
        public override bool initReader()
        {
            lock (this)
            {
                ATDeviceATT739 device = (ATDeviceATT739)mDevice;
                
                int value = 0;
                
                mE710Reader = new BaseReader(mDevice.getTransport().getAddress());
                mE710Reader.Connect();

                ATModuleRfidUhfRM87X.m_RM87XIRP1Reader = mE710Reader;

                mVersion = mDevice.getVersion();
                
                if (String.IsNullOrEmpty(mVersion))
                {
                    ATLog.e(TAG, "ERROR. initReader() - Failed to unknown firmware version");
                    return false;
                }
                
                ATLog.i(TAG, ATEAReader.LEVEL, "INFO. Version : [{0}]", mVersion);

                Version.setVersion(mVersion);
	
	            try
	            {
		            device.initModuleInfo();
	            }
	            catch (ATException e)
	            {
		            ATLog.e(TAG, e, "ERROR. initReader() - Failed to initialize device option");
		            return false;
	            }

	            try
	            {
		            value = device.getModuleInfo(DeviceOptionType.RFID_UHF);
	            }
                catch (ATException e)
                {
	                ATLog.e(TAG, e, "ERROR. initReader() - Failed to get RFID UHF module");
	                return false;
                }
	            // The module code read from the device chooses the UHF module class.
	            allocateRfid(value);

                return true;
            }
        }

		public override NotifyMethod getAlertNotify()
		{
            int alert;

            NotifyMethod method = null;
			
			assertAction();

			lock (mDevice)
			{
				try
				{
					// Builds the notify method from the device's integer and always clears its
					// BEEP flag before returning it.
					alert = ((ATDeviceATT739)mDevice).getAlertNotify();
					method = new NotifyMethod(alert);					
					method.setMethods(NotifyMethod.BEEP, false);
				}
				catch (ATException e)
				{
					mLastError = e.getCode();
					
					checkError();
					
					ATLog.e(TAG, e, "ERROR. getAlertNotify() - Failed to get alert notify [{0}]", e.getCode());
					throw e;
				}

				resetError();
			}
			
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. getAlertNotify() - [{0}]", method);
			return method;
		}

		public override NotifyMethod getButtonNotify()
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public override NotifyTimeType getButtonNotifyTime()
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public override void setAlertNotify(NotifyMethod method)
		{
			assertAction();
			
			lock (mDevice)
			{
				try
				{
					((ATDeviceATT739)mDevice).setAlertNotify(method.getValue());
				}
				catch (ATException e)
				{
					mLastError = e.getCode();
					
					checkError();
					
					ATLog.e(TAG, e, "ERROR. setAlertNotify([{0}]) - Failed to set alert notify [{1}]", method, e.getCode());
					throw e;
				}

				resetError();
			}
			
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. setAlertNotify([{0}])", method);
		}

		public override void setButtonNotify(NotifyMethod method)
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public override void setButtonNotifyTime(NotifyTimeType time)
		{
			throw new ATException(ResultCode.NotSupported);
		}

		/// <summary>
		/// Maps the device's RFID module code to a module object: 1, 2 and 3 are ATM types, 6 is
		/// ATD and 16 is RM87X. Code 5 and any unknown code leave mRfidUhf null, and 4 sets mRfidHf
		/// to null while leaving mRfidUhf as it was.
		/// </summary>
		private void allocateRfid(int value)
		{
			switch (value)
			{
				case 1:       {  mRfidUhf = new ATRfidUhfATM(ModuleRfidUhfType.I900MA, this);           }  break;
				case 2:       {  mRfidUhf = new ATRfidUhfATM(ModuleRfidUhfType.I2000MI, this);          }  break;
				case 5:       {  mRfidUhf = null;                                                       }  break;
				case 4:       {  mRfidHf  = null;                                                       }  break;
				case 3:       {  mRfidUhf = new ATRfidUhfATM(ModuleRfidUhfType.AT6EM, this);            }  break;
				case 6:       {  mRfidUhf = new ATRfidUhfATD(ModuleRfidUhfType.RED4S, this);            }  break;
				case 16:      {  mRfidUhf = new ATRfidUhfRM87X(ModuleRfidUhfType.RM871, this);          }  break;
				default:      {  mRfidUhf = null;                                                       }  break;
			}
			
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. allocateRfidUhf({0})", value);
		}
		
		/// <summary>
		/// Maps barcode option codes from DeviceOption to barcode classes; both 1D codes use the
		/// SE965 class, and any other code leaves no barcode module.
		/// </summary>
		private void allocateBarcode(int value)
		{
			switch (value)
			{
				case DeviceOption.BARCODE_2D_SE4710:    {  mBarcode = new ATBarcodeSsiSE4710(this);                     }  break;       // 11
				case DeviceOption.BARCODE_2D_N3680:     {  mBarcode = new ATBarcodeSpcN36XX(this);                      }  break;       // 12
				case DeviceOption.BARCODE_1D_SE965:     {  mBarcode = new ATBarcodeSsiSE965(this);                      }  break;       // 13
				case DeviceOption.BARCODE_1D_SE955:     {  mBarcode = new ATBarcodeSsiSE965(this);                      }  break;       // 14
				default:                                {  mBarcode = null;                                             }  break;
			}
			
			ATLog.i(TAG, ATEAReader.LEVEL, "INFO. allocateBarcode({0})", value);
		}

		/// <summary>
		/// Guards device calls: throws InvalidModule when there is no device and InOperation while
		/// an action runs, storing the code in mLastError first.
		/// </summary>
		protected void assertAction()
		{
			if (mDevice == null)
			{
				mLastError = ResultCode.InvalidModule;
				
				ATLog.e(TAG, "ERROR. assertAction() - Failed to invalid module object");
				throw new ATException(ResultCode.InvalidModule);
			}

			if (mAction != ActionState.Stop)
			{
				mLastError = ResultCode.InOperation;
				
				ATLog.e(TAG, "ERROR. assertAction() - Failed to in operation");
				throw new ATException(mLastError);
			}
		}
		#endregion

		private void DisconnectCallback(Object obj)
		{
			ATLog.e(TAG, "ERROR. try to disconnect.");
			mDevice.stop();
		}
		
		/// <summary>
		/// While idle, and once more than mCheckInterval ms have passed since the last recorded
		/// activity, reads the battery under the device lock on each pass. The value is reported on
		/// the first read or when it changes; otherwise the loop sleeps CHECK_INTERVAL ms. For
		/// example, with mCheckInterval 5000, no read happens until over 5000 ms after connecting
		/// or after the last action event.
		/// </summary>
		private void BackgroundProc()
		{
			bool isFirstSend = true;

			ATLog.i(TAG, ATEAReader.LEVEL, "+++ INFO. BackgroundProc");

			ATDeviceATT739 device = (ATDeviceATT739)mDevice;			
            
			while (mIsThreadAlive)
            {
				if (mAction == ActionState.Stop)
                    {
						// The int subtraction of TickCount values wraps the same way the counter
						// does, so the elapsed time stays correct across its rollover.
						if ((Environment.TickCount - mLastTime) > mCheckInterval)
						{
							int batteryState = -1;

							try
							{
								lock (mDevice)
								{
									batteryState = device.getBatteryRemains();
								}

								if (batteryState != mBatteryState || isFirstSend)
								{
									isFirstSend = false;

									mBatteryState = batteryState;
									onBatteryState(mBatteryState, null);
								}
							}
							catch (ATException e)
							{
								mLastError = e.getCode();

								checkError();

								ATLog.e(TAG, e, "ERROR. mBackground.run() - Failed to get battery state [{0}]", mLastError.toString());
							}

							resetError();
                    }
					else
					{
						SysUtil.sleep(CHECK_INTERVAL);
					}
				}
                    else
                    {
						SysUtil.sleep(CHECK_INTERVAL);
					}
                }

			ATLog.i(TAG, ATEAReader.LEVEL, "--- INFO. BackgroundProc");
		}

		/// <summary>
		/// Passes straight to the device without assertAction or locking.
		/// </summary>
		public override int getReaderMode()
		{
			return ((ATDeviceATT739)mDevice).getReaderMode();
		}

		public override void setReaderMode(int mode)
		{
			((ATDeviceATT739)mDevice).setReaderMode(mode);
		}
	}
}
