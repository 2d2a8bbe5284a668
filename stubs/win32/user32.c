/*
 * Stand-in for the Windows user32.dll functions that the product's code calls through
 * DllImport on a path that a job needs. Windows is a host these machines lack; under Mono
 * each assembly's NAME.dll.config maps "user32.dll" to this library (libgalrotrowin32.so).
 * Only the functions listed here are provided.
 */
#include <stdint.h>

/*
 * No window class is ever registered here, so unregistering one fails (0), as Windows
 * answers for a class it does not know.
 */
int32_t UnregisterClassW(const uint16_t *className, void *instance)
{
    (void)className;
    (void)instance;
    return 0;
}
