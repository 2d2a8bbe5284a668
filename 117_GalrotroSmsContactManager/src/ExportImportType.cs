/*
 * Defines the export and import target choices; None is value zero, the default.
 */
namespace Galrotro.SmsContactManager
{
    public enum ExportImportType { None, CommaSeparatedTextDocument, SimCard, Device, Outlook, OutlookExpress }
}
