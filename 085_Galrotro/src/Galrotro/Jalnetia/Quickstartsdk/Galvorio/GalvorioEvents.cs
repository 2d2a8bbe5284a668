/*
 * Maps an XML "response" of event items onto internal news events. NewEventResponse deserializes
 * the items array, and Convert walks it in order, turning NewsType "1001" into NewSmsArrived and
 * "2001" into UssdResponseArrived. Items with any other code, including a null one, are dropped,
 * so the result can be shorter than the array.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    [XmlRoot(ElementName = "response")]
    public class NewEventResponse
    {
        [XmlArray]
        public item[] items { get; set; }

        public List<Internal.QsNewsEvent> Convert()
        {
            List<Internal.QsNewsEvent> result = new List<Internal.QsNewsEvent>();
            // A reply without items leaves the array null and the result stays empty.
            for (int i = 0; items != null && i < items.Length; i++)
            {
                switch (items[i].NewsType)
                {
                    case "1001":
                        result.Add(Internal.QsNewsEvent.NewSmsArrived);
                        break;
                    case "2001":
                        result.Add(Internal.QsNewsEvent.UssdResponseArrived);
                        break;
                    default:
                        break;
                }
            }
            return result;
        }
    }

    public class NewEvents
    {
        private GalvorioEventType[] events { get; set; }
    }
}
