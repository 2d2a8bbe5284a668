// Stand-in for the Windows Runtime metadata (Windows.winmd), namespace Windows.Foundation:
// declarations only of the asynchronous-operation interfaces that the Windows.Devices.Sms and
// Windows.Networking.NetworkOperators stand-ins return and that 039 (MbnsdkWinRtWrapper) awaits.
// There is no Windows Runtime under Mono: nothing here is ever created.
namespace Windows.Foundation
{
    /// <summary>
    /// An asynchronous action without a result.
    /// </summary>
    public interface IAsyncAction
    {
    }

    /// <summary>
    /// An asynchronous operation with a result.
    /// </summary>
    /// <typeparam name="TResult">The type of the result.</typeparam>
    public interface IAsyncOperation<TResult>
    {
    }

    /// <summary>
    /// An asynchronous operation with a result and progress reports.
    /// </summary>
    /// <typeparam name="TResult">The type of the result.</typeparam>
    /// <typeparam name="TProgress">The type of the progress reports.</typeparam>
    public interface IAsyncOperationWithProgress<TResult, TProgress>
    {
    }
}
