/*
 * Stand-in for the Windows kernel32.dll functions that the product's code calls through
 * DllImport on a path that a job needs. Windows is a host these machines lack; under Mono
 * each assembly's NAME.dll.config maps "kernel32.dll" to this library (libgalrotrowin32.so).
 * Only the functions listed here are provided.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <time.h>
#include <unistd.h>
#include <sys/syscall.h>

/* The id of the calling thread, as GetCurrentThreadId gives it. */
int32_t GetCurrentThreadId(void)
{
    return (int32_t)syscall(SYS_gettid);
}

/* A monotonic counter in ticks of QueryPerformanceFrequency (nanoseconds). */
int32_t QueryPerformanceCounter(int64_t *performanceCount)
{
    struct timespec now;
    if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
    {
        return 0;
    }

    *performanceCount = (int64_t)now.tv_sec * 1000000000LL + now.tv_nsec;
    return 1;
}

/* Ticks per second of QueryPerformanceCounter. */
int32_t QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000LL;
    return 1;
}
