/*
 * Stand-in for Windows' WLAN service (WlanSvc) and the wireless adapter it drives, as the
 * wlanapi.dll functions that 068's WlanapiDll loads by name (LoadLibraryW and GetProcAddress,
 * which the kernel32 stand-in answers with this library) and calls: WlanOpenHandle,
 * WlanCloseHandle, WlanFreeMemory, WlanEnumInterfaces, WlanGetAvailableNetworkList,
 * WlanGetProfileList, WlanGetProfile, WlanSetProfile, WlanDeleteProfile, WlanSetProfileList,
 * WlanSetProfilePosition, WlanConnect, WlanDisconnect, WlanRegisterNotification,
 * WlanGetSecuritySettings, WlanSetSecuritySettings. Windows is a host these machines lack.
 *
 * - One wireless interface, INTERFACE_GUID below.
 * - The networks in range are read at every call from Wlansvc/Networks.txt in the folder of
 *   this library (out/, shipped from stubs/win32/setup/): up to 64 lines
 *   "SSID|signal quality 0-100|authentication/encryption|key", authentication and encryption
 *   named as in a WLAN profile (open, shared, WPA, WPAPSK, WPA2, WPA2PSK / none, WEP, TKIP, AES),
 *   the key being the one the network's access point takes; '#' starts a comment line.
 * - The all-user profiles, in their order of preference, are the files Wlansvc/Profiles/1.xml,
 *   2.xml, ... beside it, each the XML WlanSetProfile got. A new profile goes first, an
 *   overwritten one keeps its place. WlanGetProfile gives the XML as it was stored.
 * - A network is listed once without a profile and once for each profile of its SSID.
 * - Connecting (profile mode) answers at once and goes on in a thread of its own, as on Windows:
 *   the clients registered for ACM notifications get connection_start, then connection_complete
 *   when the profile's SSID is in range with the profile's authentication and encryption and
 *   the profile's key is the network's; else connection_attempt_fail and connection_complete
 *   with the reason (WLAN_REASON_CODE_NETWORK_NOT_AVAILABLE, _PROFILE_NOT_COMPATIBLE or, for a
 *   wrong key, _MSMSEC_PSK_MISMATCH_SUSPECTED). Connecting while connected, and WlanDisconnect,
 *   first send disconnecting and disconnected. The connection lasts as long as the process.
 * - The security descriptors of the securable objects are kept for the process; the access
 *   granted is write access to root, execute access to other users.
 */
#include "standin.h"
#include <errno.h>
#include <pthread.h>
#include <stdlib.h>
#include <strings.h>
#include <unistd.h>
#include <sys/stat.h>

#define ERROR_SUCCESS 0u
#define ERROR_ACCESS_DENIED 5u
#define ERROR_INVALID_HANDLE 6u
#define ERROR_NOT_ENOUGH_MEMORY 8u
#define ERROR_INVALID_PARAMETER 87u
#define ERROR_ALREADY_EXISTS 183u
#define ERROR_NOT_FOUND 1168u
#define ERROR_BAD_PROFILE 1206u

#define WLAN_NOTIFICATION_SOURCE_ACM 0x08u
#define ACM_CONNECTION_START 9u
#define ACM_CONNECTION_COMPLETE 10u
#define ACM_CONNECTION_ATTEMPT_FAIL 11u
#define ACM_DISCONNECTING 20u
#define ACM_DISCONNECTED 21u

#define WLAN_REASON_CODE_SUCCESS 0u
#define WLAN_REASON_CODE_PROFILE_NOT_COMPATIBLE 0x20002u
#define WLAN_REASON_CODE_NETWORK_NOT_AVAILABLE 0x2800Bu
#define WLAN_REASON_CODE_MSMSEC_PSK_MISMATCH_SUSPECTED 0x48014u
#define WLAN_REASON_CODE_INVALID_PROFILE_SCHEMA 0x80001u
#define WLAN_REASON_CODE_PROFILE_MISSING 0x80002u

#define WLAN_AVAILABLE_NETWORK_CONNECTED 0x01u
#define WLAN_AVAILABLE_NETWORK_HAS_PROFILE 0x02u
#define WLAN_INTERFACE_STATE_CONNECTED 1u
#define WLAN_INTERFACE_STATE_DISCONNECTED 4u
#define DOT11_BSS_TYPE_INFRASTRUCTURE 1u
#define DOT11_PHY_TYPE_HT 7u
#define WLAN_CONNECTION_MODE_PROFILE 0u
#define WLAN_READ_ACCESS 0x00020001u
#define WLAN_EXECUTE_ACCESS 0x00020021u
#define WLAN_WRITE_ACCESS 0x00070023u
#define WLAN_SECURABLE_OBJECTS 12
#define WLAN_OPCODE_VALUE_TYPE_QUERY_ONLY 0u
#define WLAN_OPCODE_VALUE_TYPE_SET_BY_USER 2u

#define MAX_NETWORKS 64
#define NAME_SIZE 768

typedef struct
{
    uint32_t data1;
    uint16_t data2, data3;
    uint8_t data4[8];
} GUID;

typedef struct
{
    uint32_t uSSIDLength;
    uint8_t ucSSID[32];
} DOT11_SSID;

typedef struct
{
    GUID InterfaceGuid;
    uint16_t strInterfaceDescription[256];
    uint32_t isState;
} WLAN_INTERFACE_INFO;

typedef struct
{
    uint16_t strProfileName[256];
    DOT11_SSID dot11Ssid;
    uint32_t dot11BssType, uNumberOfBssids, bNetworkConnectable, wlanNotConnectableReason;
    uint32_t uNumberOfPhyTypes, dot11PhyTypes[8], bMorePhyTypes, wlanSignalQuality;
    uint32_t bSecurityEnabled, dot11DefaultAuthAlgorithm, dot11DefaultCipherAlgorithm;
    uint32_t dwFlags, dwReserved;
} WLAN_AVAILABLE_NETWORK;

typedef struct
{
    uint16_t strProfileName[256];
    uint32_t dwFlags;
} WLAN_PROFILE_INFO;

/* The lists: item count, index of the current item, items. */
typedef struct
{
    uint32_t dwNumberOfItems, dwIndex;
} WLAN_LIST_HEADER;

typedef struct
{
    uint32_t NotificationSource, NotificationCode;
    GUID InterfaceGuid;
    uint32_t dwDataSize;
    void *pData;
} WLAN_NOTIFICATION_DATA;

typedef struct
{
    uint32_t wlanConnectionMode;
    uint16_t strProfileName[256];
    DOT11_SSID dot11Ssid;
    uint32_t dot11BssType;
    int32_t bSecurityEnabled;
    uint32_t wlanReasonCode, dwFlags;
    uint16_t strProfileXml[1];
} WLAN_CONNECTION_NOTIFICATION_DATA;

typedef struct
{
    uint32_t wlanConnectionMode;
    const uint16_t *strProfile;
    void *pDot11Ssid, *pDesiredBssidList;
    uint32_t dot11BssType, dwFlags;
} WLAN_CONNECTION_PARAMETERS;

typedef void (*WLAN_NOTIFICATION_CALLBACK)(WLAN_NOTIFICATION_DATA *data, void *context);

/* What a client handle points to. */
typedef struct Client
{
    struct Client *next;
    uint32_t sources;
    WLAN_NOTIFICATION_CALLBACK callback;
    void *context;
} Client;

typedef struct
{
    char ssid[33];
    uint32_t signal;
    char authentication[16], encryption[16], key[256];
} Network;

typedef struct
{
    char *xml;
    char name[NAME_SIZE], ssid[33], authentication[16], encryption[16], key[256];
} Profile;

/* A connect or disconnect, done in its own thread in the order of the calls. */
typedef struct
{
    int connect;
    unsigned long ticket;
    char profile[NAME_SIZE];
} Job;

static const GUID INTERFACE_GUID = { 0x9E3A6C1E, 0x7B2D, 0x4E58, { 0xA1, 0xC4, 0x5D, 0x0E, 0x8B, 0x7F, 0x2A, 0x61 } };
static const char INTERFACE_DESCRIPTION[] = "Stand-in Wireless LAN Adapter";
static const char DEFAULT_SDDL[] = "O:BAG:SYD:(A;;0x70023;;;BA)(A;;0x70023;;;SY)(A;;0x20021;;;AU)";

/* Guards the clients, the profile files, the connection and the security descriptors; held
   while the callbacks run, so that WlanCloseHandle waits for them. */
static pthread_mutex_t lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static Client *clients;
static int connected;
static Profile connection;
static char *securityDescriptors[WLAN_SECURABLE_OBJECTS];

static pthread_mutex_t jobsLock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t jobsTurn = PTHREAD_COND_INITIALIZER;
static unsigned long nextTicket, servingTicket;

static int IsClient(void *handle)
{
    for (Client *client = clients; client != NULL; client = client->next)
    {
        if (client == handle)
        {
            return 1;
        }
    }
    return 0;
}

/* ERROR_SUCCESS for a client handle of this library and the adapter's interface. */
static uint32_t CheckCall(void *handle, const GUID *interfaceGuid)
{
    if (!IsClient(handle))
    {
        return ERROR_INVALID_HANDLE;
    }
    if (interfaceGuid == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    return memcmp(interfaceGuid, &INTERFACE_GUID, sizeof(GUID)) == 0 ? ERROR_SUCCESS : ERROR_NOT_FOUND;
}

static uint32_t AuthAlgorithm(const char *name)
{
    static const char *const names[] = { "", "open", "shared", "WPA", "WPAPSK", "", "WPA2", "WPA2PSK" };
    for (uint32_t i = 1; i < sizeof names / sizeof names[0]; i++)
    {
        if (*names[i] != 0 && strcasecmp(name, names[i]) == 0)
        {
            return i;
        }
    }
    return 1;
}

static uint32_t CipherAlgorithm(const char *name)
{
    return strcasecmp(name, "WEP") == 0 ? 0x101u : strcasecmp(name, "TKIP") == 0 ? 0x02u
        : strcasecmp(name, "AES") == 0 ? 0x04u : 0x00u;
}

static int SecurityEnabled(const char *authentication, const char *encryption)
{
    return !(AuthAlgorithm(authentication) == 1 && CipherAlgorithm(encryption) == 0);
}

static void SetSsid(DOT11_SSID *ssid, const char *text)
{
    ssid->uSSIDLength = (uint32_t)strlen(text);
    memcpy(ssid->ucSSID, text, ssid->uSSIDLength);
}

/* Copies field (up to the separator '|' or the line end) into out, cut to fit. */
static const char *Field(const char *line, char *out, size_t size)
{
    size_t length = strcspn(line, "|\r\n");
    snprintf(out, size, "%.*s", (int)length, line);
    return line[length] == '|' ? line + length + 1 : line + length;
}

/* The networks in range, from Wlansvc/Networks.txt. */
static size_t ReadNetworks(Network *networks)
{
    char path[4096], line[1024], signal[16], security[40];
    size_t count = 0;
    FILE *file;
    StandInPath("Wlansvc/Networks.txt", path, sizeof path);
    if ((file = fopen(path, "r")) == NULL)
    {
        return 0;
    }
    while (count < MAX_NETWORKS && fgets(line, sizeof line, file) != NULL)
    {
        Network *network = &networks[count];
        const char *next;
        char *slash;
        if (line[0] == '#' || line[strspn(line, " \t\r\n")] == 0)
        {
            continue;
        }
        next = Field(line, network->ssid, sizeof network->ssid);
        next = Field(next, signal, sizeof signal);
        next = Field(next, security, sizeof security);
        Field(next, network->key, sizeof network->key);
        network->signal = (uint32_t)strtoul(signal, NULL, 10);
        if (network->signal > 100)
        {
            network->signal = 100;
        }
        slash = strchr(security, '/');
        snprintf(network->authentication, sizeof network->authentication, "%.*s",
                 (int)(slash != NULL ? (size_t)(slash - security) : strlen(security)), security);
        snprintf(network->encryption, sizeof network->encryption, "%s", slash != NULL ? slash + 1 : "none");
        count++;
    }
    fclose(file);
    return count;
}

/* The text of the first element <tag> after from, with the XML entities read; 0 if none. */
static int Element(const char *from, const char *tag, char *out, size_t size)
{
    char open[40], close[40];
    const char *start, *end;
    size_t length = 0;
    snprintf(open, sizeof open, "<%s>", tag);
    snprintf(close, sizeof close, "</%s>", tag);
    if (from == NULL || (start = strstr(from, open)) == NULL || (end = strstr(start, close)) == NULL)
    {
        return 0;
    }
    for (start += strlen(open); start < end && length + 1 < size; start++)
    {
        static const char *const entities[][2] = { { "&amp;", "&" }, { "&lt;", "<" }, { "&gt;", ">" }, { "&quot;", "\"" }, { "&apos;", "'" } };
        char c = *start;
        for (size_t i = 0; c == '&' && i < sizeof entities / sizeof entities[0]; i++)
        {
            if (strncmp(start, entities[i][0], strlen(entities[i][0])) == 0)
            {
                c = entities[i][1][0];
                start += strlen(entities[i][0]) - 1;
                break;
            }
        }
        out[length++] = c;
    }
    out[length] = 0;
    return 1;
}

/* Reads a profile's XML (UTF-8): its name, SSID, security and key; 0 if it has no name or SSID. */
static int ParseProfile(Profile *profile, char *xml)
{
    const char *ssid = strstr(xml, "<SSID>");
    char hex[80];
    profile->xml = xml;
    if (!Element(xml, "name", profile->name, sizeof profile->name) || profile->name[0] == 0 || ssid == NULL)
    {
        return 0;
    }
    if (!Element(ssid, "name", profile->ssid, sizeof profile->ssid))
    {
        size_t i;
        if (!Element(ssid, "hex", hex, sizeof hex))
        {
            return 0;
        }
        for (i = 0; i < 32 && sscanf(hex + 2 * i, "%2hhx", (unsigned char *)&profile->ssid[i]) == 1; i++)
        {
        }
        profile->ssid[i] = 0;
    }
    if (!Element(xml, "authentication", profile->authentication, sizeof profile->authentication))
    {
        strcpy(profile->authentication, "open");
    }
    if (!Element(xml, "encryption", profile->encryption, sizeof profile->encryption))
    {
        strcpy(profile->encryption, "none");
    }
    if (!Element(xml, "keyMaterial", profile->key, sizeof profile->key))
    {
        profile->key[0] = 0;
    }
    return 1;
}

static void FreeProfiles(Profile *profiles, size_t count)
{
    for (size_t i = 0; i < count; i++)
    {
        free(profiles[i].xml);
    }
    free(profiles);
}

/* The stored profiles in their order (Wlansvc/Profiles/1.xml, 2.xml, ...). */
static Profile *LoadProfiles(size_t *count)
{
    Profile *profiles = NULL;
    *count = 0;
    for (;;)
    {
        char relative[64], path[4096], *xml;
        long size;
        FILE *file;
        Profile *grown;
        snprintf(relative, sizeof relative, "Wlansvc/Profiles/%zu.xml", *count + 1);
        StandInPath(relative, path, sizeof path);
        if ((file = fopen(path, "rb")) == NULL)
        {
            return profiles;
        }
        fseek(file, 0, SEEK_END);
        size = ftell(file);
        rewind(file);
        xml = calloc(1, (size_t)size + 1);
        grown = realloc(profiles, (*count + 1) * sizeof(Profile));
        if (xml == NULL || grown == NULL || fread(xml, 1, (size_t)size, file) != (size_t)size)
        {
            fclose(file);
            free(xml);
            if (grown != NULL)
            {
                profiles = grown;
            }
            return profiles;
        }
        fclose(file);
        profiles = grown;
        memset(&profiles[*count], 0, sizeof(Profile));
        ParseProfile(&profiles[*count], xml);
        (*count)++;
    }
}

/* Writes the profiles in their order and removes the files after the last. */
static uint32_t SaveProfiles(const Profile *profiles, size_t count)
{
    char path[4096], relative[64];
    StandInPath("Wlansvc", path, sizeof path);
    mkdir(path, 0755);
    StandInPath("Wlansvc/Profiles", path, sizeof path);
    mkdir(path, 0755);
    for (size_t i = 0;; i++)
    {
        FILE *file;
        snprintf(relative, sizeof relative, "Wlansvc/Profiles/%zu.xml", i + 1);
        StandInPath(relative, path, sizeof path);
        if (i >= count)
        {
            if (unlink(path) != 0)
            {
                return ERROR_SUCCESS;
            }
            continue;
        }
        if ((file = fopen(path, "wb")) == NULL)
        {
            return ERROR_ACCESS_DENIED;
        }
        fputs(profiles[i].xml, file);
        fclose(file);
    }
}

static long FindProfile(const Profile *profiles, size_t count, const char *name)
{
    for (size_t i = 0; i < count; i++)
    {
        if (strcmp(profiles[i].name, name) == 0)
        {
            return (long)i;
        }
    }
    return -1;
}

/* A UTF-16 copy of text for the caller, who frees it with WlanFreeMemory. */
static uint16_t *NewText(const char *text)
{
    size_t capacity = strlen(text) + 1;
    uint16_t *copy = malloc(capacity * sizeof(uint16_t));
    if (copy != NULL)
    {
        Utf8ToUtf16(text, copy, capacity);
    }
    return copy;
}

/* Sends an ACM connection notification to the clients registered for it. */
static void Notify(uint32_t code, const Profile *profile, uint32_t reason)
{
    WLAN_CONNECTION_NOTIFICATION_DATA data;
    WLAN_NOTIFICATION_DATA notification;
    Client *client, *next;
    memset(&data, 0, sizeof data);
    data.wlanConnectionMode = WLAN_CONNECTION_MODE_PROFILE;
    Utf8ToUtf16(profile->name, data.strProfileName, 256);
    SetSsid(&data.dot11Ssid, profile->ssid);
    data.dot11BssType = DOT11_BSS_TYPE_INFRASTRUCTURE;
    data.bSecurityEnabled = SecurityEnabled(profile->authentication, profile->encryption);
    data.wlanReasonCode = reason;
    notification.NotificationSource = WLAN_NOTIFICATION_SOURCE_ACM;
    notification.NotificationCode = code;
    notification.InterfaceGuid = INTERFACE_GUID;
    notification.dwDataSize = sizeof data;
    notification.pData = &data;
    for (client = clients; client != NULL; client = next)
    {
        next = client->next;
        if ((client->sources & WLAN_NOTIFICATION_SOURCE_ACM) != 0 && client->callback != NULL)
        {
            client->callback(&notification, client->context);
        }
    }
}

static void Disconnect(void)
{
    if (connected)
    {
        Notify(ACM_DISCONNECTING, &connection, WLAN_REASON_CODE_SUCCESS);
        connected = 0;
        Notify(ACM_DISCONNECTED, &connection, WLAN_REASON_CODE_SUCCESS);
    }
}

/* Associates with the profile's network if it is in range and takes the profile's key. */
static void Connect(const char *name)
{
    Network networks[MAX_NETWORKS];
    size_t networkCount = ReadNetworks(networks), count;
    Profile *profiles = LoadProfiles(&count), profile;
    long index = FindProfile(profiles, count, name);
    uint32_t reason = WLAN_REASON_CODE_NETWORK_NOT_AVAILABLE;
    memset(&profile, 0, sizeof profile);
    snprintf(profile.name, sizeof profile.name, "%s", name);
    if (index >= 0)
    {
        profile = profiles[index];
        profile.xml = NULL;
    }
    Disconnect();
    Notify(ACM_CONNECTION_START, &profile, WLAN_REASON_CODE_SUCCESS);
    if (index < 0)
    {
        reason = WLAN_REASON_CODE_PROFILE_MISSING;
    }
    for (size_t i = 0; index >= 0 && i < networkCount; i++)
    {
        const Network *network = &networks[i];
        if (strcmp(network->ssid, profile.ssid) != 0)
        {
            continue;
        }
        if (AuthAlgorithm(network->authentication) != AuthAlgorithm(profile.authentication)
            || CipherAlgorithm(network->encryption) != CipherAlgorithm(profile.encryption))
        {
            reason = WLAN_REASON_CODE_PROFILE_NOT_COMPATIBLE;
        }
        else if (SecurityEnabled(network->authentication, network->encryption) && strcmp(network->key, profile.key) != 0)
        {
            reason = WLAN_REASON_CODE_MSMSEC_PSK_MISMATCH_SUSPECTED;
        }
        else
        {
            reason = WLAN_REASON_CODE_SUCCESS;
            connection = profile;
            connected = 1;
        }
        break;
    }
    if (reason != WLAN_REASON_CODE_SUCCESS)
    {
        Notify(ACM_CONNECTION_ATTEMPT_FAIL, &profile, reason);
    }
    Notify(ACM_CONNECTION_COMPLETE, &profile, reason);
    FreeProfiles(profiles, count);
}

static void *RunJob(void *argument)
{
    Job *job = argument;
    pthread_mutex_lock(&jobsLock);
    while (servingTicket != job->ticket)
    {
        pthread_cond_wait(&jobsTurn, &jobsLock);
    }
    pthread_mutex_unlock(&jobsLock);

    pthread_mutex_lock(&lock);
    if (job->connect)
    {
        Connect(job->profile);
    }
    else
    {
        Disconnect();
    }
    pthread_mutex_unlock(&lock);

    pthread_mutex_lock(&jobsLock);
    servingTicket++;
    pthread_cond_broadcast(&jobsTurn);
    pthread_mutex_unlock(&jobsLock);
    free(job);
    return NULL;
}

/* Starts a connect (with the profile's name) or a disconnect after those asked for before. */
static uint32_t StartJob(int connect, const char *profile)
{
    Job *job = calloc(1, sizeof(Job));
    pthread_attr_t attributes;
    pthread_t thread;
    int started;
    if (job == NULL)
    {
        return ERROR_NOT_ENOUGH_MEMORY;
    }
    job->connect = connect;
    snprintf(job->profile, sizeof job->profile, "%s", profile);
    pthread_mutex_lock(&jobsLock);
    job->ticket = nextTicket++;
    pthread_attr_init(&attributes);
    pthread_attr_setdetachstate(&attributes, PTHREAD_CREATE_DETACHED);
    started = pthread_create(&thread, &attributes, RunJob, job) == 0;
    pthread_attr_destroy(&attributes);
    if (!started)
    {
        nextTicket--;
        free(job);
    }
    pthread_mutex_unlock(&jobsLock);
    return started ? ERROR_SUCCESS : ERROR_NOT_ENOUGH_MEMORY;
}

uint32_t WlanOpenHandle(uint32_t clientVersion, void *reserved, uint32_t *negotiatedVersion, void **clientHandle)
{
    Client *client;
    if (clientVersion < 1 || clientVersion > 2 || negotiatedVersion == NULL || clientHandle == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    if ((client = calloc(1, sizeof(Client))) == NULL)
    {
        return ERROR_NOT_ENOUGH_MEMORY;
    }
    pthread_mutex_lock(&lock);
    client->next = clients;
    clients = client;
    pthread_mutex_unlock(&lock);
    *negotiatedVersion = clientVersion;
    *clientHandle = client;
    return ERROR_SUCCESS;
}

/* Ends the handle and its notifications; waits for callbacks that are running. */
uint32_t WlanCloseHandle(void *clientHandle, void *reserved)
{
    uint32_t result = ERROR_INVALID_HANDLE;
    pthread_mutex_lock(&lock);
    for (Client **link = &clients; *link != NULL; link = &(*link)->next)
    {
        if (*link == clientHandle)
        {
            *link = (*link)->next;
            free(clientHandle);
            result = ERROR_SUCCESS;
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    return result;
}

void WlanFreeMemory(void *memory)
{
    free(memory);
}

uint32_t WlanRegisterNotification(void *clientHandle, uint32_t notificationSource, int32_t ignoreDuplicate,
                                  WLAN_NOTIFICATION_CALLBACK callback, void *context, void *reserved,
                                  uint32_t *previousSource)
{
    Client *client = clientHandle;
    pthread_mutex_lock(&lock);
    if (!IsClient(clientHandle))
    {
        pthread_mutex_unlock(&lock);
        return ERROR_INVALID_HANDLE;
    }
    if (previousSource != NULL)
    {
        *previousSource = client->sources;
    }
    client->sources = callback != NULL ? notificationSource : 0;
    client->callback = callback;
    client->context = context;
    pthread_mutex_unlock(&lock);
    return ERROR_SUCCESS;
}

uint32_t WlanEnumInterfaces(void *clientHandle, void *reserved, void **interfaceList)
{
    WLAN_LIST_HEADER *list;
    WLAN_INTERFACE_INFO *info;
    pthread_mutex_lock(&lock);
    if (!IsClient(clientHandle) || interfaceList == NULL)
    {
        pthread_mutex_unlock(&lock);
        return interfaceList == NULL ? ERROR_INVALID_PARAMETER : ERROR_INVALID_HANDLE;
    }
    if ((list = calloc(1, sizeof(WLAN_LIST_HEADER) + sizeof(WLAN_INTERFACE_INFO))) == NULL)
    {
        pthread_mutex_unlock(&lock);
        return ERROR_NOT_ENOUGH_MEMORY;
    }
    list->dwNumberOfItems = 1;
    info = (WLAN_INTERFACE_INFO *)(list + 1);
    info->InterfaceGuid = INTERFACE_GUID;
    Utf8ToUtf16(INTERFACE_DESCRIPTION, info->strInterfaceDescription, 256);
    info->isState = connected ? WLAN_INTERFACE_STATE_CONNECTED : WLAN_INTERFACE_STATE_DISCONNECTED;
    pthread_mutex_unlock(&lock);
    *interfaceList = list;
    return ERROR_SUCCESS;
}

static void SetAvailableNetwork(WLAN_AVAILABLE_NETWORK *item, const Network *network, const Profile *profile)
{
    SetSsid(&item->dot11Ssid, network->ssid);
    item->dot11BssType = DOT11_BSS_TYPE_INFRASTRUCTURE;
    item->uNumberOfBssids = 1;
    item->bNetworkConnectable = 1;
    item->uNumberOfPhyTypes = 1;
    item->dot11PhyTypes[0] = DOT11_PHY_TYPE_HT;
    item->wlanSignalQuality = network->signal;
    item->bSecurityEnabled = (uint32_t)SecurityEnabled(network->authentication, network->encryption);
    item->dot11DefaultAuthAlgorithm = AuthAlgorithm(network->authentication);
    item->dot11DefaultCipherAlgorithm = CipherAlgorithm(network->encryption);
    if (profile != NULL)
    {
        Utf8ToUtf16(profile->name, item->strProfileName, 256);
        item->dwFlags = WLAN_AVAILABLE_NETWORK_HAS_PROFILE;
        if (connected && strcmp(connection.name, profile->name) == 0 && strcmp(connection.ssid, network->ssid) == 0)
        {
            item->dwFlags |= WLAN_AVAILABLE_NETWORK_CONNECTED;
        }
    }
}

/* The networks in range: each once without a profile and once for each profile of its SSID. */
uint32_t WlanGetAvailableNetworkList(void *clientHandle, const GUID *interfaceGuid, uint32_t flags, void *reserved, void **networkList)
{
    Network networks[MAX_NETWORKS];
    size_t networkCount, profileCount, items = 0;
    Profile *profiles;
    WLAN_LIST_HEADER *list;
    WLAN_AVAILABLE_NETWORK *item;
    uint32_t result;
    pthread_mutex_lock(&lock);
    if ((result = CheckCall(clientHandle, interfaceGuid)) != ERROR_SUCCESS || networkList == NULL)
    {
        pthread_mutex_unlock(&lock);
        return result != ERROR_SUCCESS ? result : ERROR_INVALID_PARAMETER;
    }
    networkCount = ReadNetworks(networks);
    profiles = LoadProfiles(&profileCount);
    for (size_t i = 0; i < networkCount; i++)
    {
        items++;
        for (size_t k = 0; k < profileCount; k++)
        {
            items += strcmp(profiles[k].ssid, networks[i].ssid) == 0;
        }
    }
    if ((list = calloc(1, sizeof(WLAN_LIST_HEADER) + items * sizeof(WLAN_AVAILABLE_NETWORK))) == NULL)
    {
        FreeProfiles(profiles, profileCount);
        pthread_mutex_unlock(&lock);
        return ERROR_NOT_ENOUGH_MEMORY;
    }
    list->dwNumberOfItems = (uint32_t)items;
    item = (WLAN_AVAILABLE_NETWORK *)(list + 1);
    for (size_t i = 0; i < networkCount; i++)
    {
        for (size_t k = 0; k < profileCount; k++)
        {
            if (strcmp(profiles[k].ssid, networks[i].ssid) == 0)
            {
                SetAvailableNetwork(item++, &networks[i], &profiles[k]);
            }
        }
        SetAvailableNetwork(item++, &networks[i], NULL);
    }
    FreeProfiles(profiles, profileCount);
    pthread_mutex_unlock(&lock);
    *networkList = list;
    return ERROR_SUCCESS;
}

uint32_t WlanGetProfileList(void *clientHandle, const GUID *interfaceGuid, void *reserved, void **profileList)
{
    size_t count;
    Profile *profiles;
    WLAN_LIST_HEADER *list;
    uint32_t result;
    pthread_mutex_lock(&lock);
    if ((result = CheckCall(clientHandle, interfaceGuid)) != ERROR_SUCCESS || profileList == NULL)
    {
        pthread_mutex_unlock(&lock);
        return result != ERROR_SUCCESS ? result : ERROR_INVALID_PARAMETER;
    }
    profiles = LoadProfiles(&count);
    if ((list = calloc(1, sizeof(WLAN_LIST_HEADER) + count * sizeof(WLAN_PROFILE_INFO))) != NULL)
    {
        WLAN_PROFILE_INFO *item = (WLAN_PROFILE_INFO *)(list + 1);
        list->dwNumberOfItems = (uint32_t)count;
        for (size_t i = 0; i < count; i++)
        {
            Utf8ToUtf16(profiles[i].name, item[i].strProfileName, 256);
        }
    }
    FreeProfiles(profiles, count);
    pthread_mutex_unlock(&lock);
    if (list == NULL)
    {
        return ERROR_NOT_ENOUGH_MEMORY;
    }
    *profileList = list;
    return ERROR_SUCCESS;
}

uint32_t WlanGetProfile(void *clientHandle, const GUID *interfaceGuid, const uint16_t *profileName, void *reserved,
                        uint16_t **profileXml, uint32_t *flags, uint32_t *grantedAccess)
{
    char name[NAME_SIZE];
    size_t count;
    Profile *profiles;
    long index;
    uint32_t result;
    pthread_mutex_lock(&lock);
    if ((result = CheckCall(clientHandle, interfaceGuid)) != ERROR_SUCCESS || profileName == NULL || profileXml == NULL)
    {
        pthread_mutex_unlock(&lock);
        return result != ERROR_SUCCESS ? result : ERROR_INVALID_PARAMETER;
    }
    Utf16ToUtf8(profileName, name, sizeof name);
    profiles = LoadProfiles(&count);
    index = FindProfile(profiles, count, name);
    if (index < 0)
    {
        result = ERROR_NOT_FOUND;
    }
    else if ((*profileXml = NewText(profiles[index].xml)) == NULL)
    {
        result = ERROR_NOT_ENOUGH_MEMORY;
    }
    else
    {
        if (flags != NULL)
        {
            *flags = 0;
        }
        if (grantedAccess != NULL)
        {
            *grantedAccess = geteuid() == 0 ? WLAN_WRITE_ACCESS : WLAN_READ_ACCESS;
        }
    }
    FreeProfiles(profiles, count);
    pthread_mutex_unlock(&lock);
    return result;
}

/* Stores the profile: a new one first in the order, an overwritten one in its place. */
uint32_t WlanSetProfile(void *clientHandle, const GUID *interfaceGuid, uint32_t flags, const uint16_t *profileXml,
                        const uint16_t *allUserProfileSecurity, int32_t overwrite, void *reserved, uint32_t *reasonCode)
{
    size_t count, size;
    Profile *profiles, *grown, profile;
    char *xml;
    long index;
    uint32_t result;
    if (reasonCode != NULL)
    {
        *reasonCode = WLAN_REASON_CODE_SUCCESS;
    }
    pthread_mutex_lock(&lock);
    if ((result = CheckCall(clientHandle, interfaceGuid)) != ERROR_SUCCESS || profileXml == NULL)
    {
        pthread_mutex_unlock(&lock);
        return result != ERROR_SUCCESS ? result : ERROR_INVALID_PARAMETER;
    }
    size = Utf16Length(profileXml) * 3 + 1;
    memset(&profile, 0, sizeof profile);
    if ((xml = malloc(size)) == NULL)
    {
        pthread_mutex_unlock(&lock);
        return ERROR_NOT_ENOUGH_MEMORY;
    }
    Utf16ToUtf8(profileXml, xml, size);
    if (!ParseProfile(&profile, xml))
    {
        free(xml);
        pthread_mutex_unlock(&lock);
        if (reasonCode != NULL)
        {
            *reasonCode = WLAN_REASON_CODE_INVALID_PROFILE_SCHEMA;
        }
        return ERROR_BAD_PROFILE;
    }
    profiles = LoadProfiles(&count);
    index = FindProfile(profiles, count, profile.name);
    if (index >= 0 && !overwrite)
    {
        free(xml);
        result = ERROR_ALREADY_EXISTS;
    }
    else if (index >= 0)
    {
        free(profiles[index].xml);
        profiles[index] = profile;
        result = SaveProfiles(profiles, count);
    }
    else if ((grown = realloc(profiles, (count + 1) * sizeof(Profile))) == NULL)
    {
        free(xml);
        result = ERROR_NOT_ENOUGH_MEMORY;
    }
    else
    {
        profiles = grown;
        memmove(&profiles[1], &profiles[0], count * sizeof(Profile));
        profiles[0] = profile;
        result = SaveProfiles(profiles, ++count);
    }
    FreeProfiles(profiles, count);
    pthread_mutex_unlock(&lock);
    return result;
}

uint32_t WlanDeleteProfile(void *clientHandle, const GUID *interfaceGuid, const uint16_t *profileName, void *reserved)
{
    char name[NAME_SIZE];
    size_t count;
    Profile *profiles;
    long index;
    uint32_t result;
    pthread_mutex_lock(&lock);
    if ((result = CheckCall(clientHandle, interfaceGuid)) != ERROR_SUCCESS || profileName == NULL)
    {
        pthread_mutex_unlock(&lock);
        return result != ERROR_SUCCESS ? result : ERROR_INVALID_PARAMETER;
    }
    Utf16ToUtf8(profileName, name, sizeof name);
    profiles = LoadProfiles(&count);
    index = FindProfile(profiles, count, name);
    if (index < 0)
    {
        result = ERROR_NOT_FOUND;
    }
    else
    {
        free(profiles[index].xml);
        memmove(&profiles[index], &profiles[index + 1], (count - (size_t)index - 1) * sizeof(Profile));
        result = SaveProfiles(profiles, --count);
    }
    FreeProfiles(profiles, count);
    pthread_mutex_unlock(&lock);
    return result;
}

/* Puts the named profiles first, in the given order; the others follow in their order. */
uint32_t WlanSetProfileList(void *clientHandle, const GUID *interfaceGuid, uint32_t items, const uint16_t **profileNames, void *reserved)
{
    char name[NAME_SIZE];
    size_t count;
    Profile *profiles, *ordered;
    uint32_t result;
    pthread_mutex_lock(&lock);
    if ((result = CheckCall(clientHandle, interfaceGuid)) != ERROR_SUCCESS || (items > 0 && profileNames == NULL))
    {
        pthread_mutex_unlock(&lock);
        return result != ERROR_SUCCESS ? result : ERROR_INVALID_PARAMETER;
    }
    profiles = LoadProfiles(&count);
    if ((ordered = calloc(count + 1, sizeof(Profile))) == NULL)
    {
        result = ERROR_NOT_ENOUGH_MEMORY;
    }
    for (uint32_t i = 0; result == ERROR_SUCCESS && i < items; i++)
    {
        long index;
        Utf16ToUtf8(profileNames[i], name, sizeof name);
        index = FindProfile(profiles, count, name);
        if (index < 0)
        {
            result = ERROR_NOT_FOUND;
        }
        else if (FindProfile(ordered, i, name) >= 0)
        {
            result = ERROR_INVALID_PARAMETER;
        }
        else
        {
            ordered[i] = profiles[index];
        }
    }
    if (result == ERROR_SUCCESS)
    {
        size_t next = items;
        for (size_t k = 0; k < count; k++)
        {
            if (FindProfile(ordered, items, profiles[k].name) < 0)
            {
                ordered[next++] = profiles[k];
            }
        }
        result = SaveProfiles(ordered, count);
    }
    free(ordered);
    FreeProfiles(profiles, count);
    pthread_mutex_unlock(&lock);
    return result;
}

uint32_t WlanSetProfilePosition(void *clientHandle, const GUID *interfaceGuid, const uint16_t *profileName, uint32_t position, void *reserved)
{
    char name[NAME_SIZE];
    size_t count;
    Profile *profiles, moved;
    long index;
    uint32_t result;
    pthread_mutex_lock(&lock);
    if ((result = CheckCall(clientHandle, interfaceGuid)) != ERROR_SUCCESS || profileName == NULL)
    {
        pthread_mutex_unlock(&lock);
        return result != ERROR_SUCCESS ? result : ERROR_INVALID_PARAMETER;
    }
    Utf16ToUtf8(profileName, name, sizeof name);
    profiles = LoadProfiles(&count);
    index = FindProfile(profiles, count, name);
    if (index < 0)
    {
        result = ERROR_NOT_FOUND;
    }
    else if (position >= count)
    {
        result = ERROR_INVALID_PARAMETER;
    }
    else
    {
        moved = profiles[index];
        memmove(&profiles[index], &profiles[index + 1], (count - (size_t)index - 1) * sizeof(Profile));
        memmove(&profiles[position + 1], &profiles[position], (count - 1 - position) * sizeof(Profile));
        profiles[position] = moved;
        result = SaveProfiles(profiles, count);
    }
    FreeProfiles(profiles, count);
    pthread_mutex_unlock(&lock);
    return result;
}

/* Starts connecting with a stored profile; the outcome comes as notifications. */
uint32_t WlanConnect(void *clientHandle, const GUID *interfaceGuid, const WLAN_CONNECTION_PARAMETERS *parameters, void *reserved)
{
    char name[NAME_SIZE];
    size_t count;
    Profile *profiles;
    uint32_t result;
    pthread_mutex_lock(&lock);
    if ((result = CheckCall(clientHandle, interfaceGuid)) == ERROR_SUCCESS
        && (parameters == NULL || parameters->wlanConnectionMode != WLAN_CONNECTION_MODE_PROFILE || parameters->strProfile == NULL))
    {
        result = ERROR_INVALID_PARAMETER;
    }
    if (result == ERROR_SUCCESS)
    {
        Utf16ToUtf8(parameters->strProfile, name, sizeof name);
        profiles = LoadProfiles(&count);
        result = FindProfile(profiles, count, name) < 0 ? ERROR_NOT_FOUND : StartJob(1, name);
        FreeProfiles(profiles, count);
    }
    pthread_mutex_unlock(&lock);
    return result;
}

uint32_t WlanDisconnect(void *clientHandle, const GUID *interfaceGuid, void *reserved)
{
    uint32_t result;
    pthread_mutex_lock(&lock);
    if ((result = CheckCall(clientHandle, interfaceGuid)) == ERROR_SUCCESS)
    {
        result = StartJob(0, "");
    }
    pthread_mutex_unlock(&lock);
    return result;
}

uint32_t WlanGetSecuritySettings(void *clientHandle, uint32_t securableObject, uint32_t *valueType, uint16_t **currentSddl, uint32_t *grantedAccess)
{
    uint32_t result = ERROR_SUCCESS;
    pthread_mutex_lock(&lock);
    if (!IsClient(clientHandle))
    {
        result = ERROR_INVALID_HANDLE;
    }
    else if (securableObject >= WLAN_SECURABLE_OBJECTS || valueType == NULL || currentSddl == NULL || grantedAccess == NULL)
    {
        result = ERROR_INVALID_PARAMETER;
    }
    else if ((*currentSddl = NewText(securityDescriptors[securableObject] != NULL ? securityDescriptors[securableObject] : DEFAULT_SDDL)) == NULL)
    {
        result = ERROR_NOT_ENOUGH_MEMORY;
    }
    else
    {
        *valueType = securityDescriptors[securableObject] != NULL ? WLAN_OPCODE_VALUE_TYPE_SET_BY_USER : WLAN_OPCODE_VALUE_TYPE_QUERY_ONLY;
        *grantedAccess = geteuid() == 0 ? WLAN_WRITE_ACCESS : WLAN_EXECUTE_ACCESS;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

uint32_t WlanSetSecuritySettings(void *clientHandle, uint32_t securableObject, const uint16_t *modifiedSddl)
{
    uint32_t result = ERROR_SUCCESS;
    pthread_mutex_lock(&lock);
    if (!IsClient(clientHandle))
    {
        result = ERROR_INVALID_HANDLE;
    }
    else if (securableObject >= WLAN_SECURABLE_OBJECTS || modifiedSddl == NULL || *modifiedSddl == 0)
    {
        result = ERROR_INVALID_PARAMETER;
    }
    else if (geteuid() != 0)
    {
        result = ERROR_ACCESS_DENIED;
    }
    else
    {
        size_t size = Utf16Length(modifiedSddl) * 3 + 1;
        char *sddl = malloc(size);
        if (sddl == NULL)
        {
            result = ERROR_NOT_ENOUGH_MEMORY;
        }
        else
        {
            Utf16ToUtf8(modifiedSddl, sddl, size);
            free(securityDescriptors[securableObject]);
            securityDescriptors[securableObject] = sddl;
        }
    }
    pthread_mutex_unlock(&lock);
    return result;
}
