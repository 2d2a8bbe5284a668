/*
 * Stand-in for the Windows cfgmgr32.dll functions that walk the device tree, as 068's Cfgmgr32Dll
 * calls them on the NT service's device detection path (024's DeviceManager: GatherDeviceInfo and
 * the device-change handler): CM_Locate_DevNodeW, CM_Get_Parent and CM_Get_Device_IDW. Windows
 * is a host these machines lack; under Mono Galrotro.Base.dll.config maps "cfgmgr32.dll" to this
 * library.
 * The tree is what plugged-in devices leave in the registry (Mono's store of HKLM, standin.h): a
 * device is present while its key SYSTEM\CurrentControlSet\Enum\<instance ID> exists (the stand-in
 * modem, stubs/QuickstartModem's DeviceAdapter, writes and deletes its keys as it is plugged in and
 * out). A devnode handle names one instance ID for the life of the process. The parent of a device
 * whose instance part Windows built from its parent's prefix (a USB composite device's interface,
 * e.g. USB\VID_12D1&PID_1F01&MI_00\6&1&0&0000) is the present device whose Enum key holds that
 * ParentIdPrefix ("6&1&0"); a device with no such parent here (its hub is not in the registry)
 * has none.
 */
#include "standin.h"
#include <dirent.h>
#include <pthread.h>
#include <strings.h>

#define CR_SUCCESS 0x00u
#define CR_INVALID_POINTER 0x03u
#define CR_INVALID_DEVNODE 0x05u
#define CR_NO_SUCH_DEVNODE 0x0Du
#define CR_BUFFER_SMALL 0x1Au

#define MAX_DEVICE_ID_LEN 200
#define MAX_DEVNODES 256

static pthread_mutex_t devnodeLock = PTHREAD_MUTEX_INITIALIZER;
static char devnodes[MAX_DEVNODES][MAX_DEVICE_ID_LEN + 1];
static uint32_t devnodeCount;

/* The devnode handle of an instance ID (1, 2, ... in the order first asked for; 0 when full). */
uint32_t DeviceNode(const char *instanceId)
{
    uint32_t handle = 0;
    pthread_mutex_lock(&devnodeLock);
    for (uint32_t i = 0; i < devnodeCount && handle == 0; i++)
    {
        if (strcasecmp(devnodes[i], instanceId) == 0)
        {
            handle = i + 1;
        }
    }
    if (handle == 0 && devnodeCount < MAX_DEVNODES)
    {
        snprintf(devnodes[devnodeCount], sizeof devnodes[0], "%s", instanceId);
        handle = ++devnodeCount;
    }
    pthread_mutex_unlock(&devnodeLock);
    return handle;
}

/* The instance ID of a devnode handle; 0 for a handle never given out. */
static int DeviceId(uint32_t handle, char *instanceId)
{
    int found = 0;
    pthread_mutex_lock(&devnodeLock);
    if (handle >= 1 && handle <= devnodeCount)
    {
        strcpy(instanceId, devnodes[handle - 1]);
        found = 1;
    }
    pthread_mutex_unlock(&devnodeLock);
    return found;
}

uint32_t CM_Locate_DevNodeW(uint32_t *devInst, const uint16_t *deviceId, uint32_t flags)
{
    char instanceId[MAX_DEVICE_ID_LEN * 3 + 1];
    (void)flags;                /* CM_LOCATE_DEVNODE_NORMAL: present devices only */
    if (devInst == NULL)
    {
        return CR_INVALID_POINTER;
    }
    *devInst = 0;
    Utf16ToUtf8(deviceId, instanceId, sizeof instanceId);
    if (instanceId[0] == 0 || !DevicePresent(instanceId))
    {
        return CR_NO_SUCH_DEVNODE;
    }
    *devInst = DeviceNode(instanceId);
    return (*devInst == 0) ? CR_NO_SUCH_DEVNODE : CR_SUCCESS;
}

uint32_t CM_Get_Parent(uint32_t *parentDevInst, uint32_t devInst, uint32_t flags)
{
    char instanceId[MAX_DEVICE_ID_LEN + 1];
    (void)flags;
    if (parentDevInst == NULL)
    {
        return CR_INVALID_POINTER;
    }
    *parentDevInst = 0;
    if (!DeviceId(devInst, instanceId))
    {
        return CR_INVALID_DEVNODE;
    }
    if (!DevicePresent(instanceId))
    {
        return CR_NO_SUCH_DEVNODE;
    }
    /* The prefix: the instance part (after the last '\') without its last "&address". */
    char *instancePart = strrchr(instanceId, '\\');
    char *address = (instancePart == NULL) ? NULL : strrchr(instancePart, '&');
    if (address == NULL)
    {
        return CR_NO_SUCH_DEVNODE;
    }
    *address = 0;
    const char *prefix = instancePart + 1;

    char enumFolder[1024];
    RegistryKeyFolder(ENUM_KEY, enumFolder, sizeof enumFolder);
    uint32_t result = CR_NO_SUCH_DEVNODE;
    DIR *enumerators = opendir(enumFolder);
    struct dirent *enumerator;
    while (result != CR_SUCCESS && enumerators != NULL && (enumerator = readdir(enumerators)) != NULL)
    {
        char enumeratorFolder[1300];
        snprintf(enumeratorFolder, sizeof enumeratorFolder, "%s/%s", enumFolder, enumerator->d_name);
        DIR *devices = (enumerator->d_name[0] == '.') ? NULL : opendir(enumeratorFolder);
        struct dirent *device;
        while (result != CR_SUCCESS && devices != NULL && (device = readdir(devices)) != NULL)
        {
            char deviceFolder[1600];
            snprintf(deviceFolder, sizeof deviceFolder, "%s/%s", enumeratorFolder, device->d_name);
            DIR *instances = (device->d_name[0] == '.') ? NULL : opendir(deviceFolder);
            struct dirent *instance;
            while (result != CR_SUCCESS && instances != NULL && (instance = readdir(instances)) != NULL)
            {
                char instanceFolder[1900];
                char parentIdPrefix[MAX_DEVICE_ID_LEN + 1];
                snprintf(instanceFolder, sizeof instanceFolder, "%s/%s", deviceFolder, instance->d_name);
                if (instance->d_name[0] != '.'
                    && RegistryString(instanceFolder, "ParentIdPrefix", parentIdPrefix, sizeof parentIdPrefix)
                    && strcasecmp(parentIdPrefix, prefix) == 0)
                {
                    /* Instance IDs are upper case, as the device-change broadcasts give them. */
                    char parentId[MAX_DEVICE_ID_LEN + 1];
                    snprintf(parentId, sizeof parentId, "%s\\%s\\%s", enumerator->d_name, device->d_name, instance->d_name);
                    for (char *c = parentId; *c != 0; c++)
                    {
                        *c = (char)toupper((unsigned char)*c);
                    }
                    *parentDevInst = DeviceNode(parentId);
                    result = (*parentDevInst == 0) ? CR_NO_SUCH_DEVNODE : CR_SUCCESS;
                }
            }
            if (instances != NULL)
            {
                closedir(instances);
            }
        }
        if (devices != NULL)
        {
            closedir(devices);
        }
    }
    if (enumerators != NULL)
    {
        closedir(enumerators);
    }
    return result;
}

uint32_t CM_Get_Device_IDW(uint32_t devInst, uint16_t *buffer, uint32_t bufferLength, uint32_t flags)
{
    char instanceId[MAX_DEVICE_ID_LEN + 1];
    (void)flags;
    if (buffer == NULL)
    {
        return CR_INVALID_POINTER;
    }
    if (!DeviceId(devInst, instanceId))
    {
        return CR_INVALID_DEVNODE;
    }
    if (strlen(instanceId) + 1 > bufferLength)
    {
        return CR_BUFFER_SMALL;
    }
    Utf8ToUtf16(instanceId, buffer, bufferLength);
    return CR_SUCCESS;
}
