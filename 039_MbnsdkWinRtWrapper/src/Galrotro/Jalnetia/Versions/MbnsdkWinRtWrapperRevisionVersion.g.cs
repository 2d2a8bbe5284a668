namespace Galrotro.Jalnetia.Versions
{
    internal class MbnsdkWinRtWrapperRevisionVersion
    {
        internal const string Version = "52549";
    }
}
