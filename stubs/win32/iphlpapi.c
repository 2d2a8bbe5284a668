/*
 * Stand-in for the Windows iphlpapi.dll function that the device manager calls (068's IphlpapiDll
 * CliGetIfEntry, read by 009's NetworkAdapter when an adapter appears). Windows is a host these
 * machines lack; under Mono Galrotro.Base.dll.config maps "iphlpapi.dll" to this library.
 * The adapter the device manager asks for is the stand-in modem's USB RNDIS adapter
 * (stubs/QuickstartModem, DeviceAdapter): it answers as Windows does for that adapter while it is
 * plugged in, an Ethernet interface (IF_TYPE_ETHERNET_CSMACD) that is up (admin up, operational)
 * at the RNDIS link speed; its byte counters live in the modem and stay 0 here.
 */
#include <stdint.h>
#include <string.h>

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
