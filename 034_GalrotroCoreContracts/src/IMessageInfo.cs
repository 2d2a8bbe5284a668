/*
 * Message box request: caption, editable text, icon index, show flag and answer slot.
 */
namespace Galrotro.Core.Contracts
{
    public interface IMessageInfo
    {
        string Caption { get; }

        string MsgText { get; set; }

        int IconIdx { get; }

        bool ShowMsg { get; }

        IAnswer Answer { get; }
    }
}
