/*
 * Serves text stored as embedded resources through one static class, so callers read strings by
 * property name instead of by key. The first property read, whether ResourceManager or any string,
 * builds a single ResourceManager for the resource base name "Galrotro.SMS.SmsStrings" in this
 * class's assembly and keeps it in a static field. Every string property then calls GetString on
 * that shared manager with its own key literal and with the culture held in a second static field.
 * The culture can be set at any time through Culture; it is read again on every lookup, so a
 * change affects all later reads. No string is stored in the class itself.
 */
namespace Galrotro.SMS {
    /// <summary>
    /// The debugger treats these members as non-user code, so stepping into a string property steps
    /// over it and lands back in the caller. Breakpoints in this class are not hit under the
    /// default "Just My Code" setting.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class SmsStrings {

        /// <summary>
        /// Holds the one lookup engine shared by every property in the class. It stays null until
        /// the ResourceManager getter first runs and is never reset afterwards, so the base name
        /// and assembly chosen there stay fixed for the rest of the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// The culture passed to every GetString call. It starts as null, and a null culture makes
        /// ResourceManager use the calling thread's CurrentUICulture. That means two threads with
        /// different UI cultures can get different text from the same property until this field is
        /// set.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// The constructor is internal and empty, and every member of the class is static, so an
        /// instance carries no state. The suppression attribute silences the code-analysis warning
        /// that this constructor is never called.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SmsStrings() {
        }

        /// <summary>
        /// Hidden from default IntelliSense listings, so ordinary callers see the string properties
        /// rather than the raw manager. It stays public, so code that needs GetObject, GetStream or
        /// its own key lookups can still reach the same instance.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation: the manager is built only on first use, not when the type loads.
                // There is no lock, so two threads arriving together may each build a manager. The
                // later assignment wins and the other manager is dropped. Both use the same base
                // name and assembly, so they return the same strings.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the manifest name of the embedded neutral
                    // resources, namespace plus file name without ".resources". If the class or
                    // its resources are moved to another namespace and this literal is not
                    // changed, the first GetString that finds no resource set for the culture
                    // chain throws MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Galrotro.SMS.SmsStrings", typeof(SmsStrings).Assembly);
                    resourceMan = temp;
                }
                // Later calls skip creation and return the stored instance. ResourceManager itself
                // caches each resource set it loads, so repeated property reads do not reload the
                // embedded data.
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the culture for all lookups made through this class, for every thread in the
        /// process, because the backing field is static. Setting it to null goes back to per-thread
        /// CurrentUICulture.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                // Returns exactly what was last assigned. It is null until a setter call and does
                // not report the thread's current UI culture when unset.
                return resourceCulture;
            }
            set {
                // No check or copy is made. After Culture = new CultureInfo("fr-CA"), a property
                // read tries the fr-CA satellite first, then fr, then the neutral resources in
                // this assembly, and returns the first value found for the key. Strings already
                // read by callers are not updated; only later reads see the new culture.
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Each string property follows this pattern. It calls GetString with its own key and the
        /// current resourceCulture every time it is read, so nothing is cached at this level. If no
        /// resource set in the fallback chain has the key, the result is null, and a caller that
        /// dereferences it fails there. If the key holds a non-string value, GetString throws
        /// InvalidOperationException.
        /// </summary>
        public static string AddContacts {
            get {
                return ResourceManager.GetString("AddContacts", resourceCulture);
            }
        }
        
        public static string AutoForward {
            get {
                return ResourceManager.GetString("AutoForward", resourceCulture);
            }
        }
        
        public static string AutoForwardExample {
            get {
                return ResourceManager.GetString("AutoForwardExample", resourceCulture);
            }
        }
        
        public static string AutomaticSynchronisationSettings {
            get {
                return ResourceManager.GetString("AutomaticSynchronisationSettings", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key literal is matched character for character against the resource names, so
        /// BottonTimeout is read from the entry named exactly "BottonTimeout". Renaming the
        /// property does not rename the key. Changing the literal without changing the resource
        /// entry makes the property return null.
        /// </summary>
        public static string BottonTimeout {
            get {
                return ResourceManager.GetString("BottonTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        /// Lookup is case-sensitive because IgnoreCase is left false on the manager. The btn
        /// entries write "InBox" and "OutBox", while ViewMenuInbox and ViewMenuOutbox further down
        /// write "Inbox". These are separate resource entries, and each must exist with exactly its
        /// own casing.
        /// </summary>
        public static string btnContactsFolder {
            get {
                return ResourceManager.GetString("btnContactsFolder", resourceCulture);
            }
        }
        
        public static string btnDeletedFolder {
            get {
                return ResourceManager.GetString("btnDeletedFolder", resourceCulture);
            }
        }
        
        public static string btnDraftsFolder {
            get {
                return ResourceManager.GetString("btnDraftsFolder", resourceCulture);
            }
        }
        
        /// <summary>
        /// btnDraftsFolderNum is its own entry and not derived from btnDraftsFolder. Editing one
        /// resource value leaves the other unchanged, and the same holds for the InBox and OutBox
        /// pairs below.
        /// </summary>
        public static string btnDraftsFolderNum {
            get {
                return ResourceManager.GetString("btnDraftsFolderNum", resourceCulture);
            }
        }
        
        public static string btnInBoxFolder {
            get {
                return ResourceManager.GetString("btnInBoxFolder", resourceCulture);
            }
        }
        
        public static string btnInBoxFolderNum {
            get {
                return ResourceManager.GetString("btnInBoxFolderNum", resourceCulture);
            }
        }
        
        /// <summary>
        /// btnOutBoxFolder and btnOutBoxFolderNum are two lookups with two keys. A culture that
        /// supplies only one of them falls back to the parent or neutral resources for the other,
        /// so one screen can mix languages when a translation is partial.
        /// </summary>
        public static string btnOutBoxFolder {
            get {
                return ResourceManager.GetString("btnOutBoxFolder", resourceCulture);
            }
        }
        
        public static string btnOutBoxFolderNum {
            get {
                return ResourceManager.GetString("btnOutBoxFolderNum", resourceCulture);
            }
        }
        
        public static string btnSentFolder {
            get {
                return ResourceManager.GetString("btnSentFolder", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Button entries are plain lookups like the rest. Because each read goes through
        /// GetString again, code that builds a dialog, changes Culture and builds it again gets new
        /// text on the second build without any reload step.
        /// </summary>
        public static string ButtonCancel {
            get {
                return ResourceManager.GetString("ButtonCancel", resourceCulture);
            }
        }
        
        public static string ButtonClose {
            get {
                return ResourceManager.GetString("ButtonClose", resourceCulture);
            }
        }
        
        public static string ButtonConnect {
            get {
                return ResourceManager.GetString("ButtonConnect", resourceCulture);
            }
        }
        
        public static string ButtonDelete {
            get {
                return ResourceManager.GetString("ButtonDelete", resourceCulture);
            }
        }
        
        public static string ButtonHelp {
            get {
                return ResourceManager.GetString("ButtonHelp", resourceCulture);
            }
        }
        
        public static string ButtonIgnore {
            get {
                return ResourceManager.GetString("ButtonIgnore", resourceCulture);
            }
        }
        
        public static string ButtonNo {
            get {
                return ResourceManager.GetString("ButtonNo", resourceCulture);
            }
        }
        
        public static string ButtonOK {
            get {
                return ResourceManager.GetString("ButtonOK", resourceCulture);
            }
        }
        
        public static string ButtonReply {
            get {
                return ResourceManager.GetString("ButtonReply", resourceCulture);
            }
        }
        
        public static string ButtonRetry {
            get {
                return ResourceManager.GetString("ButtonRetry", resourceCulture);
            }
        }
        
        public static string ButtonYes {
            get {
                return ResourceManager.GetString("ButtonYes", resourceCulture);
            }
        }
        
        /// <summary>
        /// The four Class entries are separate keys sharing a prefix. GetString matches whole names
        /// only, so there is no lookup by prefix; a caller that needs all four must read each
        /// property.
        /// </summary>
        public static string ClassDefault {
            get {
                return ResourceManager.GetString("ClassDefault", resourceCulture);
            }
        }
        
        public static string ClassPhoneMemory {
            get {
                return ResourceManager.GetString("ClassPhoneMemory", resourceCulture);
            }
        }
        
        public static string ClassPhoneScreen {
            get {
                return ResourceManager.GetString("ClassPhoneScreen", resourceCulture);
            }
        }
        
        public static string ClassSimMemory {
            get {
                return ResourceManager.GetString("ClassSimMemory", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key keeps the spelling "ContactAllreadyExist" exactly as written. A translated
        /// resource file must use the same spelling, or that culture falls back to the parent or
        /// neutral value.
        /// </summary>
        public static string ContactAllreadyExist {
            get {
                return ResourceManager.GetString("ContactAllreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        /// ContactExported and ContactsExported, further down, differ by one letter and are two
        /// independent entries. The same is true of ContactImported and ContactsImported. A value
        /// placed under the wrong one of a pair is not found through the other.
        /// </summary>
        public static string ContactExported {
            get {
                return ResourceManager.GetString("ContactExported", resourceCulture);
            }
        }
        
        public static string ContactGridName {
            get {
                return ResourceManager.GetString("ContactGridName", resourceCulture);
            }
        }
        
        public static string ContactGridNumber {
            get {
                return ResourceManager.GetString("ContactGridNumber", resourceCulture);
            }
        }
        
        public static string ContactImported {
            get {
                return ResourceManager.GetString("ContactImported", resourceCulture);
            }
        }
        
        public static string ContactName {
            get {
                return ResourceManager.GetString("ContactName", resourceCulture);
            }
        }
        
        public static string ContactPhone {
            get {
                return ResourceManager.GetString("ContactPhone", resourceCulture);
            }
        }
        
        public static string Contacts {
            get {
                return ResourceManager.GetString("Contacts", resourceCulture);
            }
        }
        
        public static string ContactsAdd {
            get {
                return ResourceManager.GetString("ContactsAdd", resourceCulture);
            }
        }
        
        public static string ContactsClose {
            get {
                return ResourceManager.GetString("ContactsClose", resourceCulture);
            }
        }
        
        public static string ContactsExported {
            get {
                return ResourceManager.GetString("ContactsExported", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ToDevice and ToSIM entries are looked up separately from ContactsExported. Each
        /// needs its own value in every culture that should not fall back.
        /// </summary>
        public static string ContactsExportedToDevice {
            get {
                return ResourceManager.GetString("ContactsExportedToDevice", resourceCulture);
            }
        }
        
        public static string ContactsExportedToSIM {
            get {
                return ResourceManager.GetString("ContactsExportedToSIM", resourceCulture);
            }
        }
        
        public static string ContactsImported {
            get {
                return ResourceManager.GetString("ContactsImported", resourceCulture);
            }
        }
        
        public static string CreateNewContact {
            get {
                return ResourceManager.GetString("CreateNewContact", resourceCulture);
            }
        }
        
        public static string CreateNewFolder {
            get {
                return ResourceManager.GetString("CreateNewFolder", resourceCulture);
            }
        }
        
        /// <summary>
        /// The CreateNewFolder entries share a prefix but are read one key at a time. A missing
        /// entry yields null only for that property, not for the rest of the group.
        /// </summary>
        public static string CreateNewFolderEnterName {
            get {
                return ResourceManager.GetString("CreateNewFolderEnterName", resourceCulture);
            }
        }
        
        public static string CreateNewFolderExist {
            get {
                return ResourceManager.GetString("CreateNewFolderExist", resourceCulture);
            }
        }
        
        public static string CreateNewFolderReserved {
            get {
                return ResourceManager.GetString("CreateNewFolderReserved", resourceCulture);
            }
        }
        
        public static string CreateNewFolderTitle {
            get {
                return ResourceManager.GetString("CreateNewFolderTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ctxsms keys start in lower case and are stored that way. A resource named
        /// "CtxsmsDelete" would not match.
        /// </summary>
        public static string ctxsmsDelete {
            get {
                return ResourceManager.GetString("ctxsmsDelete", resourceCulture);
            }
        }
        
        public static string ctxsmsForward {
            get {
                return ResourceManager.GetString("ctxsmsForward", resourceCulture);
            }
        }
        
        public static string ctxsmsMoveToFolder {
            get {
                return ResourceManager.GetString("ctxsmsMoveToFolder", resourceCulture);
            }
        }
        
        public static string ctxsmsReply {
            get {
                return ResourceManager.GetString("ctxsmsReply", resourceCulture);
            }
        }
        
        public static string ctxsmsReplyWithOriginal {
            get {
                return ResourceManager.GetString("ctxsmsReplyWithOriginal", resourceCulture);
            }
        }
        
        public static string ctxsmsSend {
            get {
                return ResourceManager.GetString("ctxsmsSend", resourceCulture);
            }
        }
        
        public static string DeleteContact {
            get {
                return ResourceManager.GetString("DeleteContact", resourceCulture);
            }
        }
        
        public static string DeleteContacts {
            get {
                return ResourceManager.GetString("DeleteContacts", resourceCulture);
            }
        }
        
        /// <summary>
        /// DeleteSms and DeleteSmses, next, are distinct keys. The class never chooses between
        /// them; a caller picks the property, so any singular-or-plural choice belongs to the
        /// calling code.
        /// </summary>
        public static string DeleteSms {
            get {
                return ResourceManager.GetString("DeleteSms", resourceCulture);
            }
        }
        
        public static string DeleteSmses {
            get {
                return ResourceManager.GetString("DeleteSmses", resourceCulture);
            }
        }
        
        public static string EditContact {
            get {
                return ResourceManager.GetString("EditContact", resourceCulture);
            }
        }
        
        public static string EditMenuDeleteFolder {
            get {
                return ResourceManager.GetString("EditMenuDeleteFolder", resourceCulture);
            }
        }
        
        public static string EditMenuForward {
            get {
                return ResourceManager.GetString("EditMenuForward", resourceCulture);
            }
        }
        
        public static string EditMenuMove {
            get {
                return ResourceManager.GetString("EditMenuMove", resourceCulture);
            }
        }
        
        public static string EditMenuReply {
            get {
                return ResourceManager.GetString("EditMenuReply", resourceCulture);
            }
        }
        
        public static string EditMenuReplyWithOriginal {
            get {
                return ResourceManager.GetString("EditMenuReplyWithOriginal", resourceCulture);
            }
        }
        
        public static string EditMenuSelectAll {
            get {
                return ResourceManager.GetString("EditMenuSelectAll", resourceCulture);
            }
        }
        
        public static string EditSms {
            get {
                return ResourceManager.GetString("EditSms", resourceCulture);
            }
        }
        
        /// <summary>
        /// The edMn entries are separate from the similarly named mnu entries further down, such as
        /// mnuEdit and mnuEditCopy. Equal text in both groups must be kept equal by hand, because
        /// neither property reads the other's key.
        /// </summary>
        public static string edMnEdit {
            get {
                return ResourceManager.GetString("edMnEdit", resourceCulture);
            }
        }
        
        public static string edMnEditCopy {
            get {
                return ResourceManager.GetString("edMnEditCopy", resourceCulture);
            }
        }
        
        public static string edMnEditCut {
            get {
                return ResourceManager.GetString("edMnEditCut", resourceCulture);
            }
        }
        
        public static string edMnEditDelete {
            get {
                return ResourceManager.GetString("edMnEditDelete", resourceCulture);
            }
        }
        
        public static string edMnEditPaste {
            get {
                return ResourceManager.GetString("edMnEditPaste", resourceCulture);
            }
        }
        
        public static string edMnEditSelectAll {
            get {
                return ResourceManager.GetString("edMnEditSelectAll", resourceCulture);
            }
        }
        
        public static string edMnEditUndo {
            get {
                return ResourceManager.GetString("edMnEditUndo", resourceCulture);
            }
        }
        
        /// <summary>
        /// edMnFile, edMnFileClose, edMnFileSave and edMnFileSend are four separate lookups. None
        /// is built from edMnFile plus a suffix.
        /// </summary>
        public static string edMnFile {
            get {
                return ResourceManager.GetString("edMnFile", resourceCulture);
            }
        }
        
        public static string edMnFileClose {
            get {
                return ResourceManager.GetString("edMnFileClose", resourceCulture);
            }
        }
        
        public static string edMnFileSave {
            get {
                return ResourceManager.GetString("edMnFileSave", resourceCulture);
            }
        }
        
        public static string edMnFileSend {
            get {
                return ResourceManager.GetString("edMnFileSend", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every property here, this returns text only. Reading it has no effect on any folder
        /// or message.
        /// </summary>
        public static string EmptyDeletedFolder {
            get {
                return ResourceManager.GetString("EmptyDeletedFolder", resourceCulture);
            }
        }
        
        public static string ExitSmsApplication {
            get {
                return ResourceManager.GetString("ExitSmsApplication", resourceCulture);
            }
        }
        
        public static string ExitSmsOneUnsentMess {
            get {
                return ResourceManager.GetString("ExitSmsOneUnsentMess", resourceCulture);
            }
        }
        
        public static string ExportContacts {
            get {
                return ResourceManager.GetString("ExportContacts", resourceCulture);
            }
        }
        
        /// <summary>
        /// "ExportContactsCSF" is the exact stored key, matched as written.
        /// </summary>
        public static string ExportContactsCSF {
            get {
                return ResourceManager.GetString("ExportContactsCSF", resourceCulture);
            }
        }
        
        public static string ExportContactsDevice {
            get {
                return ResourceManager.GetString("ExportContactsDevice", resourceCulture);
            }
        }
        
        public static string ExportContactsSIM {
            get {
                return ResourceManager.GetString("ExportContactsSIM", resourceCulture);
            }
        }
        
        public static string ExportContactsTitle {
            get {
                return ResourceManager.GetString("ExportContactsTitle", resourceCulture);
            }
        }
        
        public static string ExportContactsToDevice {
            get {
                return ResourceManager.GetString("ExportContactsToDevice", resourceCulture);
            }
        }
        
        public static string ExportContactsToSIM {
            get {
                return ResourceManager.GetString("ExportContactsToSIM", resourceCulture);
            }
        }
        
        public static string ExportToFileTitle {
            get {
                return ResourceManager.GetString("ExportToFileTitle", resourceCulture);
            }
        }
        
        public static string FileMenuOpen {
            get {
                return ResourceManager.GetString("FileMenuOpen", resourceCulture);
            }
        }
        
        public static string FileMenuSend {
            get {
                return ResourceManager.GetString("FileMenuSend", resourceCulture);
            }
        }
        
        public static string FileMenuTo {
            get {
                return ResourceManager.GetString("FileMenuTo", resourceCulture);
            }
        }
        
        public static string ForwardSms {
            get {
                return ResourceManager.GetString("ForwardSms", resourceCulture);
            }
        }
        
        /// <summary>
        /// HelpAboutText and HelpAboutTitle are read separately, each through the current
        /// resourceCulture. If the two are read on either side of a Culture change, title and body
        /// can come from different languages.
        /// </summary>
        public static string HelpAboutText {
            get {
                return ResourceManager.GetString("HelpAboutText", resourceCulture);
            }
        }
        
        public static string HelpAboutTitle {
            get {
                return ResourceManager.GetString("HelpAboutTitle", resourceCulture);
            }
        }
        
        public static string ImportContacts {
            get {
                return ResourceManager.GetString("ImportContacts", resourceCulture);
            }
        }
        
        public static string ImportContactsFromDevice {
            get {
                return ResourceManager.GetString("ImportContactsFromDevice", resourceCulture);
            }
        }
        
        /// <summary>
        /// ImportContactsFromOutlook is a prefix of ImportContactsFromOutlookExpress, but
        /// exact-name matching keeps them apart. Each key returns only its own entry.
        /// </summary>
        public static string ImportContactsFromOutlook {
            get {
                return ResourceManager.GetString("ImportContactsFromOutlook", resourceCulture);
            }
        }
        
        public static string ImportContactsFromOutlookExpress {
            get {
                return ResourceManager.GetString("ImportContactsFromOutlookExpress", resourceCulture);
            }
        }
        
        public static string ImportContactsFromSIM {
            get {
                return ResourceManager.GetString("ImportContactsFromSIM", resourceCulture);
            }
        }
        
        public static string ImportContactsTitle {
            get {
                return ResourceManager.GetString("ImportContactsTitle", resourceCulture);
            }
        }
        
        public static string ImportExportAddReplace {
            get {
                return ResourceManager.GetString("ImportExportAddReplace", resourceCulture);
            }
        }
        
        public static string ImportFromFileTitle {
            get {
                return ResourceManager.GetString("ImportFromFileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        /// InboxSettings here and mnuSettingsInBox below differ in case as well as in prefix, so
        /// they must be kept as two entries with two spellings.
        /// </summary>
        public static string InboxSettings {
            get {
                return ResourceManager.GetString("InboxSettings", resourceCulture);
            }
        }
        
        public static string InvalidForwardNumber {
            get {
                return ResourceManager.GetString("InvalidForwardNumber", resourceCulture);
            }
        }
        
        public static string InvalidPhoneNumber {
            get {
                return ResourceManager.GetString("InvalidPhoneNumber", resourceCulture);
            }
        }
        
        public static string InvalidPhoneNumberOrContact {
            get {
                return ResourceManager.GetString("InvalidPhoneNumberOrContact", resourceCulture);
            }
        }
        
        public static string LeaveCopyOnSim {
            get {
                return ResourceManager.GetString("LeaveCopyOnSim", resourceCulture);
            }
        }
        
        public static string MergeSimContacts {
            get {
                return ResourceManager.GetString("MergeSimContacts", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Message entries are single lookups. Values that callers may pass on to string
        /// formatting are returned as stored, with no formatting applied here.
        /// </summary>
        public static string MessageClass {
            get {
                return ResourceManager.GetString("MessageClass", resourceCulture);
            }
        }
        
        public static string MessageRecipients {
            get {
                return ResourceManager.GetString("MessageRecipients", resourceCulture);
            }
        }
        
        public static string MessageReply {
            get {
                return ResourceManager.GetString("MessageReply", resourceCulture);
            }
        }
        
        public static string MessageReplyTo {
            get {
                return ResourceManager.GetString("MessageReplyTo", resourceCulture);
            }
        }
        
        public static string MessageSignature {
            get {
                return ResourceManager.GetString("MessageSignature", resourceCulture);
            }
        }
        
        public static string MessageSplit {
            get {
                return ResourceManager.GetString("MessageSplit", resourceCulture);
            }
        }
        
        public static string MessagesSettings {
            get {
                return ResourceManager.GetString("MessagesSettings", resourceCulture);
            }
        }
        
        public static string MessageStatusReply {
            get {
                return ResourceManager.GetString("MessageStatusReply", resourceCulture);
            }
        }
        
        public static string MessageUseSameSMSC {
            get {
                return ResourceManager.GetString("MessageUseSameSMSC", resourceCulture);
            }
        }
        
        public static string MessageValidity {
            get {
                return ResourceManager.GetString("MessageValidity", resourceCulture);
            }
        }
        
        /// <summary>
        /// The mnu group begins here. These keys start in lower case and must be present in that
        /// case; a missing one returns null while the others in the group still resolve.
        /// </summary>
        public static string mnuEdit {
            get {
                return ResourceManager.GetString("mnuEdit", resourceCulture);
            }
        }
        
        public static string mnuEditCopy {
            get {
                return ResourceManager.GetString("mnuEditCopy", resourceCulture);
            }
        }
        
        public static string mnuEditDelete {
            get {
                return ResourceManager.GetString("mnuEditDelete", resourceCulture);
            }
        }
        
        public static string mnuFile {
            get {
                return ResourceManager.GetString("mnuFile", resourceCulture);
            }
        }
        
        public static string mnuFileCreateFolder {
            get {
                return ResourceManager.GetString("mnuFileCreateFolder", resourceCulture);
            }
        }
        
        public static string mnuFileExit {
            get {
                return ResourceManager.GetString("mnuFileExit", resourceCulture);
            }
        }
        
        public static string mnuFileExportContacts {
            get {
                return ResourceManager.GetString("mnuFileExportContacts", resourceCulture);
            }
        }
        
        public static string mnuFileImportContacts {
            get {
                return ResourceManager.GetString("mnuFileImportContacts", resourceCulture);
            }
        }
        
        public static string mnuFileNewContact {
            get {
                return ResourceManager.GetString("mnuFileNewContact", resourceCulture);
            }
        }
        
        public static string mnuFileNewSMS {
            get {
                return ResourceManager.GetString("mnuFileNewSMS", resourceCulture);
            }
        }
        
        /// <summary>
        /// mnuFileSynchronise uses "Synchronise", while SynchronizeChoose and SynchronizeInterval
        /// further down use "Synchronize". Each key is matched only in its own spelling.
        /// </summary>
        public static string mnuFileSynchronise {
            get {
                return ResourceManager.GetString("mnuFileSynchronise", resourceCulture);
            }
        }
        
        public static string mnuHelp {
            get {
                return ResourceManager.GetString("mnuHelp", resourceCulture);
            }
        }
        
        public static string mnuHelpAbout {
            get {
                return ResourceManager.GetString("mnuHelpAbout", resourceCulture);
            }
        }
        
        public static string mnuHelpHelp {
            get {
                return ResourceManager.GetString("mnuHelpHelp", resourceCulture);
            }
        }
        
        public static string mnuSettings {
            get {
                return ResourceManager.GetString("mnuSettings", resourceCulture);
            }
        }
        
        public static string mnuSettingsInBox {
            get {
                return ResourceManager.GetString("mnuSettingsInBox", resourceCulture);
            }
        }
        
        public static string mnuSettingsMessages {
            get {
                return ResourceManager.GetString("mnuSettingsMessages", resourceCulture);
            }
        }
        
        public static string mnuSettingsServiceCenter {
            get {
                return ResourceManager.GetString("mnuSettingsServiceCenter", resourceCulture);
            }
        }
        
        public static string mnuSettingsSynchronisation {
            get {
                return ResourceManager.GetString("mnuSettingsSynchronisation", resourceCulture);
            }
        }
        
        /// <summary>
        /// The nav entries are a separate set of keys from the mnu and tb entries that may carry
        /// matching text. Changing one group's values does not change another's.
        /// </summary>
        public static string navCreateFolder {
            get {
                return ResourceManager.GetString("navCreateFolder", resourceCulture);
            }
        }
        
        public static string navDeleteFolder {
            get {
                return ResourceManager.GetString("navDeleteFolder", resourceCulture);
            }
        }
        
        public static string navEmptyFolder {
            get {
                return ResourceManager.GetString("navEmptyFolder", resourceCulture);
            }
        }
        
        public static string navOpenFolder {
            get {
                return ResourceManager.GetString("navOpenFolder", resourceCulture);
            }
        }
        
        public static string NewContactSmsTT {
            get {
                return ResourceManager.GetString("NewContactSmsTT", resourceCulture);
            }
        }
        
        /// <summary>
        /// NotImplemented is a string property like the others. Reading it returns the stored text
        /// or null and throws nothing beyond what GetString itself throws.
        /// </summary>
        public static string NotImplemented {
            get {
                return ResourceManager.GetString("NotImplemented", resourceCulture);
            }
        }
        
        public static string NoValidPhoneNumber {
            get {
                return ResourceManager.GetString("NoValidPhoneNumber", resourceCulture);
            }
        }
        
        public static string RemoveFromSim {
            get {
                return ResourceManager.GetString("RemoveFromSim", resourceCulture);
            }
        }
        
        public static string RemoveUserFolder {
            get {
                return ResourceManager.GetString("RemoveUserFolder", resourceCulture);
            }
        }
        
        /// <summary>
        /// RemoveUserFolder1SMS is read independently of RemoveUserFolder. The digit is part of the
        /// key, and the choice between the two is made by the caller.
        /// </summary>
        public static string RemoveUserFolder1SMS {
            get {
                return ResourceManager.GetString("RemoveUserFolder1SMS", resourceCulture);
            }
        }
        
        public static string ReplaceContacts {
            get {
                return ResourceManager.GetString("ReplaceContacts", resourceCulture);
            }
        }
        
        public static string ReplyToSms {
            get {
                return ResourceManager.GetString("ReplyToSms", resourceCulture);
            }
        }
        
        /// <summary>
        /// ResourceID is resolved through the same culture chain as every other key. Its value can
        /// differ between cultures when a satellite supplies its own entry.
        /// </summary>
        public static string ResourceID {
            get {
                return ResourceManager.GetString("ResourceID", resourceCulture);
            }
        }
        
        public static string SaveAsDraft {
            get {
                return ResourceManager.GetString("SaveAsDraft", resourceCulture);
            }
        }
        
        public static string SelectFolder {
            get {
                return ResourceManager.GetString("SelectFolder", resourceCulture);
            }
        }
        
        public static string Sending {
            get {
                return ResourceManager.GetString("Sending", resourceCulture);
            }
        }
        
        public static string SendSmsError {
            get {
                return ResourceManager.GetString("SendSmsError", resourceCulture);
            }
        }
        
        public static string ServiceCenterCustom {
            get {
                return ResourceManager.GetString("ServiceCenterCustom", resourceCulture);
            }
        }
        
        public static string ServiceCenterCustomNoPhone {
            get {
                return ResourceManager.GetString("ServiceCenterCustomNoPhone", resourceCulture);
            }
        }
        
        public static string ServiceCenterDefault {
            get {
                return ResourceManager.GetString("ServiceCenterDefault", resourceCulture);
            }
        }
        
        public static string ServiceCenterSettings {
            get {
                return ResourceManager.GetString("ServiceCenterSettings", resourceCulture);
            }
        }
        
        public static string SmsApplication {
            get {
                return ResourceManager.GetString("SmsApplication", resourceCulture);
            }
        }
        
        public static string SmsEditorAddToContacts {
            get {
                return ResourceManager.GetString("SmsEditorAddToContacts", resourceCulture);
            }
        }
        
        /// <summary>
        /// SmsEditorCharactersLeft and SmsEditorUCharactersLeft, further down, differ only by the
        /// letter U in the key. They are two entries and each needs its own value.
        /// </summary>
        public static string SmsEditorCharactersLeft {
            get {
                return ResourceManager.GetString("SmsEditorCharactersLeft", resourceCulture);
            }
        }
        
        public static string SmsEditorMessages {
            get {
                return ResourceManager.GetString("SmsEditorMessages", resourceCulture);
            }
        }
        
        public static string SmsEditorSave {
            get {
                return ResourceManager.GetString("SmsEditorSave", resourceCulture);
            }
        }
        
        public static string SmsEditorSend {
            get {
                return ResourceManager.GetString("SmsEditorSend", resourceCulture);
            }
        }
        
        public static string SmsEditorStore {
            get {
                return ResourceManager.GetString("SmsEditorStore", resourceCulture);
            }
        }
        
        public static string SmsEditorTo {
            get {
                return ResourceManager.GetString("SmsEditorTo", resourceCulture);
            }
        }
        
        public static string SmsEditorUCharactersLeft {
            get {
                return ResourceManager.GetString("SmsEditorUCharactersLeft", resourceCulture);
            }
        }
        
        public static string SmsFrom {
            get {
                return ResourceManager.GetString("SmsFrom", resourceCulture);
            }
        }
        
        public static string SmsGridDate {
            get {
                return ResourceManager.GetString("SmsGridDate", resourceCulture);
            }
        }
        
        public static string SmsGridMessage {
            get {
                return ResourceManager.GetString("SmsGridMessage", resourceCulture);
            }
        }
        
        public static string SmsGridName {
            get {
                return ResourceManager.GetString("SmsGridName", resourceCulture);
            }
        }
        
        /// <summary>
        /// SmsMessagePrefix is returned as stored. Any joining with message text is done by the
        /// caller, not by this class.
        /// </summary>
        public static string SmsMessagePrefix {
            get {
                return ResourceManager.GetString("SmsMessagePrefix", resourceCulture);
            }
        }
        
        public static string SmsTo {
            get {
                return ResourceManager.GetString("SmsTo", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key "StartalvoZoConnect" is matched exactly as written, including its casing.
        /// </summary>
        public static string StartalvoZoConnect {
            get {
                return ResourceManager.GetString("StartalvoZoConnect", resourceCulture);
            }
        }
        
        public static string StringDontShowMe {
            get {
                return ResourceManager.GetString("StringDontShowMe", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Sync entries SyncDaily, SyncMonthly, SyncNever and SyncWeekly are declared in
        /// alphabetical order of their keys. That order carries no meaning for the values; any
        /// display order is set by the code that reads them.
        /// </summary>
        public static string SyncDaily {
            get {
                return ResourceManager.GetString("SyncDaily", resourceCulture);
            }
        }
        
        public static string SynchroniseContacts {
            get {
                return ResourceManager.GetString("SynchroniseContacts", resourceCulture);
            }
        }
        
        public static string SynchroniseContactsDone {
            get {
                return ResourceManager.GetString("SynchroniseContactsDone", resourceCulture);
            }
        }
        
        /// <summary>
        /// "Synchronize" with z is the spelling stored for this key and for SynchronizeInterval.
        /// SynchroniseContacts and SynchroniseContactsDone, just above, keep the s spelling.
        /// </summary>
        public static string SynchronizeChoose {
            get {
                return ResourceManager.GetString("SynchronizeChoose", resourceCulture);
            }
        }
        
        public static string SynchronizeInterval {
            get {
                return ResourceManager.GetString("SynchronizeInterval", resourceCulture);
            }
        }
        
        public static string SyncMonthly {
            get {
                return ResourceManager.GetString("SyncMonthly", resourceCulture);
            }
        }
        
        public static string SyncNever {
            get {
                return ResourceManager.GetString("SyncNever", resourceCulture);
            }
        }
        
        public static string SyncWeekly {
            get {
                return ResourceManager.GetString("SyncWeekly", resourceCulture);
            }
        }
        
        /// <summary>
        /// The tb group starts here. Like the other groups, each property is one exact-name lookup,
        /// with no link to the edMn, mnu or nav entries.
        /// </summary>
        public static string tbDelete {
            get {
                return ResourceManager.GetString("tbDelete", resourceCulture);
            }
        }
        
        public static string tbEditContact {
            get {
                return ResourceManager.GetString("tbEditContact", resourceCulture);
            }
        }
        
        public static string tbForward {
            get {
                return ResourceManager.GetString("tbForward", resourceCulture);
            }
        }
        
        public static string tbNew {
            get {
                return ResourceManager.GetString("tbNew", resourceCulture);
            }
        }
        
        public static string tbNewContact {
            get {
                return ResourceManager.GetString("tbNewContact", resourceCulture);
            }
        }
        
        public static string tbNewFolder {
            get {
                return ResourceManager.GetString("tbNewFolder", resourceCulture);
            }
        }
        
        public static string tbNewSMS {
            get {
                return ResourceManager.GetString("tbNewSMS", resourceCulture);
            }
        }
        
        public static string tbReply {
            get {
                return ResourceManager.GetString("tbReply", resourceCulture);
            }
        }
        
        /// <summary>
        /// tbReplyWithOrig and tbReplyWithoutOrig share most of their key but are matched whole.
        /// Swapping their resource values would swap the text the two properties return.
        /// </summary>
        public static string tbReplyWithOrig {
            get {
                return ResourceManager.GetString("tbReplyWithOrig", resourceCulture);
            }
        }
        
        public static string tbReplyWithoutOrig {
            get {
                return ResourceManager.GetString("tbReplyWithoutOrig", resourceCulture);
            }
        }
        
        public static string tbTo {
            get {
                return ResourceManager.GetString("tbTo", resourceCulture);
            }
        }
        
        public static string TotalMessages {
            get {
                return ResourceManager.GetString("TotalMessages", resourceCulture);
            }
        }
        
        public static string txtCopy {
            get {
                return ResourceManager.GetString("txtCopy", resourceCulture);
            }
        }
        
        public static string txtSelectAll {
            get {
                return ResourceManager.GetString("txtSelectAll", resourceCulture);
            }
        }
        
        /// <summary>
        /// When neither the chosen culture nor the neutral resources hold this key, the property
        /// returns null rather than an empty string. Code that shows the value must handle that.
        /// </summary>
        public static string UnknownContact {
            get {
                return ResourceManager.GetString("UnknownContact", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Validity keys include digits, and the properties appear alphabetically by key, so
        /// Validity1Day comes before Validity1Hour. The class sets no ordering among these values;
        /// a caller listing them sets its own order.
        /// </summary>
        public static string Validity1Day {
            get {
                return ResourceManager.GetString("Validity1Day", resourceCulture);
            }
        }
        
        public static string Validity1Hour {
            get {
                return ResourceManager.GetString("Validity1Hour", resourceCulture);
            }
        }
        
        public static string Validity1Week {
            get {
                return ResourceManager.GetString("Validity1Week", resourceCulture);
            }
        }
        
        public static string Validity6Hours {
            get {
                return ResourceManager.GetString("Validity6Hours", resourceCulture);
            }
        }
        
        /// <summary>
        /// ValidityMaximum is read like the numbered Validity entries. It is not computed from
        /// them.
        /// </summary>
        public static string ValidityMaximum {
            get {
                return ResourceManager.GetString("ValidityMaximum", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ViewMenu group uses "Inbox" and "Outbox" in lower-case b, unlike the btn keys above.
        /// The casing of each key decides which resource entry it reads.
        /// </summary>
        public static string ViewMenu {
            get {
                return ResourceManager.GetString("ViewMenu", resourceCulture);
            }
        }
        
        public static string ViewMenuContacts {
            get {
                return ResourceManager.GetString("ViewMenuContacts", resourceCulture);
            }
        }
        
        public static string ViewMenuDeleted {
            get {
                return ResourceManager.GetString("ViewMenuDeleted", resourceCulture);
            }
        }
        
        public static string ViewMenuDrafts {
            get {
                return ResourceManager.GetString("ViewMenuDrafts", resourceCulture);
            }
        }
        
        public static string ViewMenuInbox {
            get {
                return ResourceManager.GetString("ViewMenuInbox", resourceCulture);
            }
        }
        
        public static string ViewMenuOutbox {
            get {
                return ResourceManager.GetString("ViewMenuOutbox", resourceCulture);
            }
        }
        
        public static string ViewMenuSent {
            get {
                return ResourceManager.GetString("ViewMenuSent", resourceCulture);
            }
        }
        
        /// <summary>
        /// The WaitUntil entries are three separate keys. WaitUntilSmsAvailableInfo does not
        /// include or extend WaitUntilSmsAvailable.
        /// </summary>
        public static string WaitUntilMobileConnectReady {
            get {
                return ResourceManager.GetString("WaitUntilMobileConnectReady", resourceCulture);
            }
        }
        
        public static string WaitUntilSmsAvailable {
            get {
                return ResourceManager.GetString("WaitUntilSmsAvailable", resourceCulture);
            }
        }
        
        public static string WaitUntilSmsAvailableInfo {
            get {
                return ResourceManager.GetString("WaitUntilSmsAvailableInfo", resourceCulture);
            }
        }
        
        /// <summary>
        /// "WindowsContracts" is the exact stored key and is matched as written.
        /// </summary>
        public static string WindowsContracts {
            get {
                return ResourceManager.GetString("WindowsContracts", resourceCulture);
            }
        }
        
        /// <summary>
        /// A new string is reached the same way: a static property whose literal key matches an
        /// entry in the resources embedded under the base name given in the ResourceManager getter.
        /// That entry also needs a value in each satellite culture that should not fall back to the
        /// neutral text.
        /// </summary>
        public static string WriteNewSms {
            get {
                return ResourceManager.GetString("WriteNewSms", resourceCulture);
            }
        }
    }
}
