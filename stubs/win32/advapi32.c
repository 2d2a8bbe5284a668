/*
 * Stand-in for the Windows advapi32.dll functions that the product's code calls through
 * DllImport on a path that a job needs. Windows is a host these machines lack; under Mono
 * each assembly's NAME.dll.config maps "advapi32.dll" to this library (libgalrotrowin32.so).
 * Only the functions listed here are provided.
 */
#include <stdint.h>
#include <string.h>

#define SECURITY_DESCRIPTOR_REVISION 1u
#define SE_DACL_PRESENT 0x0004u
#define SE_DACL_DEFAULTED 0x0008u

/* SECURITY_DESCRIPTOR in absolute format. */
typedef struct SecurityDescriptor
{
    uint8_t revision;
    uint8_t sbz1;
    uint16_t control;
    void *owner;
    void *group;
    void *sacl;
    void *dacl;
} SecurityDescriptor;

/* A descriptor with no owner, group, SACL or DACL; 0 for another revision than 1. */
int32_t InitializeSecurityDescriptor(SecurityDescriptor *securityDescriptor, uint32_t revision)
{
    if (revision != SECURITY_DESCRIPTOR_REVISION)
    {
        return 0;
    }

    memset(securityDescriptor, 0, sizeof(SecurityDescriptor));
    securityDescriptor->revision = (uint8_t)revision;
    return 1;
}

/* Sets the DACL and its flags; a present but NULL DACL grants everyone access. */
int32_t SetSecurityDescriptorDacl(SecurityDescriptor *securityDescriptor, int32_t daclPresent, void *dacl, int32_t daclDefaulted)
{
    if (securityDescriptor->revision != SECURITY_DESCRIPTOR_REVISION)
    {
        return 0;
    }

    securityDescriptor->control &= (uint16_t)~(SE_DACL_PRESENT | SE_DACL_DEFAULTED);
    securityDescriptor->dacl = NULL;
    if (daclPresent)
    {
        securityDescriptor->control |= SE_DACL_PRESENT | (daclDefaulted ? SE_DACL_DEFAULTED : 0u);
        securityDescriptor->dacl = dacl;
    }

    return 1;
}
