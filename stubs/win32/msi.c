/*
 * Stand-in for the Windows Installer function (msi.dll) that the product's code calls through
 * DllImport (112's MsiInstall, on the SMS check that the tray icon's menu makes). Windows is a
 * host these machines lack; under Mono 112's Galrotro.Platform.dll.config maps "msi.dll" to this
 * library. No product is installed through Windows Installer here (the install step writes the
 * registry, as README's "The installed environment" says), so every feature is unknown, as
 * Windows answers for a product it does not know.
 * Only the function listed here is provided.
 */
#include <stdint.h>

#define INSTALLSTATE_UNKNOWN (-1)

int32_t MsiQueryFeatureState(const uint16_t *product, const uint16_t *feature)
{
    (void)product;
    (void)feature;
    return INSTALLSTATE_UNKNOWN;
}
