/*
 * SMS class flags, one bit for each class 0–3; None is zero.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum WanSmsClass
    {
        Class3 = 8,
        Class2 = 4,
        Class1 = 2,
        Class0 = 1,
        None = 0
    }
}
