using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galrotro.ConflictingApplicationsManager
{
    /// <summary>
    /// One conflicting application in the ConflictingApplications XML: where it applies (OEM, OS),
    /// which connection it conflicts with, how it is shut down and restarted, and its components.
    /// </summary>
    public sealed class ConflictingApplication
    {
        #region Types

        private enum TypeEnum
        {
            None = 0,
            Wlan = 1,
            Mobile = 2,
            MobileWlan = 3,
        }

        private enum OrderEnum
        {
            None = 0,
            Normal = 1,
            Ordered = 2,
            Special = 3,
        }

        #endregion

        private ushort id;
        private string guiName;
        private string oem;
        private string os;
        private TypeEnum type;
        private OrderEnum shutdown;
        private OrderEnum restart;
        private List<Component> content;

        private const string String_Wlan = @"Wlan";
        private const string String_Mobile = @"Mobile";
        private const string String_MobileWlan = @"MobileWlan";
        private const string String_Normal = @"Normal";
        private const string String_Ordered = @"Ordered";
        private const string String_Special = @"Special";

        public ConflictingApplication()
        {
            id = 0;
            guiName = null;
            oem = null;
            os = null;
            type = TypeEnum.None;
            shutdown = OrderEnum.None;
            restart = OrderEnum.None;
            content = new List<Component>();
        }

        public ushort Id
        {
            get { return id; }
            set { id = value; }
        }

        public string GuiName
        {
            get { return guiName; }
            set { guiName = value; }
        }

        [XmlElement(ElementName = "OEM")]
        public string Oem
        {
            get { return oem; }
            set { oem = value; }
        }

        [XmlElement(ElementName = "OS")]
        public string Os
        {
            get { return os; }
            set { os = value; }
        }

        /// <summary>
        /// Unknown text or a missing element maps to None, and None writes back as null (no Type
        /// element).
        /// </summary>
        [XmlElement(ElementName = "Type")]
        public string TypeString
        {
            get
            {
                switch (type)
                {
                    case TypeEnum.Wlan: return String_Wlan;
                    case TypeEnum.Mobile: return String_Mobile;
                    case TypeEnum.MobileWlan: return String_MobileWlan;
                }

                return null;
            }
            set
            {
                switch (value)
                {
                    case String_Wlan:
                        type = TypeEnum.Wlan;
                        return;
                    case String_Mobile:
                        type = TypeEnum.Mobile;
                        return;
                    case String_MobileWlan:
                        type = TypeEnum.MobileWlan;
                        return;
                }

                type = TypeEnum.None;
            }
        }

        [XmlElement(ElementName = "Shutdown")]
        public string ShutdownString
        {
            get { return OrderToString(shutdown); }
            set { shutdown = StringToOrder(value); }
        }

        [XmlElement(ElementName = "Restart")]
        public string RestartString
        {
            get { return OrderToString(restart); }
            set { restart = StringToOrder(value); }
        }

        /// <summary>
        /// Gets or sets the content (Component elements).
        /// </summary>
        [XmlElement(ElementName = "Component", IsNullable = false)]
        public List<Component> Content
        {
            get { return content; }
            set { content = value; }
        }

        /// <summary>
        /// None returns null so the element is left out when written.
        /// </summary>
        private static string OrderToString(OrderEnum order)
        {
            switch (order)
            {
                case OrderEnum.Normal: return String_Normal;
                case OrderEnum.Ordered: return String_Ordered;
                case OrderEnum.Special: return String_Special;
            }

            return null;
        }

        private static OrderEnum StringToOrder(string value)
        {
            switch (value)
            {
                case String_Normal: return OrderEnum.Normal;
                case String_Ordered: return OrderEnum.Ordered;
                case String_Special: return OrderEnum.Special;
            }

            return OrderEnum.None;
        }
    }
}
