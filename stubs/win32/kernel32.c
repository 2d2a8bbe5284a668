/*
 * Stand-in for the Windows kernel32.dll functions that the product's code calls through
 * DllImport on a path that a job needs. Windows is a host these machines lack; under Mono
 * each assembly's NAME.dll.config maps "kernel32.dll" to this library (libgalrotrowin32.so).
 * Only the functions listed here are provided.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <pthread.h>
#include <semaphore.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <sys/syscall.h>

#define WAIT_OBJECT_0 0u
#define WAIT_TIMEOUT 258u
#define WAIT_FAILED 0xFFFFFFFFu
#define INFINITE 0xFFFFFFFFu
#define PAGE_READONLY 0x02u
#define PAGE_READWRITE 0x04u
#define FILE_MAP_WRITE 0x0002u
#define FILE_MAP_READ 0x0004u
/* Views start at multiples of the Win32 allocation granularity. */
#define ALLOCATION_GRANULARITY 65536

/* Marks the kind of object a handle of this library points to. */
#define KIND_SEMAPHORE 0x414d4553u
#define KIND_FILE_MAPPING 0x5050414du

/*
 * What a HANDLE of this library points to: a named semaphore or a named file mapping. POSIX
 * names outlive their handles, so the name is removed when the handle that created it closes.
 */
typedef struct Handle
{
    uint32_t kind;
    int created;
    int writable;
    sem_t *semaphore;
    int file;
    char name[NAME_MAX - 4];
} Handle;

/* A view made by MapViewOfFile, kept so that UnmapViewOfFile knows its size. */
typedef struct View
{
    void *address;
    size_t size;
    struct View *next;
} View;

static View *views;
static pthread_mutex_t viewsLock = PTHREAD_MUTEX_INITIALIZER;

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

/*
 * A new handle of the given kind for a Win32 object name (UTF-16): the POSIX name is "/" and
 * the name in UTF-8, with '\\' and '/' as '_' ("Global\\X.Full" gives "/Global_X.Full").
 * NULL for a missing, empty or too long name.
 */
static Handle *NewHandle(uint32_t kind, const uint16_t *name)
{
    Handle *handle;
    size_t length = 1;
    if (name == NULL || *name == 0 || (handle = calloc(1, sizeof(Handle))) == NULL)
    {
        return NULL;
    }

    handle->kind = kind;
    handle->file = -1;
    handle->name[0] = '/';
    for (; *name != 0; name++)
    {
        uint16_t c = (*name == '\\' || *name == '/') ? '_' : *name;
        if (length + 4 > sizeof(handle->name))
        {
            free(handle);
            return NULL;
        }

        if (c < 0x80)
        {
            handle->name[length++] = (char)c;
        }
        else if (c < 0x800)
        {
            handle->name[length++] = (char)(0xC0 | (c >> 6));
            handle->name[length++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            handle->name[length++] = (char)(0xE0 | (c >> 12));
            handle->name[length++] = (char)(0x80 | ((c >> 6) & 0x3F));
            handle->name[length++] = (char)(0x80 | (c & 0x3F));
        }
    }

    return handle;
}

/* The handle if it is one of this library of the given kind, else NULL. */
static Handle *HandleOf(void *object, uint32_t kind)
{
    Handle *handle = object;
    return (handle != NULL && handle != (void *)(intptr_t)-1 && handle->kind == kind) ? handle : NULL;
}

/*
 * Creates the named semaphore with the initial count, or opens it if it exists (the counts are
 * then ignored). The security attributes are not read; the objects are made for the owner.
 * POSIX semaphores have no maximum: it bounds the initial count here, not ReleaseSemaphore.
 */
void *CreateSemaphoreW(void *semaphoreAttributes, int32_t initialCount, int32_t maximumCount, const uint16_t *name)
{
    Handle *handle;
    if (initialCount < 0 || maximumCount <= 0 || initialCount > maximumCount
        || (handle = NewHandle(KIND_SEMAPHORE, name)) == NULL)
    {
        return NULL;
    }

    handle->semaphore = sem_open(handle->name, O_CREAT | O_EXCL, 0600, (unsigned int)initialCount);
    if (handle->semaphore != SEM_FAILED)
    {
        handle->created = 1;
    }
    else if (errno == EEXIST)
    {
        handle->semaphore = sem_open(handle->name, 0);
    }

    if (handle->semaphore == SEM_FAILED)
    {
        free(handle);
        return NULL;
    }

    return handle;
}

/* Opens an existing named semaphore; NULL when there is none. */
void *OpenSemaphoreW(uint32_t desiredAccess, int32_t inheritHandle, const uint16_t *name)
{
    Handle *handle = NewHandle(KIND_SEMAPHORE, name);
    if (handle == NULL)
    {
        return NULL;
    }

    handle->semaphore = sem_open(handle->name, 0);
    if (handle->semaphore == SEM_FAILED)
    {
        free(handle);
        return NULL;
    }

    return handle;
}

/*
 * Waits until the semaphore can be decremented or the milliseconds pass (INFINITE waits for
 * ever): WAIT_OBJECT_0, WAIT_TIMEOUT, or WAIT_FAILED for any other handle or error.
 */
uint32_t WaitForSingleObject(void *object, uint32_t milliseconds)
{
    Handle *handle = HandleOf(object, KIND_SEMAPHORE);
    struct timespec deadline;
    int result;
    if (handle == NULL || clock_gettime(CLOCK_REALTIME, &deadline) != 0)
    {
        return WAIT_FAILED;
    }

    deadline.tv_sec += milliseconds / 1000;
    deadline.tv_nsec += (long)(milliseconds % 1000) * 1000000L;
    if (deadline.tv_nsec >= 1000000000L)
    {
        deadline.tv_sec++;
        deadline.tv_nsec -= 1000000000L;
    }

    do
    {
        result = (milliseconds == INFINITE) ? sem_wait(handle->semaphore) : sem_timedwait(handle->semaphore, &deadline);
    }
    while (result != 0 && errno == EINTR);

    if (result == 0)
    {
        return WAIT_OBJECT_0;
    }

    return (errno == ETIMEDOUT) ? WAIT_TIMEOUT : WAIT_FAILED;
}

/* Raises the semaphore's count by releaseCount and gives the count before; 0 on failure. */
int32_t ReleaseSemaphore(void *object, int32_t releaseCount, int32_t *previousCount)
{
    Handle *handle = HandleOf(object, KIND_SEMAPHORE);
    int value;
    int32_t i;
    if (handle == NULL || releaseCount <= 0 || sem_getvalue(handle->semaphore, &value) != 0)
    {
        return 0;
    }

    for (i = 0; i < releaseCount; i++)
    {
        if (sem_post(handle->semaphore) != 0)
        {
            return 0;
        }
    }

    if (previousCount != NULL)
    {
        *previousCount = value;
    }

    return 1;
}

/*
 * Creates a named mapping of the given size backed by the paging file (file is
 * INVALID_HANDLE_VALUE; a shared memory object here), or opens it if it exists (the size is
 * then ignored). PAGE_READONLY and PAGE_READWRITE are the protections known.
 */
void *CreateFileMappingW(void *file, void *fileMappingAttributes, uint32_t protect, uint32_t maximumSizeHigh, uint32_t maximumSizeLow, const uint16_t *name)
{
    Handle *handle;
    off_t size = (off_t)(((uint64_t)maximumSizeHigh << 32) | maximumSizeLow);
    uint32_t pageProtection = protect & 0xFFu;
    if (file != (void *)(intptr_t)-1 || size == 0
        || (pageProtection != PAGE_READONLY && pageProtection != PAGE_READWRITE)
        || (handle = NewHandle(KIND_FILE_MAPPING, name)) == NULL)
    {
        return NULL;
    }

    handle->writable = (pageProtection == PAGE_READWRITE);
    handle->file = shm_open(handle->name, O_RDWR | O_CREAT | O_EXCL, 0600);
    if (handle->file >= 0)
    {
        handle->created = 1;
        if (ftruncate(handle->file, size) != 0)
        {
            close(handle->file);
            shm_unlink(handle->name);
            free(handle);
            return NULL;
        }
    }
    else if (errno == EEXIST)
    {
        handle->file = shm_open(handle->name, handle->writable ? O_RDWR : O_RDONLY, 0);
    }

    if (handle->file < 0)
    {
        free(handle);
        return NULL;
    }

    return handle;
}

/* Opens an existing named mapping for the access asked (FILE_MAP_WRITE or FILE_MAP_READ). */
void *OpenFileMappingW(uint32_t desiredAccess, int32_t inheritHandle, const uint16_t *name)
{
    Handle *handle;
    if ((desiredAccess & (FILE_MAP_WRITE | FILE_MAP_READ)) == 0
        || (handle = NewHandle(KIND_FILE_MAPPING, name)) == NULL)
    {
        return NULL;
    }

    handle->writable = (desiredAccess & FILE_MAP_WRITE) != 0;
    handle->file = shm_open(handle->name, handle->writable ? O_RDWR : O_RDONLY, 0);
    if (handle->file < 0)
    {
        free(handle);
        return NULL;
    }

    return handle;
}

/*
 * Maps the given bytes of the mapping from the offset (0 bytes: to its end) into memory, for
 * reading and writing with FILE_MAP_WRITE or reading with FILE_MAP_READ; NULL on failure.
 */
void *MapViewOfFile(void *fileMappingObject, uint32_t desiredAccess, uint32_t fileOffsetHigh, uint32_t fileOffsetLow, size_t numberOfBytesToMap)
{
    Handle *handle = HandleOf(fileMappingObject, KIND_FILE_MAPPING);
    off_t offset = (off_t)(((uint64_t)fileOffsetHigh << 32) | fileOffsetLow);
    struct stat status;
    int protection;
    void *address;
    View *view;
    if (handle == NULL || fstat(handle->file, &status) != 0
        || offset % ALLOCATION_GRANULARITY != 0 || offset >= status.st_size)
    {
        return NULL;
    }

    if ((desiredAccess & FILE_MAP_WRITE) != 0 && handle->writable)
    {
        protection = PROT_READ | PROT_WRITE;
    }
    else if ((desiredAccess & (FILE_MAP_WRITE | FILE_MAP_READ)) == FILE_MAP_READ)
    {
        protection = PROT_READ;
    }
    else
    {
        return NULL;
    }

    if (numberOfBytesToMap == 0)
    {
        numberOfBytesToMap = (size_t)(status.st_size - offset);
    }

    if (numberOfBytesToMap > (size_t)(status.st_size - offset) || (view = malloc(sizeof(View))) == NULL)
    {
        return NULL;
    }

    address = mmap(NULL, numberOfBytesToMap, protection, MAP_SHARED, handle->file, offset);
    if (address == MAP_FAILED)
    {
        free(view);
        return NULL;
    }

    view->address = address;
    view->size = numberOfBytesToMap;
    pthread_mutex_lock(&viewsLock);
    view->next = views;
    views = view;
    pthread_mutex_unlock(&viewsLock);
    return address;
}

/* Unmaps a view that MapViewOfFile gave; 0 for any other address. */
int32_t UnmapViewOfFile(void *baseAddress)
{
    View **link;
    View *view = NULL;
    pthread_mutex_lock(&viewsLock);
    for (link = &views; *link != NULL; link = &(*link)->next)
    {
        if ((*link)->address == baseAddress)
        {
            view = *link;
            *link = view->next;
            break;
        }
    }

    pthread_mutex_unlock(&viewsLock);
    if (view == NULL)
    {
        return 0;
    }

    munmap(view->address, view->size);
    free(view);
    return 1;
}

/*
 * Closes a semaphore or file mapping handle; views of a mapping stay until unmapped. The
 * handle that created the object removes its name.
 */
int32_t CloseHandle(void *object)
{
    Handle *handle = HandleOf(object, KIND_SEMAPHORE);
    if (handle != NULL)
    {
        sem_close(handle->semaphore);
        if (handle->created)
        {
            sem_unlink(handle->name);
        }
    }
    else if ((handle = HandleOf(object, KIND_FILE_MAPPING)) != NULL)
    {
        close(handle->file);
        if (handle->created)
        {
            shm_unlink(handle->name);
        }
    }
    else
    {
        return 0;
    }

    handle->kind = 0;
    free(handle);
    return 1;
}

/* Stands for the image of the running program: the handle GetModuleHandleW(NULL) gives. */
static const char programModule = 0;

/*
 * The handle of the running program for a null name; modules that LoadLibraryW loads are not
 * looked up by name, so for any name the answer is NULL.
 */
void *GetModuleHandleW(const uint16_t *moduleName)
{
    return moduleName == NULL ? (void *)&programModule : NULL;
}

#define ERROR_MOD_NOT_FOUND 126
#define ERROR_PROC_NOT_FOUND 127

/*
 * The Windows DLLs that the code loads at run time (LoadLibraryW and GetProcAddress, where no
 * dllmap applies) and whose stand-ins are in this library: 068's WlanapiDll loads wlanapi.dll
 * (wlanapi.c).
 */
static const char *const standInModules[] = { "wlanapi.dll" };

/*
 * Loads a module by file name: a DLL that this library stands in for gives this library;
 * any other is not on this machine (NULL, last error ERROR_MOD_NOT_FOUND).
 */
void *LoadLibraryW(const uint16_t *fileName)
{
    const uint16_t *name = fileName;
    Dl_info info;
    size_t i;
    for (const uint16_t *c = fileName; c != NULL && *c != 0; c++)
    {
        if (*c == '\\' || *c == '/')
        {
            name = c + 1;
        }
    }
    for (i = 0; name != NULL && i < sizeof standInModules / sizeof standInModules[0]; i++)
    {
        const char *module = standInModules[i];
        size_t k = 0;
        while (module[k] != 0 && name[k] < 0x80 && (name[k] | 0x20) == (module[k] | 0x20))
        {
            k++;
        }
        if (module[k] == 0 && name[k] == 0 && dladdr((void *)LoadLibraryW, &info) != 0)
        {
            void *handle = dlopen(info.dli_fname, RTLD_NOW);
            if (handle != NULL)
            {
                return handle;
            }
        }
    }

    errno = ERROR_MOD_NOT_FOUND;
    return NULL;
}

/* A function of a module that LoadLibraryW loaded (NULL, last error ERROR_PROC_NOT_FOUND). */
void *GetProcAddress(void *module, const char *procName)
{
    void *function = dlsym(module, procName);
    if (function == NULL)
    {
        errno = ERROR_PROC_NOT_FOUND;
    }
    return function;
}

/* Releases a module that LoadLibraryW loaded. */
int32_t FreeLibrary(void *module)
{
    return dlclose(module) == 0 ? 1 : 0;
}
