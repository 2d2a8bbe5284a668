/*
 * Stand-in for Windows' Remote Access Service (dial-up networking), as the rasapi32.dll
 * functions that 068's Rasapi32Dll calls on the dial-up handler's path (009's Rasapi): the
 * phonebook (RasValidateEntryNameW, RasSetEntryPropertiesW, RasGetEntryPropertiesW,
 * RasEnumEntriesW, RasDeleteEntryW, RasSetCredentialsW, RasGetCredentialsW), the dial-up
 * devices and countries (RasEnumDevicesW, RasGetCountryInfoW), dialling (RasDialW, RasHangUpW)
 * and the connection's state (RasEnumConnectionsW, RasGetConnectStatusW,
 * RasGetConnectionStatistics), and RasGetErrorStringW. Windows is a host these machines lack;
 * under Mono Galrotro.Base.dll.config maps "rasapi32.dll" to this library.
 *
 * - The phonebook is the file the caller names (the product's rasphone.pbk; '\' read as '/'),
 *   or Ras/rasphone.pbk in the folder of this library for none, in the phonebook's text form
 *   that 009 also reads and writes itself: a section "[entry name]" per entry, lines
 *   "key=value" ended by CRLF, UTF-8. An entry holds Encoding, Type, Options, AuthRestrictions,
 *   BaseProtocol, NetProtocols, Device (the device's name), DEVICE (its type), PhoneNumber,
 *   AreaCode, CountryCode, CountryID and Comment; lines it does not know are kept.
 * - The saved user name, password and domain of an entry are kept in the same form in the file
 *   of the phonebook's name with ".credentials" added.
 * - The machine has one dial-up device, the modem MODEM_NAME. There is no modem to dial out
 *   with: dialling an entry of the phonebook that uses that modem connects at once (state
 *   RASCS_Connected) while the modem is free, and stays connected, with no traffic, until it is
 *   hung up or the process ends; the credentials are not checked, as no server answers.
 * - The countries are those of the table below, with their TAPI ids and dialling codes.
 */
#include "standin.h"
#include <pthread.h>
#include <stdlib.h>
#include <time.h>
#include <sys/stat.h>

#define ERROR_SUCCESS 0u
#define ERROR_INVALID_HANDLE 6u
#define ERROR_NOT_ENOUGH_MEMORY 8u
#define ERROR_INVALID_PARAMETER 87u
#define ERROR_INSUFFICIENT_BUFFER 122u
#define ERROR_INVALID_NAME 123u
#define ERROR_ALREADY_EXISTS 183u
#define ERROR_BUFFER_TOO_SMALL 603u
#define ERROR_DEVICE_DOES_NOT_EXIST 608u
#define ERROR_CANNOT_OPEN_PHONEBOOK 621u
#define ERROR_CANNOT_FIND_PHONEBOOK_ENTRY 623u
#define ERROR_CANNOT_WRITE_PHONEBOOK 624u
#define ERROR_INVALID_SIZE 632u
#define ERROR_PORT_NOT_AVAILABLE 633u
#define ERROR_NO_CONNECTION 668u

#define RASCS_Connected 0x2000u
#define RASCM_UserName 0x1u
#define RASCM_Password 0x2u
#define RASCM_Domain 0x4u
#define REN_User 0u
#define REN_AllUsers 1u
#define FIRST_HANDLE 0x1000u

static const char MODEM_NAME[] = "Standard 56000 bps Modem";
static const char MODEM_TYPE[] = "modem";

#pragma pack(push, 4)
typedef struct
{
    uint32_t dwSize;
    void *hrasconn;
    uint16_t szEntryName[257], szDeviceType[17], szDeviceName[129], szPhonebook[260];
    uint32_t dwSubEntry;
    uint8_t guidEntry[16];
} RASCONNW;

typedef struct
{
    uint32_t dwSize, rasconnstate, dwError;
    uint16_t szDeviceType[17], szDeviceName[129], szPhoneNumber[129];
} RASCONNSTATUSW;

typedef struct
{
    uint32_t dwSize;
    uint16_t szEntryName[257], szPhoneNumber[129], szCallbackNumber[129], szUserName[257], szPassword[257], szDomain[16];
    uint32_t dwSubEntry;
    uintptr_t dwCallbackId;
} RASDIALPARAMSW;

typedef struct
{
    uint32_t dwSize;
    uint16_t szDeviceType[17], szDeviceName[129];
} RASDEVINFOW;

typedef struct
{
    uint32_t dwSize;
    uint16_t szEntryName[257];
    uint32_t dwFlags;
    uint16_t szPhonebookPath[261];
} RASENTRYNAMEW;

typedef struct
{
    uint32_t dwSize, dwCountryID, dwNextCountryID, dwCountryCode, dwCountryNameOffset;
} RASCTRYINFO;

typedef struct
{
    uint32_t dwSize, dwMask;
    uint16_t szUserName[257], szPassword[257], szDomain[16];
} RASCREDENTIALSW;

typedef struct
{
    uint32_t dwSize, dwBytesXmited, dwBytesRcved, dwFramesXmited, dwFramesRcved, dwCrcErr, dwTimeoutErr;
    uint32_t dwAlignmentErr, dwHardwareOverrunErr, dwFramingErr, dwBufferOverrunErr;
    uint32_t dwCompressionRatioIn, dwCompressionRatioOut, dwBps, dwConnectDuration;
} RAS_STATS;

typedef struct
{
    uint32_t dwSize, dwfOptions, dwCountryID, dwCountryCode;
    uint16_t szAreaCode[11], szLocalPhoneNumber[129];
    uint32_t dwAlternateOffset, ipaddr, ipaddrDns, ipaddrDnsAlt, ipaddrWins, ipaddrWinsAlt;
    uint32_t dwFrameSize, dwfNetProtocols, dwFramingProtocol;
    uint16_t szScript[260], szAutodialDll[260], szAutodialFunc[260], szDeviceType[17], szDeviceName[129];
    uint16_t szX25PadType[33], szX25Address[201], szX25Facilities[201], szX25UserData[201];
    uint32_t dwChannels, dwReserved1, dwReserved2, dwSubEntries, dwDialMode, dwDialExtraPercent;
    uint32_t dwDialExtraSampleSeconds, dwHangUpExtraPercent, dwHangUpExtraSampleSeconds;
    uint32_t dwIdleDisconnectSeconds, dwType, dwEncryptionType, dwCustomAuthKey;
    uint8_t guidId[16];
    uint16_t szCustomDialDll[260];
    uint32_t dwVpnStrategy;
} RASENTRYW;
#pragma pack(pop)

/* The countries of TAPI's list that RasGetCountryInfoW walks: id, dialling code, name. */
static const struct
{
    uint32_t id, code;
    const char *name;
} countries[] = {
    { 1, 1, "United States of America" }, { 30, 30, "Greece" }, { 31, 31, "Netherlands" },
    { 32, 32, "Belgium" }, { 33, 33, "France" }, { 34, 34, "Spain" }, { 36, 36, "Hungary" },
    { 39, 39, "Italy" }, { 40, 40, "Romania" }, { 41, 41, "Switzerland" }, { 43, 43, "Austria" },
    { 44, 44, "United Kingdom" }, { 45, 45, "Denmark" }, { 46, 46, "Sweden" }, { 47, 47, "Norway" },
    { 48, 48, "Poland" }, { 49, 49, "Germany" }, { 351, 351, "Portugal" }, { 353, 353, "Ireland" },
    { 358, 358, "Finland" }, { 420, 420, "Czech Republic" },
};

/* The texts of the errors these functions give. */
static const struct
{
    uint32_t error;
    const char *text;
} errorTexts[] = {
    { ERROR_BUFFER_TOO_SMALL, "The buffer is too small." },
    { ERROR_DEVICE_DOES_NOT_EXIST, "The device does not exist." },
    { ERROR_CANNOT_OPEN_PHONEBOOK, "The system could not open the phone book file." },
    { ERROR_CANNOT_FIND_PHONEBOOK_ENTRY, "The system could not find the phone book entry for this connection." },
    { ERROR_CANNOT_WRITE_PHONEBOOK, "The system could not update the phone book file." },
    { ERROR_INVALID_SIZE, "The structure size is incorrect." },
    { ERROR_PORT_NOT_AVAILABLE, "The modem (or other connecting device) is already in use or is not configured properly." },
    { ERROR_NO_CONNECTION, "The connection was terminated." },
};

/* A phonebook or credentials file as its lines (without line ends). */
typedef struct
{
    char **lines;
    size_t count;
} Text;

/* The one connection, through the one modem. */
static struct
{
    uintptr_t handle;
    char entry[771], number[388];
    uint16_t phonebook[260];
    struct timespec start;
} connection;
static uintptr_t nextHandle = FIRST_HANDLE;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* The file of a phonebook (NULL or empty: the default one); suffix is added to it. */
static void PhonebookPath(const uint16_t *phonebook, const char *suffix, char *path, size_t size)
{
    char name[4096], *c = name;
    if (phonebook == NULL || *phonebook == 0)
    {
        StandInPath("Ras", name, sizeof name);
        mkdir(name, 0755);
        StandInPath("Ras/rasphone.pbk", name, sizeof name);
    }
    else
    {
        Utf16ToUtf8(phonebook, name, sizeof name);
        if (name[0] != 0 && name[1] == ':')
        {
            c += 2;
        }
        for (char *slash = c; *slash != 0; slash++)
        {
            if (*slash == '\\')
            {
                *slash = '/';
            }
        }
    }
    snprintf(path, size, "%s%s", c, suffix);
}

static void FreeText(Text *text)
{
    for (size_t i = 0; i < text->count; i++)
    {
        free(text->lines[i]);
    }
    free(text->lines);
    text->lines = NULL;
    text->count = 0;
}

static int InsertLine(Text *text, size_t at, const char *line)
{
    char **lines = realloc(text->lines, (text->count + 1) * sizeof(char *));
    char *copy = strdup(line);
    if (lines == NULL || copy == NULL)
    {
        free(copy);
        if (lines != NULL)
        {
            text->lines = lines;
        }
        return 0;
    }
    text->lines = lines;
    memmove(&lines[at + 1], &lines[at], (text->count - at) * sizeof(char *));
    lines[at] = copy;
    text->count++;
    return 1;
}

static void RemoveLine(Text *text, size_t at)
{
    free(text->lines[at]);
    memmove(&text->lines[at], &text->lines[at + 1], (text->count - at - 1) * sizeof(char *));
    text->count--;
}

/* Reads the file; a missing file is an empty one. */
static int LoadText(const char *path, Text *text)
{
    char line[4096];
    FILE *file = fopen(path, "rb");
    text->lines = NULL;
    text->count = 0;
    if (file == NULL)
    {
        return 1;
    }
    while (fgets(line, sizeof line, file) != NULL)
    {
        line[strcspn(line, "\r\n")] = 0;
        if (!InsertLine(text, text->count, line))
        {
            fclose(file);
            FreeText(text);
            return 0;
        }
    }
    fclose(file);
    return 1;
}

static int SaveText(const char *path, const Text *text)
{
    FILE *file = fopen(path, "wb");
    int saved;
    if (file == NULL)
    {
        return 0;
    }
    for (size_t i = 0; i < text->count; i++)
    {
        fprintf(file, "%s\r\n", text->lines[i]);
    }
    saved = ferror(file) == 0;
    return fclose(file) == 0 && saved;
}

static int IsSection(const char *line)
{
    size_t length = strlen(line);
    return length >= 2 && line[0] == '[' && line[length - 1] == ']';
}

/* The line of "[name]", or -1. */
static long FindSection(const Text *text, const char *name)
{
    size_t length = strlen(name);
    for (size_t i = 0; i < text->count; i++)
    {
        const char *line = text->lines[i];
        if (IsSection(line) && strlen(line) == length + 2 && strncmp(line + 1, name, length) == 0)
        {
            return (long)i;
        }
    }
    return -1;
}

/* The line after the section's last line that is not blank. */
static size_t SectionEnd(const Text *text, long section)
{
    size_t end = (size_t)section + 1;
    while (end < text->count && !IsSection(text->lines[end]))
    {
        end++;
    }
    while (end > (size_t)section + 1 && text->lines[end - 1][0] == 0)
    {
        end--;
    }
    return end;
}

static long FindKey(const Text *text, long section, const char *key)
{
    size_t length = strlen(key), end = SectionEnd(text, section);
    for (size_t i = (size_t)section + 1; i < end; i++)
    {
        if (strncmp(text->lines[i], key, length) == 0 && text->lines[i][length] == '=')
        {
            return (long)i;
        }
    }
    return -1;
}

/* The value of key in the section, or "". */
static const char *GetValue(const Text *text, long section, const char *key)
{
    long line = FindKey(text, section, key);
    return line < 0 ? "" : text->lines[line] + strlen(key) + 1;
}

/* Replaces the key's value, or adds the key at the end of the section. */
static int SetValue(Text *text, long section, const char *key, const char *value)
{
    char line[4096];
    long at = FindKey(text, section, key);
    snprintf(line, sizeof line, "%s=%s", key, value);
    if (at >= 0)
    {
        RemoveLine(text, (size_t)at);
        return InsertLine(text, (size_t)at, line);
    }
    return InsertLine(text, SectionEnd(text, section), line);
}

static int SetNumber(Text *text, long section, const char *key, uint32_t value)
{
    char number[16];
    snprintf(number, sizeof number, "%u", value);
    return SetValue(text, section, key, number);
}

static int SetText(Text *text, long section, const char *key, const uint16_t *value)
{
    char utf8[1024];
    Utf16ToUtf8(value, utf8, sizeof utf8);
    return SetValue(text, section, key, utf8);
}

/* Adds "[name]" at the end, after a blank line; its line. */
static long AddSection(Text *text, const char *name)
{
    char line[1024];
    snprintf(line, sizeof line, "[%s]", name);
    if (text->count > 0 && text->lines[text->count - 1][0] != 0 && !InsertLine(text, text->count, ""))
    {
        return -1;
    }
    return InsertLine(text, text->count, line) ? (long)text->count - 1 : -1;
}

/* Removes the section with its blank lines. */
static void DeleteSection(Text *text, long section)
{
    size_t end = (size_t)section + 1;
    while (end < text->count && !IsSection(text->lines[end]))
    {
        end++;
    }
    while (end > (size_t)section)
    {
        RemoveLine(text, --end);
    }
}

/* Empty, too long, starting with '.' or holding what ends a section header. */
static int IsValidEntryName(const char *name)
{
    size_t length = strlen(name);
    return length > 0 && length <= 256 && name[0] != '.' && strpbrk(name, "[]\r\n") == NULL;
}

/* Loads the phonebook and finds the entry; ERROR_SUCCESS, or the error to give. */
static uint32_t LoadEntry(const uint16_t *phonebook, const uint16_t *entryName, char *path, size_t size, Text *text, char *entry, long *section)
{
    PhonebookPath(phonebook, "", path, size);
    Utf16ToUtf8(entryName, entry, 771);
    if (!LoadText(path, text))
    {
        return ERROR_CANNOT_OPEN_PHONEBOOK;
    }
    *section = FindSection(text, entry);
    if (*section < 0)
    {
        FreeText(text);
        return ERROR_CANNOT_FIND_PHONEBOOK_ENTRY;
    }
    return ERROR_SUCCESS;
}

uint32_t RasValidateEntryNameW(const uint16_t *phonebook, const uint16_t *entryName)
{
    char path[4096], entry[771];
    Text text;
    uint32_t result;
    Utf16ToUtf8(entryName, entry, sizeof entry);
    if (!IsValidEntryName(entry))
    {
        return ERROR_INVALID_NAME;
    }
    pthread_mutex_lock(&lock);
    PhonebookPath(phonebook, "", path, sizeof path);
    if (!LoadText(path, &text))
    {
        result = ERROR_CANNOT_OPEN_PHONEBOOK;
    }
    else
    {
        result = FindSection(&text, entry) >= 0 ? ERROR_ALREADY_EXISTS : ERROR_SUCCESS;
        FreeText(&text);
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* Writes the entry's properties, creating the entry (and the phonebook) where missing. */
uint32_t RasSetEntryPropertiesW(const uint16_t *phonebook, const uint16_t *entryName, const RASENTRYW *rasEntry, uint32_t entryInfoSize,
                                const uint8_t *deviceInfo, uint32_t deviceInfoSize)
{
    char path[4096], entry[771];
    Text text;
    long section;
    int written;
    uint32_t result = ERROR_SUCCESS;
    Utf16ToUtf8(entryName, entry, sizeof entry);
    if (!IsValidEntryName(entry))
    {
        return ERROR_INVALID_NAME;
    }
    if (rasEntry == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    if (rasEntry->dwSize != sizeof(RASENTRYW) || entryInfoSize < sizeof(RASENTRYW))
    {
        return ERROR_INVALID_SIZE;
    }
    pthread_mutex_lock(&lock);
    PhonebookPath(phonebook, "", path, sizeof path);
    if (!LoadText(path, &text))
    {
        pthread_mutex_unlock(&lock);
        return ERROR_CANNOT_OPEN_PHONEBOOK;
    }
    section = FindSection(&text, entry);
    written = section >= 0;
    if (section < 0 && (section = AddSection(&text, entry)) >= 0)
    {
        written = SetValue(&text, section, "Encoding", "1") && SetNumber(&text, section, "Type", rasEntry->dwType)
            && SetValue(&text, section, "AuthRestrictions", "");
    }
    written = written && SetNumber(&text, section, "Type", rasEntry->dwType)
        && SetNumber(&text, section, "Options", rasEntry->dwfOptions)
        && SetNumber(&text, section, "BaseProtocol", rasEntry->dwFramingProtocol)
        && SetNumber(&text, section, "NetProtocols", rasEntry->dwfNetProtocols)
        && SetText(&text, section, "Device", rasEntry->szDeviceName)
        && SetText(&text, section, "DEVICE", rasEntry->szDeviceType)
        && SetText(&text, section, "PhoneNumber", rasEntry->szLocalPhoneNumber)
        && SetText(&text, section, "AreaCode", rasEntry->szAreaCode)
        && SetNumber(&text, section, "CountryCode", rasEntry->dwCountryCode)
        && SetNumber(&text, section, "CountryID", rasEntry->dwCountryID)
        && (FindKey(&text, section, "Comment") >= 0 || SetValue(&text, section, "Comment", ""));
    if (!written || !SaveText(path, &text))
    {
        result = ERROR_CANNOT_WRITE_PHONEBOOK;
    }
    FreeText(&text);
    pthread_mutex_unlock(&lock);
    return result;
}

uint32_t RasGetEntryPropertiesW(const uint16_t *phonebook, const uint16_t *entryName, RASENTRYW *rasEntry, uint32_t *entryInfoSize,
                                uint8_t *deviceInfo, uint32_t *deviceInfoSize)
{
    char path[4096], entry[771];
    Text text;
    long section;
    uint32_t result;
    if (entryInfoSize == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    if (rasEntry == NULL || *entryInfoSize < sizeof(RASENTRYW))
    {
        *entryInfoSize = sizeof(RASENTRYW);
        return ERROR_BUFFER_TOO_SMALL;
    }
    if (rasEntry->dwSize != sizeof(RASENTRYW))
    {
        return ERROR_INVALID_SIZE;
    }
    pthread_mutex_lock(&lock);
    if ((result = LoadEntry(phonebook, entryName, path, sizeof path, &text, entry, &section)) == ERROR_SUCCESS)
    {
        memset(rasEntry, 0, sizeof(RASENTRYW));
        rasEntry->dwSize = sizeof(RASENTRYW);
        rasEntry->dwType = (uint32_t)strtoul(GetValue(&text, section, "Type"), NULL, 0);
        rasEntry->dwfOptions = (uint32_t)strtoul(GetValue(&text, section, "Options"), NULL, 0);
        rasEntry->dwFramingProtocol = (uint32_t)strtoul(GetValue(&text, section, "BaseProtocol"), NULL, 0);
        rasEntry->dwfNetProtocols = (uint32_t)strtoul(GetValue(&text, section, "NetProtocols"), NULL, 0);
        rasEntry->dwCountryCode = (uint32_t)strtoul(GetValue(&text, section, "CountryCode"), NULL, 0);
        rasEntry->dwCountryID = (uint32_t)strtoul(GetValue(&text, section, "CountryID"), NULL, 0);
        Utf8ToUtf16(GetValue(&text, section, "Device"), rasEntry->szDeviceName, 129);
        Utf8ToUtf16(GetValue(&text, section, "DEVICE"), rasEntry->szDeviceType, 17);
        Utf8ToUtf16(GetValue(&text, section, "PhoneNumber"), rasEntry->szLocalPhoneNumber, 129);
        Utf8ToUtf16(GetValue(&text, section, "AreaCode"), rasEntry->szAreaCode, 11);
        *entryInfoSize = sizeof(RASENTRYW);
        if (deviceInfoSize != NULL)
        {
            *deviceInfoSize = 0;
        }
        FreeText(&text);
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* The entries in the phonebook's order. */
uint32_t RasEnumEntriesW(const uint16_t *reserved, const uint16_t *phonebook, RASENTRYNAMEW *entryNames, uint32_t *size, uint32_t *entries)
{
    char path[4096];
    Text text;
    uint32_t count = 0, result = ERROR_SUCCESS;
    if (size == NULL || entries == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    if (entryNames != NULL && entryNames->dwSize != sizeof(RASENTRYNAMEW))
    {
        return ERROR_INVALID_SIZE;
    }
    pthread_mutex_lock(&lock);
    PhonebookPath(phonebook, "", path, sizeof path);
    if (!LoadText(path, &text))
    {
        pthread_mutex_unlock(&lock);
        return ERROR_CANNOT_OPEN_PHONEBOOK;
    }
    for (size_t i = 0; i < text.count; i++)
    {
        count += IsSection(text.lines[i]);
    }
    if ((entryNames == NULL && count > 0) || *size < count * sizeof(RASENTRYNAMEW))
    {
        result = ERROR_BUFFER_TOO_SMALL;
    }
    else
    {
        RASENTRYNAMEW *item = entryNames;
        for (size_t i = 0; i < text.count; i++)
        {
            char name[771];
            const char *line = text.lines[i];
            if (!IsSection(line))
            {
                continue;
            }
            snprintf(name, sizeof name, "%.*s", (int)strlen(line) - 2, line + 1);
            memset(item, 0, sizeof *item);
            item->dwSize = sizeof(RASENTRYNAMEW);
            Utf8ToUtf16(name, item->szEntryName, 257);
            item->dwFlags = (phonebook == NULL || *phonebook == 0) ? REN_AllUsers : REN_User;
            Utf8ToUtf16(path, item->szPhonebookPath, 261);
            item++;
        }
    }
    *size = count * (uint32_t)sizeof(RASENTRYNAMEW);
    *entries = count;
    FreeText(&text);
    pthread_mutex_unlock(&lock);
    return result;
}

uint32_t RasDeleteEntryW(const uint16_t *phonebook, const uint16_t *entryName)
{
    char path[4096], entry[771];
    Text text;
    long section;
    uint32_t result;
    pthread_mutex_lock(&lock);
    if ((result = LoadEntry(phonebook, entryName, path, sizeof path, &text, entry, &section)) == ERROR_SUCCESS)
    {
        DeleteSection(&text, section);
        result = SaveText(path, &text) ? ERROR_SUCCESS : ERROR_CANNOT_WRITE_PHONEBOOK;
        FreeText(&text);
        PhonebookPath(phonebook, ".credentials", path, sizeof path);
        if (result == ERROR_SUCCESS && LoadText(path, &text))
        {
            if ((section = FindSection(&text, entry)) >= 0)
            {
                DeleteSection(&text, section);
                SaveText(path, &text);
            }
            FreeText(&text);
        }
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* Saves (or, with clearCredentials, removes) the fields of the mask for the entry. */
uint32_t RasSetCredentialsW(const uint16_t *phonebook, const uint16_t *entryName, const RASCREDENTIALSW *credentials, int32_t clearCredentials)
{
    static const char *const keys[] = { "UserName", "Password", "Domain" };
    char path[4096], entry[771];
    Text text;
    long section;
    uint32_t result;
    int written = 1;
    if (credentials == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    if (credentials->dwSize != sizeof(RASCREDENTIALSW))
    {
        return ERROR_INVALID_SIZE;
    }
    pthread_mutex_lock(&lock);
    if ((result = LoadEntry(phonebook, entryName, path, sizeof path, &text, entry, &section)) != ERROR_SUCCESS)
    {
        pthread_mutex_unlock(&lock);
        return result;
    }
    FreeText(&text);
    PhonebookPath(phonebook, ".credentials", path, sizeof path);
    if (!LoadText(path, &text))
    {
        pthread_mutex_unlock(&lock);
        return ERROR_CANNOT_OPEN_PHONEBOOK;
    }
    if ((section = FindSection(&text, entry)) < 0 && !clearCredentials)
    {
        section = AddSection(&text, entry);
        written = section >= 0;
    }
    for (int i = 0; written && section >= 0 && i < 3; i++)
    {
        const uint16_t *values[] = { credentials->szUserName, credentials->szPassword, credentials->szDomain };
        long line;
        if ((credentials->dwMask & (1u << i)) == 0)
        {
            continue;
        }
        if (!clearCredentials)
        {
            written = SetText(&text, section, keys[i], values[i]);
        }
        else if ((line = FindKey(&text, section, keys[i])) >= 0)
        {
            RemoveLine(&text, (size_t)line);
        }
    }
    if (!written || !SaveText(path, &text))
    {
        result = ERROR_CANNOT_WRITE_PHONEBOOK;
    }
    FreeText(&text);
    pthread_mutex_unlock(&lock);
    return result;
}

/* The saved fields that the mask asks for; the mask comes back with those that are saved. */
uint32_t RasGetCredentialsW(const uint16_t *phonebook, const uint16_t *entryName, RASCREDENTIALSW *credentials)
{
    static const char *const keys[] = { "UserName", "Password", "Domain" };
    char path[4096], entry[771];
    Text text;
    long section;
    uint32_t result, mask;
    if (credentials == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    if (credentials->dwSize != sizeof(RASCREDENTIALSW))
    {
        return ERROR_INVALID_SIZE;
    }
    pthread_mutex_lock(&lock);
    if ((result = LoadEntry(phonebook, entryName, path, sizeof path, &text, entry, &section)) != ERROR_SUCCESS)
    {
        pthread_mutex_unlock(&lock);
        return result;
    }
    FreeText(&text);
    mask = credentials->dwMask;
    memset(credentials, 0, sizeof *credentials);
    credentials->dwSize = sizeof(RASCREDENTIALSW);
    PhonebookPath(phonebook, ".credentials", path, sizeof path);
    if (LoadText(path, &text) && (section = FindSection(&text, entry)) >= 0)
    {
        uint16_t *values[] = { credentials->szUserName, credentials->szPassword, credentials->szDomain };
        const size_t capacities[] = { 257, 257, 16 };
        for (int i = 0; i < 3; i++)
        {
            if ((mask & (1u << i)) != 0 && FindKey(&text, section, keys[i]) >= 0)
            {
                Utf8ToUtf16(GetValue(&text, section, keys[i]), values[i], capacities[i]);
                credentials->dwMask |= 1u << i;
            }
        }
    }
    FreeText(&text);
    pthread_mutex_unlock(&lock);
    return ERROR_SUCCESS;
}

/* The machine's dial-up devices: the one modem. */
uint32_t RasEnumDevicesW(RASDEVINFOW *devices, uint32_t *size, uint32_t *count)
{
    if (size == NULL || count == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    *count = 1;
    if (devices == NULL || *size < sizeof(RASDEVINFOW))
    {
        *size = sizeof(RASDEVINFOW);
        return ERROR_BUFFER_TOO_SMALL;
    }
    if (devices->dwSize != sizeof(RASDEVINFOW))
    {
        return ERROR_INVALID_SIZE;
    }
    *size = sizeof(RASDEVINFOW);
    Utf8ToUtf16(MODEM_TYPE, devices->szDeviceType, 17);
    Utf8ToUtf16(MODEM_NAME, devices->szDeviceName, 129);
    return ERROR_SUCCESS;
}

/* The country of the id, with its name after the record, and the id of the next one. */
uint32_t RasGetCountryInfoW(RASCTRYINFO *info, uint32_t *size)
{
    size_t count = sizeof countries / sizeof countries[0], i;
    uint32_t needed;
    if (info == NULL || size == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    if (info->dwSize != sizeof(RASCTRYINFO))
    {
        return ERROR_INVALID_SIZE;
    }
    for (i = 0; i < count && countries[i].id != info->dwCountryID; i++)
    {
    }
    if (i == count)
    {
        return ERROR_INVALID_PARAMETER;
    }
    needed = (uint32_t)(sizeof(RASCTRYINFO) + (strlen(countries[i].name) + 1) * sizeof(uint16_t));
    if (*size < needed)
    {
        *size = needed;
        return ERROR_BUFFER_TOO_SMALL;
    }
    *size = needed;
    info->dwNextCountryID = i + 1 < count ? countries[i + 1].id : 0;
    info->dwCountryCode = countries[i].code;
    info->dwCountryNameOffset = sizeof(RASCTRYINFO);
    Utf8ToUtf16(countries[i].name, (uint16_t *)(info + 1), strlen(countries[i].name) + 1);
    return ERROR_SUCCESS;
}

/*
 * Dials the entry synchronously: an entry of the phonebook on the modem connects while the
 * modem is free (see the top of this file).
 */
uint32_t RasDialW(void *dialExtensions, const uint16_t *phonebook, const RASDIALPARAMSW *dialParams, uint32_t notifierType, void *notifier, void **rasConn)
{
    char path[4096], entry[771], device[388];
    Text text;
    long section;
    uint32_t result;
    if (dialParams == NULL || rasConn == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    if (dialParams->dwSize != sizeof(RASDIALPARAMSW))
    {
        return ERROR_INVALID_SIZE;
    }
    *rasConn = NULL;
    pthread_mutex_lock(&lock);
    if ((result = LoadEntry(phonebook, dialParams->szEntryName, path, sizeof path, &text, entry, &section)) != ERROR_SUCCESS)
    {
        pthread_mutex_unlock(&lock);
        return result;
    }
    snprintf(device, sizeof device, "%s", GetValue(&text, section, "Device"));
    if (strcmp(device, MODEM_NAME) != 0)
    {
        result = ERROR_DEVICE_DOES_NOT_EXIST;
    }
    else if (connection.handle != 0)
    {
        result = ERROR_PORT_NOT_AVAILABLE;
    }
    else
    {
        connection.handle = nextHandle++;
        snprintf(connection.entry, sizeof connection.entry, "%s", entry);
        Utf16ToUtf8(dialParams->szPhoneNumber, connection.number, sizeof connection.number);
        if (connection.number[0] == 0)
        {
            snprintf(connection.number, sizeof connection.number, "%s", GetValue(&text, section, "PhoneNumber"));
        }
        memset(connection.phonebook, 0, sizeof connection.phonebook);
        Utf8ToUtf16(path, connection.phonebook, 260);
        clock_gettime(CLOCK_MONOTONIC, &connection.start);
        *rasConn = (void *)connection.handle;
    }
    FreeText(&text);
    pthread_mutex_unlock(&lock);
    return result;
}

/* ERROR_SUCCESS for the connection's handle; else whether it was ever one. */
static uint32_t CheckHandle(void *rasConn)
{
    uintptr_t handle = (uintptr_t)rasConn;
    if (handle != 0 && handle == connection.handle)
    {
        return ERROR_SUCCESS;
    }
    return handle >= FIRST_HANDLE && handle < nextHandle ? ERROR_NO_CONNECTION : ERROR_INVALID_HANDLE;
}

uint32_t RasHangUpW(void *rasConn)
{
    uint32_t result;
    pthread_mutex_lock(&lock);
    if ((result = CheckHandle(rasConn)) == ERROR_SUCCESS)
    {
        memset(&connection, 0, sizeof connection);
    }
    pthread_mutex_unlock(&lock);
    return result;
}

uint32_t RasEnumConnectionsW(RASCONNW *connections, uint32_t *size, uint32_t *count)
{
    uint32_t needed;
    if (size == NULL || count == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    if (connections != NULL && connections->dwSize != sizeof(RASCONNW))
    {
        return ERROR_INVALID_SIZE;
    }
    pthread_mutex_lock(&lock);
    *count = connection.handle != 0;
    needed = *count * (uint32_t)sizeof(RASCONNW);
    if (*size < needed || (needed > 0 && connections == NULL))
    {
        *size = needed;
        pthread_mutex_unlock(&lock);
        return ERROR_BUFFER_TOO_SMALL;
    }
    *size = needed;
    if (*count > 0)
    {
        memset(connections, 0, sizeof(RASCONNW));
        connections->dwSize = sizeof(RASCONNW);
        connections->hrasconn = (void *)connection.handle;
        Utf8ToUtf16(connection.entry, connections->szEntryName, 257);
        Utf8ToUtf16(MODEM_TYPE, connections->szDeviceType, 17);
        Utf8ToUtf16(MODEM_NAME, connections->szDeviceName, 129);
        memcpy(connections->szPhonebook, connection.phonebook, sizeof connections->szPhonebook);
        connections->dwSubEntry = 1;
    }
    pthread_mutex_unlock(&lock);
    return ERROR_SUCCESS;
}

uint32_t RasGetConnectStatusW(void *rasConn, RASCONNSTATUSW *status)
{
    uint32_t result;
    if (status == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    if (status->dwSize != sizeof(RASCONNSTATUSW))
    {
        return ERROR_INVALID_SIZE;
    }
    pthread_mutex_lock(&lock);
    if ((result = CheckHandle(rasConn)) == ERROR_SUCCESS)
    {
        memset(status, 0, sizeof *status);
        status->dwSize = sizeof(RASCONNSTATUSW);
        status->rasconnstate = RASCS_Connected;
        Utf8ToUtf16(MODEM_TYPE, status->szDeviceType, 17);
        Utf8ToUtf16(MODEM_NAME, status->szDeviceName, 129);
        Utf8ToUtf16(connection.number, status->szPhoneNumber, 129);
    }
    pthread_mutex_unlock(&lock);
    return result == ERROR_NO_CONNECTION ? ERROR_INVALID_HANDLE : result;
}

/* The connection's time in milliseconds; no bytes go through the modem here. */
uint32_t RasGetConnectionStatistics(void *rasConn, RAS_STATS *statistics)
{
    uint32_t result;
    if (statistics == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    if (statistics->dwSize != sizeof(RAS_STATS))
    {
        return ERROR_INVALID_SIZE;
    }
    pthread_mutex_lock(&lock);
    if ((result = CheckHandle(rasConn)) == ERROR_SUCCESS)
    {
        struct timespec now;
        clock_gettime(CLOCK_MONOTONIC, &now);
        memset(statistics, 0, sizeof *statistics);
        statistics->dwSize = sizeof(RAS_STATS);
        statistics->dwConnectDuration = (uint32_t)((now.tv_sec - connection.start.tv_sec) * 1000
            + (now.tv_nsec - connection.start.tv_nsec) / 1000000);
    }
    pthread_mutex_unlock(&lock);
    return result == ERROR_NO_CONNECTION ? ERROR_INVALID_HANDLE : result;
}

uint32_t RasGetErrorStringW(uint32_t errorValue, uint16_t *errorString, uint32_t size)
{
    if (errorString == NULL)
    {
        return ERROR_INVALID_PARAMETER;
    }
    for (size_t i = 0; i < sizeof errorTexts / sizeof errorTexts[0]; i++)
    {
        if (errorTexts[i].error == errorValue)
        {
            if (size < strlen(errorTexts[i].text) + 1)
            {
                return ERROR_INSUFFICIENT_BUFFER;
            }
            Utf8ToUtf16(errorTexts[i].text, errorString, size);
            return ERROR_SUCCESS;
        }
    }
    return ERROR_INVALID_PARAMETER;
}
