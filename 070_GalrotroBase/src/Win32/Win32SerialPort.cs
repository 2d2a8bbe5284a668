/*
 * Keeps the settings and native handle for a serial port, with -1 marking a closed handle. The
 * baud rate can be changed only while the port is closed and only to a fixed list of standard
 * rates. The timeout setters store the new value and pass both timeouts to SetTimeout when it
 * changes. Close releases the handle once and marks it closed, and Dispose calls Close.
 */
using System;
using System.Runtime.InteropServices;
using Galrotro.LogEngine;

namespace Galrotro.Base.Win32
{
	public partial class Win32SerialPort : System.IDisposable
	{
		/// <summary>
		/// Holds -1 while no port is open; BaudRate and Close compare against that value.
		/// </summary>
		private unsafe void* m_hSerial;

		private uint m_BaudRate;
		private int m_ReadTimeout;
		private int m_WriteTimeout;
		private string m_NewLine;
		public bool DtrEnable;
		public string PortName;

        /// <summary>
		/// CLI Close method.
		/// </summary>
		public unsafe void Close()
		{
			void* handle = this.m_hSerial;
			if (handle != (void*)(-1))
			{
				NativeMethods.CloseHandle(handle);
				this.m_hSerial = (void*)(-1);
			}
		}


		/// <summary>
		/// CLI constructor.
		/// </summary>
		public unsafe Win32SerialPort()
		{
			this.m_hSerial = (void*)(-1);
			// 0x1C200 is 115200, the default rate.
			this.m_BaudRate = 0x1C200;
			this.m_ReadTimeout = 0;
			this.m_WriteTimeout = 0;
			this.m_NewLine = "\r\n";
			this.DtrEnable = false;
		}


		/// <summary>
		/// CLI property setter.
		/// </summary>
		public unsafe int BaudRate
		{
			set
			{
				// Changing the rate while the handle is open throws, so the rate must be set
				// before opening.
				if (this.m_hSerial != (void*)(-1))
				{
					throw new System.Exception();
				}

				switch (value)
				{
					case 110:
					case 300:
					case 600:
					case 1200:
					case 2400:
					case 4800:
					case 9600:
					case 14400:
					case 19200:
					case 38400:
					case 57600:
					case 115200:
					case 128000:
					case 256000:
						this.m_BaudRate = (uint)value;
						break;
					// Any rate not in the list, such as 250000, throws ArgumentOutOfRangeException
					// and keeps the previous rate.
					default:
						throw new System.ArgumentOutOfRangeException();
				}
			}
		}


		/// <summary>
		/// CLI property setter.
		/// </summary>
		public string NewLine
		{
			set
			{
				// A null value is stored as an empty string.
				if (value == null)
				{
					this.m_NewLine = System.String.Empty;
				}
				else
				{
					this.m_NewLine = value;
				}
			}
		}


		/// <summary>
		/// CLI property getter virtual.
		/// </summary>
		public virtual int ReadTimeout
		{
			get
			{
				return this.m_ReadTimeout;
			}
			set
			{
                // Assigning the current value does nothing, so SetTimeout runs only for real
                // changes; the field is updated before the call.
                if (this.m_ReadTimeout != value)
                {
                    this.m_ReadTimeout = value;
                    SetTimeout(value, this.m_WriteTimeout);
                }
			}
		}


		/// <summary>
		/// CLI property getter virtual.
		/// </summary>
		public virtual int WriteTimeout
		{
			get
			{
				return this.m_WriteTimeout;
			}
			set
			{
                if (this.m_WriteTimeout != value)
                {
                    this.m_WriteTimeout = value;
                    SetTimeout(this.m_ReadTimeout, value);
                }
			}
		}


        /// <summary>
        /// CLI Disposing method.
        /// </summary>      
	    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	    {
		    // Dispose(false) releases nothing; only the disposing path closes the handle.
		    if (disposing)
		    {
			    Close();
		    }
	    }

        /// <summary>
        /// CLI Disposing method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
	}
}
