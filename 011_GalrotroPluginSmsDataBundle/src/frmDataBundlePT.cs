namespace Galrotro.Plugin.SmsDataBundle
{
   /// <summary>
   /// The dialog Plugin opens for Portugal (26801), which the tree lacks: it is the Irish dialog (the add-on
   /// choice, the purchase SMS to Number with Message's %PARAM% replaced, the wait for the operator's answer).
   /// </summary>
   public class frmDataBundlePT : frmDataBundleIE
   {
   }
}
