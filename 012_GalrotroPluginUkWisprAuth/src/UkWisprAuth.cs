using System;
using System.Text;

using Galrotro.Base.Contracts;
using System.Runtime.InteropServices;

namespace Galrotro.Plugin.UkWisprAuth
{
    public class UkWisprAuth : IL0Plugin
    {
        ~UkWisprAuth()
        {
            Dispose(false);
        }

        public string Name
        {
            get { return "UkWisprAuth"; }
        }


        /// <summary>
        /// Both builders are marshalled as ANSI character buffers.
        /// </summary>
        [DllImport("UkWisprAuth.dll", EntryPoint = "GenPassword", CharSet = CharSet.Ansi)]
        private static extern int GenPassword(StringBuilder imsi, StringBuilder result);


        public string Parameter
        {
            get;
            set;
        }

        public void Initialize()
        {
        }

        public object Execute(object param)
        {
            // Expects a StringBuilder array: IMSI first, then an output buffer whose Capacity must
            // fit the password. A wrong type or shorter array throws.
            StringBuilder[] para = (StringBuilder[])param;
            int resultCode = GenPassword(para[0], para[1]);
            return resultCode;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
        }
    }
}
