/*
 * Stand-in for the Windows ole32.dll function that the main program's start calls through
 * DllImport (070's AutoPlayCanceller initialises COM on the GUI thread). Windows is a host these
 * machines lack; under Mono 068's Galrotro.Base.dll.config maps "ole32.dll" to this library.
 * Only the function listed here is provided.
 */
#include <stdint.h>

#define S_OK 0
#define S_FALSE 1

static __thread int comInitialized;

/*
 * Initialises COM for the calling thread: S_OK the first time, S_FALSE when the thread has
 * already initialised it, as Windows answers.
 */
int32_t CoInitializeEx(void *reserved, uint32_t coInit)
{
    (void)reserved;
    (void)coInit;
    if (comInitialized)
        return S_FALSE;
    comInitialized = 1;
    return S_OK;
}
