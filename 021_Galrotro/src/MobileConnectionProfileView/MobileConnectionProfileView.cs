/*
 * Adjusts a connection-profile form for products flagged UseMbb. Execute walks every control under
 * the form passed in, disables the IP settings group and security tab, and hides and disables the
 * authentication checkbox, matching controls by Name. Initialize only traces Parameter. Execute
 * reports failure by returning the caught exception instead of throwing, and returns null
 * otherwise, including when UseMbb is false.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using Galrotro.LogEngine;
using Galrotro.Data;
namespace MobileConnectionProfileView
{
	public class MobileConnectionProfileView:IPlugin
	{
		private string parameter;

		public MobileConnectionProfileView()
		{
			Tracer tracer=new Tracer("MobileConnectionProfileView");
			try
			{
			}
			catch(Exception e)
			{
				tracer.WriteErrorLine(e);
			}
			finally
			{
				tracer.Dispose();
			}
		}
		#region IPlugin Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~MobileConnectionProfileView()
		{
			Dispose(false);
		}
		protected void Dispose(bool disposing)
		{
			if(disposing)
			{
			}
		}

		public void Initialize()
		{
			Tracer tracer=new Tracer();
			try
			{
				tracer.WriteTraceLine(this.Parameter);
			}
			catch (Exception e)
			{
				tracer.WriteErrorLine(e);
			}
			finally
			{
				tracer.Dispose();
			}
		}

		public string Name
		{
			get
			{
				return "MobileConnectionProfileView";
			}
		}

		public string Parameter
		{
			get
			{
				return parameter;
				
			}
			set
			{
				parameter=value;
			}
		}

		public object Execute(object param)
		{
			Tracer tracer=new Tracer(param);
			try
			{
				if(EnvironmentData.GetInstance().Product.UseMbb)
                {
					// If param is not a Form, this cast throws and the exception is returned
					// below, so no control is changed.
					Form frm=(Form)param;
                    Control []ctrlArr=this.GetChildControls((Control)param);
                    for(int i=0;i<ctrlArr.Length;i++)
                    {
                        Control ctrl=ctrlArr[i];
                        // Each control is checked against all three names with no break, so every
                        // control sharing one of these names is changed.
                        if(ctrl.Name=="groupBoxIpSettings")
                        {
                            tracer.WriteTraceLine("groupBoxIpSettings");
							ctrl.Enabled=false;
                        }
                        if(ctrl.Name=="chkBoxReqAuthentDetails")
                        {
                            tracer.WriteTraceLine("chkBoxReqAuthentDetails");
                            ctrl.Visible=false;
							ctrl.Enabled=false;
                        }
                        if(ctrl.Name=="tabPageSecurity")
                        {
                            tracer.WriteTraceLine("tabPageSecurity");

							ctrl.Enabled=false;
                        }
					}
				}
				return null;
			}
			catch(Exception e)
			{
				tracer.WriteErrorLine(e);
				return e;
			}
			finally
			{
				tracer.Dispose();
			}
        }

        /// <summary>
        /// Builds a pre-order list: the control itself first, then each child's subtree in Controls
        /// order, so the root form is also in the result.
        /// </summary>
        private Control[] GetChildControls(Control ctrl)
        {
            ArrayList ctrlList = new ArrayList();
            ctrlList.Add(ctrl); //Add own ctrl
            foreach (Control subCtrl in ctrl.Controls)
            {
                ctrlList.AddRange(GetChildControls(subCtrl));

            }

            return (Control[])ctrlList.ToArray(typeof(Control));
        }


		#endregion
	}
}
