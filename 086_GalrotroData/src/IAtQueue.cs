/*
 * Contract for opening, reading and closing a string queue named by a caller-chosen id.
 */
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    [ComVisible(false)]
    public interface IAtQueue
    {
        void CreateAtQueue(string id);
        string[] ReadAtQueue(string id);
        void CloseAtQueue(string id);
    }
}
