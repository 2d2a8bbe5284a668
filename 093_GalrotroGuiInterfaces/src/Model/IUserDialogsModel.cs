/*
 * Holds a settable main Form and opens user dialogs, such as prepaid top-up built from voucher
 * data.
 */
using System.Windows.Forms;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.Model
{
    public interface IUserDialogsModel
    {
        Form MainForm { get; set; }

        void ShowPrepaidTopUp(IVoucherData voucherData);

        void RoamI13y(bool roam);
    }
}
