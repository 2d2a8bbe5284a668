// Stand-in for the Windows API Code Pack's IconReference (Microsoft.WindowsAPICodePack.Shell),
// written from the callers (054's JumpListPresenter): an icon file and the index of the icon in it.
namespace Microsoft.WindowsAPICodePack.Shell
{
    public struct IconReference
    {
        public IconReference(string moduleName, int resourceId)
        {
            ModuleName = moduleName;
            ResourceId = resourceId;
        }

        public string ModuleName { get; set; }
        public int ResourceId { get; set; }
    }
}
