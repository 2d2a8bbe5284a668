using System;

namespace Galrotro.Mondrian
{
    /// <summary>
    /// Mondrian接口进度事件时传递数据的方法。
    /// </summary>
    public class MondrianMessage : EventArgs
    {
        /// <summary>
        /// Mondrian接口进度事件时传递数据的构造方法
        /// </summary>
        /// <param name="s">传递数据</param>
        public MondrianMessage(string s)
        {
            // The string is stored as given, and null is allowed.
            _s = s;
        }
        String _s;
        /// <summary>
        /// 获取传递数据
        /// </summary>
        public String Message
        {
            // Read-only, so handlers cannot change the data passed to them.
            get { return _s; }
        }
    }
}
