/*
 * Stand-in for the Windows iphlpapi.dll functions that the device managers call (068's IphlpapiDll
 * CliGetIfEntry, read by 009's NetworkAdapter when an adapter appears; CliGetInterfaceInfo and
 * CliGetAdapterIndex, through which 009's NetworkAdapterAwareness and the NT service's DeviceManager
 * (024) find the adapters that are plugged in). Windows is a host these
 * machines lack; under Mono Galrotro.Base.dll.config maps "iphlpapi.dll" to this library.
 * The adapter the device manager asks for is the stand-in modem's USB RNDIS adapter
 * (stubs/QuickstartModem, DeviceAdapter): it answers as Windows does for that adapter while it is
 * plugged in, an Ethernet interface (IF_TYPE_ETHERNET_CSMACD) that is up (admin up, operational)
 * at the RNDIS link speed; its byte counters live in the modem and stay 0 here.
 * The adapters with an IP interface are those whose key the modem leaves under
 * HKLM\SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces while plugged in (Mono keeps HKLM as
 * folders under /etc/mono/registry/LocalMachine, key names in lower case); each is named
 * \DEVICE\TCPIP_{GUID} and numbered in name order after the machine's own interfaces.
 */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define TCPIP_INTERFACES "/etc/mono/registry/LocalMachine/system/currentcontrolset/services/tcpip/parameters/interfaces"
#define FIRST_INDEX 17
#define MAX_ADAPTERS 16

typedef struct
{
    uint32_t Index;
    uint16_t Name[128];
} IP_ADAPTER_INDEX_MAP;

static int compare_names(const void *a, const void *b)
{
    return strcmp((const char *)a, (const char *)b);
}

/* The GUIDs ({...}) of the plugged-in adapters, in name order. */
static int list_adapters(char guids[MAX_ADAPTERS][40])
{
    int count = 0;
    DIR *dir = opendir(TCPIP_INTERFACES);
    struct dirent *entry;
    if (dir == NULL)
        return 0;
    while ((entry = readdir(dir)) != NULL && count < MAX_ADAPTERS)
    {
        if (entry->d_name[0] != '{' || strlen(entry->d_name) != 38)
            continue;
        for (int i = 0; i < 39; i++)
            guids[count][i] = (char)toupper((unsigned char)entry->d_name[i]);
        count++;
    }
    closedir(dir);
    qsort(guids, count, sizeof guids[0], compare_names);
    return count;
}

static void adapter_name(const char *guid, uint16_t *name)
{
    const char *prefix = "\\DEVICE\\TCPIP_";
    int n = 0;
    for (const char *c = prefix; *c; c++)
        name[n++] = (uint16_t)*c;
    for (const char *c = guid; *c; c++)
        name[n++] = (uint16_t)*c;
    name[n] = 0;
}

uint32_t GetInterfaceInfo(uint8_t *table, uint32_t *size)
{
    char guids[MAX_ADAPTERS][40];
    int count = list_adapters(guids);
    uint32_t needed = 4 + count * (uint32_t)sizeof(IP_ADAPTER_INDEX_MAP);
    if (count == 0)
        return 232;             /* ERROR_NO_DATA */
    if (table == NULL || *size < needed)
    {
        *size = needed;
        return 122;             /* ERROR_INSUFFICIENT_BUFFER */
    }
    memcpy(table, &count, 4);
    IP_ADAPTER_INDEX_MAP *maps = (IP_ADAPTER_INDEX_MAP *)(table + 4);
    for (int i = 0; i < count; i++)
    {
        maps[i].Index = FIRST_INDEX + i;
        adapter_name(guids[i], maps[i].Name);
    }
    return 0;                   /* NO_ERROR */
}

uint32_t GetAdapterIndex(const uint16_t *adapterName, uint32_t *index)
{
    char guids[MAX_ADAPTERS][40];
    int count = list_adapters(guids);
    uint16_t name[128];
    for (int i = 0; i < count; i++)
    {
        adapter_name(guids[i], name);
        int j = 0;
        while (name[j] && adapterName[j] && toupper(adapterName[j]) == name[j])
            j++;
        if (name[j] == 0 && adapterName[j] == 0)
        {
            *index = FIRST_INDEX + i;
            return 0;           /* NO_ERROR */
        }
    }
    return 2;                   /* ERROR_FILE_NOT_FOUND */
}

typedef struct
{
    uint16_t wszName[256];
    uint32_t dwIndex, dwType, dwMtu, dwSpeed, dwPhysAddrLen;
    uint8_t bPhysAddr[8];
    uint32_t dwAdminStatus, dwOperStatus, dwLastChange;
    uint32_t dwInOctets, dwInUcastPkts, dwInNUcastPkts, dwInDiscards, dwInErrors, dwInUnknownProtos;
    uint32_t dwOutOctets, dwOutUcastPkts, dwOutNUcastPkts, dwOutDiscards, dwOutErrors, dwOutQLen;
    uint32_t dwDescrLen;
    uint8_t bDescr[256];
} MIB_IFROW;

uint32_t GetIfEntry(MIB_IFROW *row)
{
    uint32_t index = row->dwIndex;
    memset(row, 0, sizeof *row);
    row->dwIndex = index;
    row->dwType = 6;            /* IF_TYPE_ETHERNET_CSMACD */
    row->dwMtu = 1500;
    row->dwSpeed = 100000000;   /* 100 Mbit/s */
    row->dwAdminStatus = 1;     /* up */
    row->dwOperStatus = 5;      /* IF_OPER_STATUS_OPERATIONAL */
    return 0;                   /* NO_ERROR */
}
