/*
 * Stand-in for UkWisprAuth.dll, the UK operator's sign-in library that 012's plug-in
 * (Galrotro.Plugin.UkWisprAuth) calls to make the WISPr hotspot password of a SIM. The operator's
 * library is not in the tree and its algorithm is not known; this one derives the password from the
 * IMSI in a plain way (64-bit FNV-1a over the IMSI's digits, as 16 upper-case hex digits), so the
 * same SIM always gets the same password. Under Mono the plug-in's
 * Galrotro.Plugin.UkWisprAuth.dll.config maps "UkWisprAuth.dll" to this library.
 * Only the function the plug-in calls is provided.
 */
#include <stdint.h>
#include <stdio.h>

#define GENPASSWORD_OK 0
#define GENPASSWORD_BAD_IMSI 1

/*
 * Writes the password for the IMSI (ANSI, 6 to 15 digits) into result, a buffer of at least 17
 * chars (the plug-in's caller gives 65): 0 on success; 1 and an empty result for a missing or
 * malformed IMSI.
 */
int32_t GenPassword(const char *imsi, char *result)
{
    uint64_t hash = 14695981039346656037ULL;
    int length = 0;

    if (result == NULL)
        return GENPASSWORD_BAD_IMSI;
    result[0] = '\0';
    if (imsi == NULL)
        return GENPASSWORD_BAD_IMSI;

    for (; imsi[length] != '\0'; length++)
    {
        if (imsi[length] < '0' || imsi[length] > '9')
            return GENPASSWORD_BAD_IMSI;
        hash ^= (unsigned char)imsi[length];
        hash *= 1099511628211ULL;
    }
    if (length < 6 || length > 15)
        return GENPASSWORD_BAD_IMSI;

    snprintf(result, 17, "%016llX", (unsigned long long)hash);
    return GENPASSWORD_OK;
}
