/*
 * Remaining attempt counters for PIN1, PUK1, PIN2 and PUK2, all signed ints, plus Reserved1.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public struct WanPinStatus
    {
        public int Pin1AttemptsRemaining;
        public int Puk1AttemptsRemaining;
        public int Pin2AttemptsRemaining;
        public int Puk2AttemptsRemaining;
        public int Reserved1;
    }
}
