using System.Runtime.CompilerServices;

namespace QuickstartsdkWin32Helper
{
}

namespace b
{
}
