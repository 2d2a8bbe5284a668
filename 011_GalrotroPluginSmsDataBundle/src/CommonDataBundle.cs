using System;
using System.Collections;
using System.Windows.Forms;
using Galrotro.Base.Contracts;

namespace Galrotro.Plugin.SmsDataBundle
{
   /// <summary>
   /// Base for the country forms. Plugin.Execute sets Number, Message, Plugin and Simu before
   /// ShowDialog, so none of them is set during construction.
   /// </summary>
   public class CommonDataBundle : Form
   {
      /// <summary>
      /// Telephone number to send SMS to.
      /// </summary>
      public String Number { get; set; }

      /// <summary>
      /// SMS message content.
      /// </summary>
      public String Message { get; set; }

      /// <summary>
      /// Access to Plugin.
      /// </summary>
      public IL0Plugin Plugin { get; set; }

      /// <summary>
      /// Access to simulation class.
      /// </summary>
      public Simulation Simu { get; set; }

      /// <summary>
      /// Form title.
      /// </summary>
      public String Title
      {
         get { return "Select once-off data bundle"; }
      }

      /// <summary>
      /// Send SMS error message.
      /// </summary>
      public String ErrorMessage
      {
         get
         {
            // Ends with a "Support information:" label so that support details can follow it.
            return "Data bundle could not be processed properly. \r\n"
                   + "If this error persists, please contact Support at your mobile network operator.\r\n"
                   + "\r\n"
                   + "Support information:";
         }
      }

      /// <summary>
      /// Timeout error message.
      /// </summary>
      public String TimeoutMessage
      {
         get
         {
            return "Data bundle could not be processed properly.\n\nPlease try entering your code again in a few minutes.\n\nIf this error persists, please contact Support at your mobile network operator.";
         }
      }

      /// <summary>
      /// Hyperlink
      /// </summary>
      public String Link
      {
         get
         {
            return
               "http://www.operator-za.example/portal/data-bundles";
         }
      }

      /// <summary>
      /// Common timeout in seconds.
      /// </summary>
      public Int32 Timeout
      {
         // Seconds. A derived form may use its own limit instead, as frmDataBundleIE does with
         // TIMEOUT.
         get { return 60; }
      }

      /// <summary>
      /// SMS received OK pattern.
      /// </summary>
      public String OkPattern
      {
         get { return "transaction successful"; }
      }

      /// <summary>
      /// SMS received error pattern.
      /// </summary>
      public String ErrorPattern
      {
         get { return "error occured"; }
      }

      /// <summary>
      /// Collect all controls.
      /// </summary>
      /// <param name="ctrl">Calling control.</param>
      /// <returns>List of controls.</returns>
      internal static Control[] GetChildControls(Control ctrl)
      {
         // Depth first with the control itself first. For example, a form holding a panel with a
         // button gives [form, panel, button].
         var controlCollection = new ArrayList { ctrl };

         foreach (Control c in ctrl.Controls)
         {
            controlCollection.AddRange(GetChildControls(c));
         }

         return (Control[])controlCollection.ToArray(typeof(Control));
      }
   }
}
