using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace MbnsdkWin32Helper
{
    /// <summary>
    /// The native half of the serial port: opening the port, its timeouts and the line I/O, on the
    /// kernel32 communication functions.
    /// </summary>
    public partial class Win32SerialPort
    {
        /// <summary>
        /// Opens PortName with the baud rate and DTR state set before, 8 data bits, no parity and
        /// one stop bit, and applies the current read and write timeouts. Throws IOException when
        /// the port can't be opened or set up.
        /// </summary>
        public void Open()
        {
            IntPtr hSerial = Module1.CreateFileW(@"\\.\" + this.PortName, Module1.GENERIC_READ | Module1.GENERIC_WRITE, 0, IntPtr.Zero, Module1.OPEN_EXISTING, 0, IntPtr.Zero);
            if (hSerial == new IntPtr(-1))
            {
                throw NewIOException(this.PortName);
            }

            Module1.DCB dcb = new Module1.DCB();
            dcb.DCBlength = (uint)Marshal.SizeOf(typeof(Module1.DCB));
            if (!Module1.GetCommState(hSerial, ref dcb))
            {
                IOException e = NewIOException(this.PortName);
                Module1.CloseHandle(hSerial);
                throw e;
            }

            dcb.BaudRate = (uint)this.m_BaudRate;
            dcb.ByteSize = 8;
            dcb.Parity = 0;
            dcb.StopBits = 0;
            // fBinary (bit 0) is always set; fDtrControl (bits 4-5) is DTR_CONTROL_ENABLE or
            // DTR_CONTROL_DISABLE.
            dcb.Flags = 0x1u | (this.DtrEnable ? 0x10u : 0x0u);
            if (!Module1.SetCommState(hSerial, ref dcb))
            {
                IOException e = NewIOException(this.PortName);
                Module1.CloseHandle(hSerial);
                throw e;
            }

            this.m_hSerial = hSerial;
            this.SetTimeout(this.m_ReadTimeout, this.m_WriteTimeout);
        }

        /// <summary>
        /// Reads up to NewLine and returns the text before it. Throws TimeoutException when no
        /// character arrives within ReadTimeout, IOException when reading fails.
        /// </summary>
        public string ReadLine()
        {
            StringBuilder line = new StringBuilder();
            byte[] buffer = new byte[1];
            while (true)
            {
                uint read;
                if (!Module1.ReadFile(this.m_hSerial, buffer, 1, out read, IntPtr.Zero))
                {
                    throw NewIOException(this.PortName);
                }

                if (read == 0)
                {
                    throw new TimeoutException();
                }

                line.Append((char)buffer[0]);
                if (line.Length >= this.m_NewLine.Length && line.ToString().EndsWith(this.m_NewLine, StringComparison.Ordinal))
                {
                    line.Length -= this.m_NewLine.Length;
                    return line.ToString();
                }
            }
        }

        /// <summary>
        /// Writes the text followed by NewLine. Throws TimeoutException when not all of it is written
        /// within WriteTimeout, IOException when writing fails.
        /// </summary>
        public void WriteLine(string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text + this.m_NewLine);
            uint written;
            if (!Module1.WriteFile(this.m_hSerial, data, (uint)data.Length, out written, IntPtr.Zero))
            {
                throw NewIOException(this.PortName);
            }

            if (written < data.Length)
            {
                throw new TimeoutException();
            }
        }

        /// <summary>
        /// Applies the total read and write timeouts in milliseconds to an open port; on a closed
        /// port Open applies them later.
        /// </summary>
        private void SetTimeout(int readTimeout, int writeTimeout)
        {
            if (this.m_hSerial == new IntPtr(-1))
            {
                return;
            }

            Module1.COMMTIMEOUTS timeouts = new Module1.COMMTIMEOUTS();
            timeouts.ReadTotalTimeoutConstant = (uint)readTimeout;
            timeouts.WriteTotalTimeoutConstant = (uint)writeTimeout;
            if (!Module1.SetCommTimeouts(this.m_hSerial, ref timeouts))
            {
                throw NewIOException(this.PortName);
            }
        }

        private static IOException NewIOException(string portName)
        {
            Win32Exception error = new Win32Exception(Marshal.GetLastWin32Error());
            return new IOException(portName + ": " + error.Message, error.NativeErrorCode);
        }
    }
}
