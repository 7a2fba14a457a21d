/*
 * Stand-in for the host's native shared services WzSharedServices32.dll / WzSharedServices64.dll
 * as the PII scanner calls them (PIIScanner.WPFUI.Utils.QuavoTorMethods). It holds no licence and
 * refuses: no shared-service session is started, the nag is refused, the licence status is
 * "not licensed" and the licence check fails, so the scanner closes at its licence gate. The
 * pickers choose nothing and the usage log takes nothing.
 *
 * Build on Windows next to PIIScanner.exe:
 *   cl /LD /Fe:WzSharedServices64.dll WzSharedServices.c
 *   x86_64-w64-mingw32-gcc -shared -o WzSharedServices64.dll WzSharedServices.c
 *   (32-bit: the same with a 32-bit compiler and the name WzSharedServices32.dll)
 */
#include <stddef.h>
#include <wchar.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#define CALL __stdcall
#else
#define EXPORT __attribute__((visibility("default")))
#define CALL
#endif

typedef int BOOL;
typedef void *HANDLE;

EXPORT HANDLE CALL CreateSession(int appletId, const wchar_t *mode, const wchar_t *commandLine)
{
    (void)appletId; (void)mode; (void)commandLine;
    return NULL;
}

EXPORT void CALL DestroySession(HANDLE session)
{
    (void)session;
}

EXPORT BOOL CALL ShowNag(HANDLE hwnd)
{
    (void)hwnd;
    return 0;
}

EXPORT void CALL GetLicenseStatus(HANDLE hwnd, int *status)
{
    (void)hwnd;
    *status = 0;
}

EXPORT BOOL CALL CheckLicense(HANDLE hwnd)
{
    (void)hwnd;
    return 0;
}

/* The item structs are passed through untouched; nothing is chosen. */
EXPORT BOOL CALL FileSelection(HANDLE hwnd, const wchar_t *title, const wchar_t *buttonCaption, const wchar_t *filter,
                               const void *defaultFolder, void *items, int *count, BOOL allowCloud, BOOL allowLocal,
                               BOOL multiSelect, BOOL showFolders, BOOL saveMode, BOOL allowZip)
{
    (void)hwnd; (void)title; (void)buttonCaption; (void)filter; (void)defaultFolder; (void)items;
    (void)allowCloud; (void)allowLocal; (void)multiSelect; (void)showFolders; (void)saveMode; (void)allowZip;
    *count = 0;
    return 0;
}

EXPORT BOOL CALL DestinationFolderSelection(HANDLE hwnd, const wchar_t *title, const wchar_t *buttonCaption,
                                            const void *defaultFolder, void *folder, BOOL allowCloud, BOOL allowLocal,
                                            BOOL allowNewFolder, BOOL allowZip)
{
    (void)hwnd; (void)title; (void)buttonCaption; (void)defaultFolder; (void)folder;
    (void)allowCloud; (void)allowLocal; (void)allowNewFolder; (void)allowZip;
    return 0;
}

EXPORT BOOL CALL LogAppletFeatureEvent(const wchar_t *eventName, const wchar_t *eventProperties)
{
    (void)eventName; (void)eventProperties;
    return 0;
}
