/*
 * Stand-in for the Windows gdi32.dll function that the product's code calls through DllImport
 * (054's BalloonView clips its window with CreateRoundRectRgn). Windows is a host these machines
 * lack; under Mono the assembly's NAME.config maps "Gdi32.dll" to this library
 * (libgalrotrowin32.so). Mono's Region.FromHrgn takes a libgdiplus region as the HRGN, so the
 * region is built as one, with libgdiplus, the library Mono's System.Drawing runs on.
 */
#include <dlfcn.h>
#include <stdint.h>

typedef int (*GdipCreatePathFn)(int fillMode, void **path);
typedef int (*GdipAddPathArcFn)(void *path, float x, float y, float width, float height,
                                float startAngle, float sweepAngle);
typedef int (*GdipPathFn)(void *path);
typedef int (*GdipCreateRegionPathFn)(void *path, void **region);

/*
 * A rectangle from (left, top) to (right, bottom) with corners rounded by ellipses of
 * ellipseWidth x ellipseHeight; NULL when it can't be made, as Windows answers on failure.
 */
void *CreateRoundRectRgn(int32_t left, int32_t top, int32_t right, int32_t bottom,
                         int32_t ellipseWidth, int32_t ellipseHeight)
{
    void *gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY);
    if (!gdiplus)
        gdiplus = dlopen("libgdiplus.so", RTLD_LAZY);
    if (!gdiplus)
        return 0;
    GdipCreatePathFn createPath = (GdipCreatePathFn)dlsym(gdiplus, "GdipCreatePath");
    GdipAddPathArcFn addArc = (GdipAddPathArcFn)dlsym(gdiplus, "GdipAddPathArc");
    GdipPathFn closeFigure = (GdipPathFn)dlsym(gdiplus, "GdipClosePathFigure");
    GdipPathFn deletePath = (GdipPathFn)dlsym(gdiplus, "GdipDeletePath");
    GdipCreateRegionPathFn createRegion = (GdipCreateRegionPathFn)dlsym(gdiplus, "GdipCreateRegionPath");
    void *path = 0, *region = 0;
    if (!createPath || !addArc || !closeFigure || !deletePath || !createRegion || createPath(0, &path) != 0)
        return 0;
    float w = (float)ellipseWidth, h = (float)ellipseHeight;
    addArc(path, (float)left, (float)top, w, h, 180.0f, 90.0f);
    addArc(path, (float)right - w, (float)top, w, h, 270.0f, 90.0f);
    addArc(path, (float)right - w, (float)bottom - h, w, h, 0.0f, 90.0f);
    addArc(path, (float)left, (float)bottom - h, w, h, 90.0f, 90.0f);
    closeFigure(path);
    if (createRegion(path, &region) != 0)
        region = 0;
    deletePath(path);
    return region;
}
