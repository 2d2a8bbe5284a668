/*
 * Represents one received SMS, or a multi-part EMS message whose parts are gathered in a cluster
 * array. Setting PduData decodes the PDU through PduDecoder and fills text, sender, timestamps and
 * the EMS part number, count and cluster id. Once parts are attached with SetEmsCluster or
 * GetEmsCluster(size), several getters answer from the parts instead of the own fields: text and
 * PDU data are joined, and sender and timestamp come from the first part.
 */
namespace Galrotro.DeviceAccess.Internals
{
   using System;
   using System.Text;
   using Galrotro.LogEngine;

   internal class SmsGenericIn : ISmsGenericIn, ISmsGeneric
   {
      private bool m_SmsDelivered;

      private SmsGenericStatus m_SmsSMSStatus;
      private DateTime m_SmsTPServiceCentreTimeStamp;
      private Guid m_SmsSmsGuid;
      private uint m_SmsDeviceIndex;
      private string m_SmsMessageText = string.Empty;
      private string m_SmsPduData = string.Empty;
      private string m_SmsSenderNumber = string.Empty;
      private string m_SmsSMSCNumber = string.Empty;

      // EMS variabels
      private int m_ems_count;

      private int m_ems_index;
      private string m_ems_clusterID = string.Empty;
      private ISmsGenericIn[] m_EMSCluster;

      /// <summary>
      /// Every new message starts as New and gets a fresh Guid to tell it apart.
      /// </summary>
      internal SmsGenericIn()
      {
         this.Status = SmsGenericStatus.New;
         this.Guid = System.Guid.NewGuid();
      }

      public string PduData
      {
         get
         {
            // With a cluster, the own PDU is not returned on its own; the parts' PDU strings are
            // joined in array order.
            if (this.m_EMSCluster != null)
            {
               StringBuilder sb = new StringBuilder();
               foreach (ISmsGenericIn sg in this.m_EMSCluster)
               {
                  sb.Append(sg.PduData);
               }

               return sb.ToString();
            }

            return this.m_SmsPduData;
         }

         internal set
         {
            this.m_SmsPduData = value;
            this.PduDecode();
         }
      }

      public DateTime TpServiceCentreTimeStamp
      {
         get
         {
            if (this.m_EMSCluster != null)
            {
               return this.m_EMSCluster[0].TpServiceCentreTimeStamp;
            }

            return this.m_SmsTPServiceCentreTimeStamp;
         }

         internal set
         {
            this.m_SmsTPServiceCentreTimeStamp = value;
         }
      }

      public bool Delivered
      {
         get
         {
            return this.m_SmsDelivered;
         }

         set
         {
            this.m_SmsDelivered = value;
         }
      }

      public Guid Guid
      {
         get
         {
            return this.m_SmsSmsGuid;
         }

         private set
         {
            this.m_SmsSmsGuid = value;
         }
      }

      public uint DeviceIndex
      {
         get
         {
            return this.m_SmsDeviceIndex;
         }

         internal set
         {
            this.m_SmsDeviceIndex = value;
         }
      }

      public string MessageText
      {
         get
         {
            if (this.m_EMSCluster != null)
            {
               StringBuilder mt = new StringBuilder();
               foreach (ISmsGeneric sg in this.m_EMSCluster)
               {
                  mt.Append(sg.MessageText);
               }

               // The joined text of all parts is also cached in the own field, so the value from
               // the last read remains if the cluster is later set to null.
               this.m_SmsMessageText = mt.ToString();
            }

            return this.m_SmsMessageText;
         }

         internal set
         {
            this.m_SmsMessageText = value;
         }
      }

      public string SenderNumber
      {
         get
         {
            if (this.m_EMSCluster != null)
            {
               return this.m_EMSCluster[0].SenderNumber;
            }

            return this.m_SmsSenderNumber;
         }

         internal set
         {
            this.m_SmsSenderNumber = value;
         }
      }

      public string SmscNumber
      {
         get
         {
            return this.m_SmsSMSCNumber;
         }

         internal set
         {
            this.m_SmsSMSCNumber = value;
         }
      }

      public SmsGenericStatus Status
      {
         get
         {
            SmsGenericStatus smsstatus;
            if (this.m_EMSCluster != null)
            {
               // A cluster counts as New while any part is still New; otherwise the first part's
               // status stands for the whole message, so if only the third of three parts is New
               // the message is New.
               foreach (ISmsGenericIn sg in this.m_EMSCluster)
               {
                  if (sg.Status == SmsGenericStatus.New)
                  {
                     smsstatus = SmsGenericStatus.New;
                     return smsstatus;
                  }
               }

               return this.m_EMSCluster[0].Status;
            }

            return this.m_SmsSMSStatus;
         }

         internal set
         {
            this.m_SmsSMSStatus = value;
         }
      }

      internal int EmsIndex
      {
         get
         {
            return this.m_ems_index;
         }
      }

      internal int EmsCount
      {
         get
         {
            return this.m_ems_count;
         }
      }

      internal string EmsClusterId
      {
         get
         {
            return this.m_ems_clusterID;
         }
      }

      internal ISmsGenericIn[] GetEmsCluster()
      {
         // A single message, or one with an empty cluster, is returned as a one-element array
         // holding itself, so callers can treat every message as a cluster.
         if (this.m_EMSCluster == null || this.m_EMSCluster.Length == 0)
         {
            ISmsGenericIn[] smsin = new ISmsGenericIn[1];
            smsin[0] = this;
            return smsin;
         }

         return this.m_EMSCluster;
      }

      internal ISmsGenericIn[] GetEmsCluster(int size)
      {
         if (this.m_EMSCluster == null)
         {
            // Array.Resize on a null array creates a new array of the given size with all entries
            // null; an existing cluster is returned unchanged whatever size is asked.
            Array.Resize<ISmsGenericIn>(ref this.m_EMSCluster, size);
         }

         return this.m_EMSCluster;
      }

      internal void SetEmsCluster(ISmsGenericIn[] emsCluster)
      {
         this.m_EMSCluster = emsCluster;
      }

      internal int[] GetDeviceIndexes()
      {
         // Device indexes come in cluster order, one per part, or just this message's own index
         // when it has no cluster.
         int[] intClusterIndex = new int[this.GetEmsCluster().Length];

         for (int i = 0; i < this.GetEmsCluster().Length; i++)
         {
            intClusterIndex[i] = (int)((ISmsGenericIn)this.GetEmsCluster().GetValue(i)).DeviceIndex;
         }

         return intClusterIndex;
      }

      private void PduDecode()
      {
         PduDecoder.SmsBaseInfo result = PduDecoder.Decode(this.m_SmsPduData);
         this.MessageText = result.Text;
         this.SenderNumber = result.SourceNumber;
         this.TpServiceCentreTimeStamp = result.ReceivedDate;
         this.SmscNumber = result.ServiceCenterNumber;
         // Part number, count and cluster id are taken over only for EMS parts; a plain SMS keeps
         // its earlier values, initially 0, 0 and an empty cluster id.
         if (result.Type == SmsGenericType.EmsReceived)
         {
            this.m_ems_count = result.EmsTotalParts;
            this.m_ems_index = result.EmsCurrentPart;
            this.m_ems_clusterID = result.EmsClusterId;
         }
      }
   }
}
