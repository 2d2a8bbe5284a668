/*
 * Helpers shared by the stand-ins of this folder: Windows' UTF-16 text to and from UTF-8, the
 * paths of the files in which the stand-in hosts keep their state, in the folder of this
 * library (out/, the product's setup folder), and reading Mono's registry store of
 * HKEY_LOCAL_MACHINE, where the stand-in modem leaves what Windows registers when it is plugged in.
 */
#ifndef STANDIN_H
#define STANDIN_H

#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>

/* The length of a zero-ended UTF-16 text. */
static inline size_t Utf16Length(const uint16_t *text)
{
    size_t length = 0;
    while (text != NULL && text[length] != 0)
    {
        length++;
    }
    return length;
}

/* UTF-16 to UTF-8, cut to fit size bytes with the zero; NULL gives "". */
static inline void Utf16ToUtf8(const uint16_t *text, char *out, size_t size)
{
    size_t length = 0;
    for (; text != NULL && *text != 0; text++)
    {
        uint32_t c = *text;
        char bytes[4];
        size_t count;
        if (c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (*++text - 0xDC00);
        }
        if (c < 0x80)
        {
            bytes[0] = (char)c;
            count = 1;
        }
        else if (c < 0x800)
        {
            bytes[0] = (char)(0xC0 | (c >> 6));
            bytes[1] = (char)(0x80 | (c & 0x3F));
            count = 2;
        }
        else if (c < 0x10000)
        {
            bytes[0] = (char)(0xE0 | (c >> 12));
            bytes[1] = (char)(0x80 | ((c >> 6) & 0x3F));
            bytes[2] = (char)(0x80 | (c & 0x3F));
            count = 3;
        }
        else
        {
            bytes[0] = (char)(0xF0 | (c >> 18));
            bytes[1] = (char)(0x80 | ((c >> 12) & 0x3F));
            bytes[2] = (char)(0x80 | ((c >> 6) & 0x3F));
            bytes[3] = (char)(0x80 | (c & 0x3F));
            count = 4;
        }
        if (length + count + 1 > size)
        {
            break;
        }
        memcpy(out + length, bytes, count);
        length += count;
    }
    out[length] = 0;
}

/* UTF-8 to UTF-16, cut to fit capacity characters with the zero. */
static inline void Utf8ToUtf16(const char *text, uint16_t *out, size_t capacity)
{
    const unsigned char *s = (const unsigned char *)text;
    size_t length = 0;
    while (*s != 0 && length + 1 < capacity)
    {
        uint32_t c = *s++;
        if (c >= 0xF0 && s[0] && s[1] && s[2])
        {
            c = ((c & 0x07) << 18) | ((s[0] & 0x3F) << 12) | ((s[1] & 0x3F) << 6) | (s[2] & 0x3F);
            s += 3;
        }
        else if (c >= 0xE0 && s[0] && s[1])
        {
            c = ((c & 0x0F) << 12) | ((s[0] & 0x3F) << 6) | (s[1] & 0x3F);
            s += 2;
        }
        else if (c >= 0xC0 && s[0])
        {
            c = ((c & 0x1F) << 6) | (s[0] & 0x3F);
            s += 1;
        }
        if (c >= 0x10000)
        {
            if (length + 2 >= capacity)
            {
                break;
            }
            out[length++] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10));
            c = 0xDC00 + ((c - 0x10000) & 0x3FF);
        }
        out[length++] = (uint16_t)c;
    }
    out[length] = 0;
}

/* The path of a file in the folder of this library (relative uses '/'). */
static inline void StandInPath(const char *relative, char *path, size_t size)
{
    Dl_info info;
    const char *slash = NULL;
    if (dladdr((void *)StandInPath, &info) != 0 && info.dli_fname != NULL)
    {
        slash = strrchr(info.dli_fname, '/');
    }
    if (slash == NULL)
    {
        snprintf(path, size, "%s", relative);
    }
    else
    {
        snprintf(path, size, "%.*s/%s", (int)(slash - info.dli_fname), info.dli_fname, relative);
    }
}

/*
 * Mono keeps HKEY_LOCAL_MACHINE as folders under MONO_HKLM: a key is a folder named in lower case,
 * its values are in the folder's values.xml, e.g. <value name="Service" type="string">usbccgp</value>.
 */
#define MONO_HKLM "/etc/mono/registry/LocalMachine"

/* The folder of an HKLM key given by its Windows path ('\\' between names). */
static inline void RegistryKeyFolder(const char *key, char *path, size_t size)
{
    size_t length = (size_t)snprintf(path, size, "%s/", MONO_HKLM);
    for (; *key != 0 && length + 1 < size; key++)
    {
        path[length++] = (*key == '\\') ? '/' : (char)tolower((unsigned char)*key);
    }
    path[length] = 0;
}

/* A string value of the key kept in folder, its XML escapes undone; 0 when there is none. */
static inline int RegistryString(const char *folder, const char *name, char *out, size_t size)
{
    char path[2048];
    char pattern[256];
    char text[16384];
    snprintf(path, sizeof path, "%s/values.xml", folder);
    FILE *file = fopen(path, "r");
    if (file == NULL)
    {
        return 0;
    }
    size_t read = fread(text, 1, sizeof text - 1, file);
    fclose(file);
    text[read] = 0;
    snprintf(pattern, sizeof pattern, "<value name=\"%s\"", name);
    char *value = strstr(text, pattern);
    char *start = (value == NULL) ? NULL : strchr(value, '>');
    if (start == NULL || start[-1] == '/')
    {
        return 0;
    }
    char *end = strstr(++start, "</value>");
    if (end == NULL)
    {
        return 0;
    }
    size_t length = 0;
    static const char *escapes[][2] = { { "&amp;", "&" }, { "&lt;", "<" }, { "&gt;", ">" }, { "&quot;", "\"" }, { "&apos;", "'" } };
    for (char *c = start; c < end && length + 1 < size; c++)
    {
        char letter = *c;
        for (size_t e = 0; letter == '&' && e < sizeof escapes / sizeof escapes[0]; e++)
        {
            if (strncmp(c, escapes[e][0], strlen(escapes[e][0])) == 0)
            {
                c += strlen(escapes[e][0]) - 1;
                letter = escapes[e][1][0];
                break;
            }
        }
        out[length++] = letter;
    }
    out[length] = 0;
    return 1;
}

/*
 * The device tree (cfgmgr32.c): a device is present while its key
 * HKLM\SYSTEM\CurrentControlSet\Enum\<instance ID> exists; DeviceNode gives the devnode handle of
 * an instance ID (the same for the process's life, 0 when the table is full).
 */
#define ENUM_KEY "SYSTEM\\CurrentControlSet\\Enum\\"

static inline int DevicePresent(const char *instanceId)
{
    char key[512];
    char folder[1024];
    struct stat status;
    snprintf(key, sizeof key, "%s%s", ENUM_KEY, instanceId);
    RegistryKeyFolder(key, folder, sizeof folder);
    return stat(folder, &status) == 0 && S_ISDIR(status.st_mode);
}

uint32_t DeviceNode(const char *instanceId);

#endif
