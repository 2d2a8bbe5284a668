/*
 * Keeps device templates in an ordered list keyed by id prefixes, so a lookup id such as "7225"
 * can be served by a template stored under "722" or, failing that, "7". The public add method
 * validates the template and sets id, reference and special on what Clone returns. It then hands
 * that object to the private add, which places longer keys ahead of shorter keys they extend and
 * merges entries that share a key. Entries under one key are either merged into one template
 * holding only their common attributes or kept side by side in a list. Lookup walks the list from
 * the front and returns a clone of the first template whose class and service fit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Galrotro.Base.Internals.DeviceLookupTable
{
    /// <summary>
    /// This is a special implementation of a list supporting multiple entries with the same key:
    /// The key can be the beginning of the real key, e.g. key="7" is a substring of "722". "7" and "722" can both be added.
    /// AddElement() will find the most suitable place for the new element and insert it without reordering the existing elements.
    /// GetElement() will return the first compatible element with the longest matching key.
    /// </summary>
    internal class SubstringDeviceInstanceInfoDatabase : DeviceInstanceInfoDatabase
    {
        /// <summary>
        /// Each value is either one DeviceInstanceInfo or a List&lt;DeviceInstanceInfo&gt; of
        /// same-key templates that could not be merged, and both GetElement and MergeElements
        /// handle both shapes. AddElement keeps every key ahead of each shorter key that is its
        /// prefix, which is what lets GetElement stop at its first match.
        /// </summary>
        private readonly List<KeyValuePair<string, object>> database;

        /// <summary>
        /// This method is not supported by this class.
        /// </summary>
        internal override void AddElement(DeviceInstanceInfo template, string id)
        {
            // Only the overload with reference and special adds entries; this one logs and leaves
            // the database unchanged.
            DeviceLookupTableHandler.LogMessage(TraceLevel.Error, "AddElement: this function is not allowed");
        }

        /// <summary>
        /// Rejects a null template, a null id and a null or empty reference; special may be null.
        /// An empty id passes the check and becomes a key that is a prefix of every lookup id.
        /// </summary>
        internal override void AddElement(DeviceInstanceInfo template, string id, string reference, string special)
        {
            if (template == null)
            {
                DeviceLookupTableHandler.LogMessage(TraceLevel.Error, "AddElement: template is null");
                return;
            }
            if (id == null)
            {
                DeviceLookupTableHandler.LogMessage(TraceLevel.Error, "AddElement: ID is null");
                return;
            }
            if (string.IsNullOrEmpty(reference))
            {
                DeviceLookupTableHandler.LogMessage(TraceLevel.Error, "AddElement: reference is null or empty");
                return;
            }
            // Id, reference and special are set on the object Clone returns, and that object, not
            // template, is what gets stored; a null result is logged and nothing is added.
            DeviceInstanceInfo clonedElement = template.Clone();
            if (clonedElement == null)
            {
                DeviceLookupTableHandler.LogMessage(TraceLevel.Error, "AddElement: cloned element is null");
                return;
            }
            clonedElement.Id = id;
            clonedElement.Reference = reference;
            clonedElement.Special = special;
            // The id doubles as the lookup key; the private overload also rejects a template
            // without a class.
            AddElement(id, clonedElement);
        }

        /// <summary>
        /// Returns the first template, in list order, whose key is a case-insensitive prefix of id
        /// and whose class and service fit. Because longer keys come first, id "7225" is answered
        /// from "722" before "7", and falls back to "7" only when nothing under "722" fits. Returns
        /// null when nothing fits or an argument is null or empty.
        /// </summary>
        internal override DeviceInstanceInfo GetElement(string id, string instanceClass, string instanceService)
        {
            if (string.IsNullOrEmpty(id))
            {
                DeviceLookupTableHandler.LogMessage(TraceLevel.Error, "GetElement: ID is null or empty");
                return null;
            }
            if (string.IsNullOrEmpty(instanceClass))
            {
                DeviceLookupTableHandler.LogMessage(TraceLevel.Error, "GetElement: class is null or empty");
                return null;
            }
            if (string.IsNullOrEmpty(instanceService))
            {
                DeviceLookupTableHandler.LogMessage(TraceLevel.Error, "GetElement: service is null or empty");
                return null;
            }
            foreach (KeyValuePair<string, object> currentItem in database)
            {
                string key = currentItem.Key;
                if (!id.StartsWith(key, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                object currentValue = currentItem.Value;
                DeviceInstanceInfo currentTemplate = currentValue as DeviceInstanceInfo;
                if (currentTemplate != null)
                {
                    // A single template that does not fit does not end the search; shorter keys
                    // further down are still tried.
                    DeviceInstanceInfo clonedElement = GetClonedElement(currentTemplate, instanceClass, instanceService);
                    if (clonedElement == null)
                    {
                        continue;
                    }
                    return clonedElement;
                }
                List<DeviceInstanceInfo> currentTemplateList = currentValue as List<DeviceInstanceInfo>;
                // Within one key the list order decides: a template with a service is placed ahead
                // of service-less templates of the same class, so the service-specific one is
                // found first.
                foreach (DeviceInstanceInfo currentTemplateFromList in currentTemplateList)
                {
                    DeviceInstanceInfo clonedElement = GetClonedElement(currentTemplateFromList, instanceClass, instanceService);
                    if (clonedElement != null)
                    {
                        return clonedElement;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// An equal key (ignoring case) merges into that entry in place; otherwise the entry goes
        /// before the first existing key that is a prefix of the new one, or at the end if none is.
        /// Example: with "7" stored, adding "722" inserts at index 0; adding "7" to ["722"]
        /// appends, so both orders give ["722", "7"].
        /// </summary>
        private void AddElement(string key, DeviceInstanceInfo clonedElement)
        {
            string newClass = clonedElement.Class;
            if (string.IsNullOrEmpty(newClass))
            {
                DeviceLookupTableHandler.LogMessage(TraceLevel.Error, "AddElement: new class is null or empty");
                return;
            }
            int databaseCount = database.Count;
            for (int loop = 0; loop < databaseCount; loop++)
            {
                KeyValuePair<string, object> currentItem = database[loop];
                string currentKey = currentItem.Key;
                if (key.Equals(currentKey, StringComparison.OrdinalIgnoreCase))
                {
                    // key exists
                    object mergeResult = MergeElements(database[loop].Value, clonedElement);
                    // KeyValuePair is immutable, so the slot is replaced with a pair holding the
                    // merge result, which may now be a list.
                    database[loop] = new KeyValuePair<string, object>(currentKey, mergeResult);
                    return;
                }
                if (key.StartsWith(currentKey, StringComparison.OrdinalIgnoreCase))
                {
                    // new element is specialized version of existing element
                    KeyValuePair<string, object> item = new KeyValuePair<string, object>(key, clonedElement);
                    database.Insert(loop, item);
                    return;
                }
            }
            KeyValuePair<string, object> itemAtEnd = new KeyValuePair<string, object>(key, clonedElement);
            database.Add(itemAtEnd);
        }

        /// <summary>
        /// A single stored template either absorbs the new one or becomes a two-element list
        /// ordered by the service rule. A list merges the new template into its first compatible
        /// element. Failing that, it goes ahead of the first same-class element lacking a service
        /// when the new one has one, or is appended. The list is changed in place and returned.
        /// </summary>
        private static object MergeElements(object existingValue, DeviceInstanceInfo newElement)
        {
            DeviceInstanceInfo existingElement = existingValue as DeviceInstanceInfo;
            if (existingElement != null)
            {
                bool insertBeforeExisting;
                DeviceInstanceInfo mergeResult = MergeElements(existingElement, newElement, out insertBeforeExisting);
                if (mergeResult != null)
                {
                    return mergeResult; // success!
                }
                List<DeviceInstanceInfo> listOfElements = new List<DeviceInstanceInfo>(2);
                if (insertBeforeExisting)
                {
                    listOfElements.Add(newElement);
                    listOfElements.Add(existingElement);
                }
                else
                {
                    listOfElements.Add(existingElement);
                    listOfElements.Add(newElement);
                }
                return listOfElements;
            }
            // list contains multiple elements
            List<DeviceInstanceInfo> existingList = existingValue as List<DeviceInstanceInfo>;
            int listCount = existingList.Count;
            for (int loop = 0; loop < listCount; loop++)
            {
                DeviceInstanceInfo existingListElement = existingList[loop];
                bool insertBeforeExisting;
                DeviceInstanceInfo mergeResult = MergeElements(existingListElement, newElement, out insertBeforeExisting);
                if (mergeResult != null)
                {
                    existingList[loop] = mergeResult;
                    return existingList; // success!
                }
                if (insertBeforeExisting)
                {
                    existingList.Insert(loop, newElement);
                    return existingList;
                }
            }
            // can't be merged with any element in the list ==> add new element at the end of the extisting list
            existingList.Add(newElement);
            return existingList;
        }

        /// <summary>
        /// Merges only when class matches exactly and both services are empty or equal (ordinal,
        /// case-sensitive). The existing element is then narrowed in place: family, type, reference
        /// and special each keep their value only if the new element has the same one, else become
        /// null, so types "A" and "B" merge to a null type. Returns null when not mergeable;
        /// insertBeforeExisting is set only when the new element has a service and the existing one
        /// has none.
        /// </summary>
        private static DeviceInstanceInfo MergeElements(DeviceInstanceInfo currentElement, DeviceInstanceInfo newElement, out bool insertBeforeExisting)
        {
            insertBeforeExisting = false;
            // the class must be identical
            if (currentElement.Class != newElement.Class)
            {
                return null;
            }
            // check for service
            string currentService = currentElement.Service;
            string newService = newElement.Service;
            bool isCurrentServiceEmpty = string.IsNullOrEmpty(currentService);
            bool isNewServiceEmpty = string.IsNullOrEmpty(newService);
            if (isCurrentServiceEmpty != isNewServiceEmpty)
            {
                if (isCurrentServiceEmpty)
                {
                    // new element is specialized version of existing element ==> must be located before existing element
                    insertBeforeExisting = true;
                    return null;
                }
                // new element is more general then existing element ==> must be located after existing element
                return null;
            }
            if (!isCurrentServiceEmpty)
            {
                if (currentService != newService)
                {
                    return null;
                }
            }
            // check for family
            string currentFamily = currentElement.Family;
            if (!string.IsNullOrEmpty(currentFamily))
            {
                string newFamily = newElement.Family;
                if (string.IsNullOrEmpty(newFamily) || currentFamily != newFamily)
                {
                    currentElement.Family = null;
                }
            }
            // check for type
            string currentType = currentElement.Type;
            if (!string.IsNullOrEmpty(currentType))
            {
                string newType = newElement.Type;
                if (string.IsNullOrEmpty(newType) || currentType != newType)
                {
                    currentElement.Type = null;
                }
            }
            // check for reference
            string currentReference = currentElement.Reference;
            if (!string.IsNullOrEmpty(currentReference))
            {
                string newReference = newElement.Reference;
                if (string.IsNullOrEmpty(newReference) || currentReference != newReference)
                {
                    currentElement.Reference = null;
                }
            }
            // check for special
            string currentSpecial = currentElement.Special;
            if (!string.IsNullOrEmpty(currentSpecial))
            {
                string newSpecial = newElement.Special;
                if (string.IsNullOrEmpty(newSpecial) || currentSpecial != newSpecial)
                {
                    currentElement.Special = null;
                }
            }
            return currentElement;
        }

        /// <summary>
        /// Matches when the class equals instanceClass exactly and the service is empty (fitting
        /// any service) or equal to instanceService; on a match the caller gets what Clone returns.
        /// </summary>
        private static DeviceInstanceInfo GetClonedElement(DeviceInstanceInfo template, string instanceClass, string instanceService)
        {
            if (template.Class != instanceClass)
            {
                return null;
            }
            string templateService = template.Service;
            if (!string.IsNullOrEmpty(templateService) && templateService != instanceService)
            {
                return null;
            }
            return template.Clone();
        }

        internal SubstringDeviceInstanceInfoDatabase()
        {
            database = new List<KeyValuePair<string, object>>();
        }
    }
}
