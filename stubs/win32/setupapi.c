/*
 * Stand-in for the Windows setupapi.dll functions that list device instances, as 068's SetupapiDll
 * calls them on the NT service's device detection path (024's DeviceManager.GatherDeviceInfo, for
 * each important GUID of the device lookup table): SetupDiGetClassDevsW for the present devices
 * with an interface of a device interface class (DIGCF_DEVICEINTERFACE | DIGCF_PRESENT), then
 * SetupDiEnumDeviceInfo, SetupDiGetDeviceInstanceIdW and SetupDiDestroyDeviceInfoList. Windows is
 * a host these machines lack; under Mono Galrotro.Base.dll.config maps "setupapi.dll" to this
 * library.
 * The interfaces are those that plugged-in devices leave in the registry (Mono's store of HKLM,
 * standin.h), as Windows registers them: a key per interface under
 * SYSTEM\CurrentControlSet\Control\DeviceClasses\{interface class GUID}, whose value
 * DeviceInstance names the device (the stand-in modem, stubs/QuickstartModem's DeviceAdapter,
 * writes them for its USB device and its network adapter). A device is present while its Enum key
 * exists; its devnode is the one cfgmgr32.c gives. Lists by setup class (without
 * DIGCF_DEVICEINTERFACE), which the service does not ask for, are not served.
 * The errors are passed as Mono reads SetLastError: in errno.
 */
#include "standin.h"
#include <dirent.h>
#include <errno.h>
#include <stdlib.h>
#include <strings.h>

#define DIGCF_PRESENT 0x02u
#define DIGCF_DEVICEINTERFACE 0x10u
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_INVALID_FLAGS 1004
#define ERROR_INVALID_USER_BUFFER 1784

#define MAX_DEVICE_ID_LEN 200
#define DEVICE_CLASSES_KEY "SYSTEM\\CurrentControlSet\\Control\\DeviceClasses\\"

typedef struct
{
    uint32_t cbSize;
    uint8_t ClassGuid[16];
    uint32_t DevInst;
    uintptr_t Reserved;
} SP_DEVINFO_DATA;

/* A device information set: the instance IDs listed. */
typedef struct
{
    int count;
    char ids[64][MAX_DEVICE_ID_LEN + 1];
} DeviceInfoSet;

void *SetupDiGetClassDevsW(const uint8_t *classGuid, const uint16_t *enumerator, void *hwndParent, uint32_t flags)
{
    (void)hwndParent;
    if (!(flags & DIGCF_DEVICEINTERFACE) || classGuid == NULL)
    {
        errno = ERROR_INVALID_FLAGS;
        return (void *)-1;      /* INVALID_HANDLE_VALUE */
    }
    char prefix[MAX_DEVICE_ID_LEN + 1];
    Utf16ToUtf8(enumerator, prefix, sizeof prefix);

    /* The class key: {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx} from the GUID's bytes. */
    char key[256];
    char classFolder[1024];
    const uint8_t *g = classGuid;
    snprintf(key, sizeof key, "%s{%02x%02x%02x%02x-%02x%02x-%02x%02x-%02x%02x-%02x%02x%02x%02x%02x%02x}", DEVICE_CLASSES_KEY,
             g[3], g[2], g[1], g[0], g[5], g[4], g[7], g[6], g[8], g[9], g[10], g[11], g[12], g[13], g[14], g[15]);
    RegistryKeyFolder(key, classFolder, sizeof classFolder);

    DeviceInfoSet *set = calloc(1, sizeof *set);
    if (set == NULL)
    {
        errno = 8;              /* ERROR_NOT_ENOUGH_MEMORY */
        return (void *)-1;
    }
    DIR *interfaces = opendir(classFolder);
    struct dirent *entry;
    while (interfaces != NULL && (entry = readdir(interfaces)) != NULL && set->count < 64)
    {
        char interfaceFolder[1300];
        char instanceId[MAX_DEVICE_ID_LEN + 1];
        size_t prefixLength = strlen(prefix);
        snprintf(interfaceFolder, sizeof interfaceFolder, "%s/%s", classFolder, entry->d_name);
        if (entry->d_name[0] == '.'
            || !RegistryString(interfaceFolder, "DeviceInstance", instanceId, sizeof instanceId)
            || ((flags & DIGCF_PRESENT) && !DevicePresent(instanceId))
            || (prefixLength > 0 && (strncasecmp(instanceId, prefix, prefixLength) != 0 || instanceId[prefixLength] != '\\')))
        {
            continue;
        }
        int listed = 0;
        for (int i = 0; i < set->count; i++)
        {
            listed |= (strcasecmp(set->ids[i], instanceId) == 0);
        }
        if (!listed)
        {
            strcpy(set->ids[set->count++], instanceId);
        }
    }
    if (interfaces != NULL)
    {
        closedir(interfaces);
    }
    return set;
}

int SetupDiEnumDeviceInfo(void *deviceInfoSet, uint32_t memberIndex, SP_DEVINFO_DATA *deviceInfoData)
{
    DeviceInfoSet *set = deviceInfoSet;
    if (deviceInfoData == NULL || deviceInfoData->cbSize != sizeof(SP_DEVINFO_DATA))
    {
        errno = ERROR_INVALID_USER_BUFFER;
        return 0;
    }
    if (memberIndex >= (uint32_t)set->count)
    {
        errno = ERROR_NO_MORE_ITEMS;
        return 0;
    }
    /* The device's setup class, from its Enum key's ClassGUID. */
    char key[512];
    char folder[1024];
    char classGuid[64];
    unsigned int d1, d2, d3, d4[8];
    memset(deviceInfoData->ClassGuid, 0, 16);
    snprintf(key, sizeof key, "%s%s", ENUM_KEY, set->ids[memberIndex]);
    RegistryKeyFolder(key, folder, sizeof folder);
    if (RegistryString(folder, "ClassGUID", classGuid, sizeof classGuid)
        && sscanf(classGuid, "{%8x-%4x-%4x-%2x%2x-%2x%2x%2x%2x%2x%2x}", &d1, &d2, &d3,
                  &d4[0], &d4[1], &d4[2], &d4[3], &d4[4], &d4[5], &d4[6], &d4[7]) == 11)
    {
        uint8_t *g = deviceInfoData->ClassGuid;
        g[0] = (uint8_t)d1, g[1] = (uint8_t)(d1 >> 8), g[2] = (uint8_t)(d1 >> 16), g[3] = (uint8_t)(d1 >> 24);
        g[4] = (uint8_t)d2, g[5] = (uint8_t)(d2 >> 8), g[6] = (uint8_t)d3, g[7] = (uint8_t)(d3 >> 8);
        for (int i = 0; i < 8; i++)
        {
            g[8 + i] = (uint8_t)d4[i];
        }
    }
    deviceInfoData->DevInst = DeviceNode(set->ids[memberIndex]);
    deviceInfoData->Reserved = memberIndex + 1;
    return 1;
}

int SetupDiGetDeviceInstanceIdW(void *deviceInfoSet, const SP_DEVINFO_DATA *deviceInfoData, uint16_t *deviceInstanceId,
                                uint32_t deviceInstanceIdSize, uint32_t *requiredSize)
{
    DeviceInfoSet *set = deviceInfoSet;
    if (deviceInfoData == NULL || deviceInfoData->Reserved < 1 || deviceInfoData->Reserved > (uintptr_t)set->count)
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    const char *instanceId = set->ids[deviceInfoData->Reserved - 1];
    uint32_t needed = (uint32_t)strlen(instanceId) + 1;
    if (requiredSize != NULL)
    {
        *requiredSize = needed;
    }
    if (deviceInstanceId == NULL || deviceInstanceIdSize < needed)
    {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    Utf8ToUtf16(instanceId, deviceInstanceId, deviceInstanceIdSize);
    return 1;
}

int SetupDiDestroyDeviceInfoList(void *deviceInfoSet)
{
    free(deviceInfoSet);
    return 1;
}
