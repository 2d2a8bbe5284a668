/*
 * Wraps a serial port held as a raw Win32 handle, where -1 (INVALID_HANDLE_VALUE) means no port is
 * open. Settings such as baud rate, line ending and timeouts are kept in fields. The baud rate can
 * change only while the handle is -1, and each timeout change passes both timeouts to SetTimeout.
 * Close and Dispose release the handle and set it back to -1.
 */
using System;
using System.Runtime.InteropServices;

namespace MbnsdkWin32Helper
{
    public partial class Win32SerialPort : IDisposable
    {
        private IntPtr m_hSerial;
        private int m_BaudRate;
        private int m_ReadTimeout;
        private int m_WriteTimeout;
        private string m_NewLine;

        public Win32SerialPort()
        {
            // Starting at -1 makes the checks in Close and BaudRate treat a new object as not
            // open.
            this.m_hSerial = new IntPtr(-1);
            // 0x1c200 is 115200, one of the rates the BaudRate setter accepts.
            this.m_BaudRate = 0x1c200;
            this.m_ReadTimeout = 0;
            this.m_WriteTimeout = 0;
            this.m_NewLine = "\r\n";
            this.DtrEnable = false;
        }

        public void Close()
        {
            IntPtr hSerial = this.m_hSerial;
            // Skipping a -1 handle lets Close be called again without a second CloseHandle call,
            // and the reset below returns the object to the closed state.
            if (hSerial != new IntPtr(-1))
            {
                Module1.CloseHandle(hSerial);
                this.m_hSerial = new IntPtr(-1);
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // When disposing is false, nothing is released.
            if (disposing)
            {
                this.Close();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public int BaudRate
        {
            set
            {
                // Setting the rate while a handle is open throws, so the rate must be set before
                // the port is opened.
                if (this.m_hSerial != new IntPtr(-1))
                {
                    throw new Exception();
                }
                // Only the listed rates are stored. Any other value, such as 100000, throws
                // ArgumentOutOfRangeException and keeps the old rate.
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
                        this.m_BaudRate = value;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string NewLine
        {
            set
            {
                // A null value is stored as an empty string, so m_NewLine is never null.
                if (value == null)
                {
                    this.m_NewLine = string.Empty;
                }
                else
                {
                    this.m_NewLine = value;
                }
            }
        }

        public virtual int ReadTimeout
        {
            get
            {
                return this.m_ReadTimeout;
            }
            set
            {
                // SetTimeout runs only when the value changes, and it gets both timeouts, with the
                // stored write timeout as the second.
                if (this.m_ReadTimeout != value)
                {
                    this.m_ReadTimeout = value;
                    this.SetTimeout(value, this.m_WriteTimeout);
                }
            }
        }

        public virtual int WriteTimeout
        {
            get
            {
                return this.m_WriteTimeout;
            }
            set
            {
                // Like ReadTimeout, an unchanged value skips SetTimeout, and the stored read
                // timeout is passed with the new write timeout.
                if (this.m_WriteTimeout != value)
                {
                    this.m_WriteTimeout = value;
                    this.SetTimeout(this.m_ReadTimeout, value);
                }
            }
        }

        public string PortName;
        public bool DtrEnable;
    }
}
