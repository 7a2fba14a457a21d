/*
 * Stand-in for the main program's native shared services (WzSharedServices32.dll /
 * WzSharedServices64.dll) as GalroVel's QuavotorMethods calls them. It keeps no licence: the
 * silent licence check always refuses, and no background-tool schedule is known. Feature events
 * are appended to the file named by WZ_FEATURE_LOG (one "name<TAB>properties" line each) when
 * that variable is set. Strings arrive as UTF-16 (CharSet.Unicode).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef uint16_t wchar16;

static void write_utf16(FILE *f, const wchar16 *s)
{
    if (!s)
        return;
    for (; *s; s++) {
        unsigned int c = *s;
        if (c >= 0xD800 && c <= 0xDBFF && s[1] >= 0xDC00 && s[1] <= 0xDFFF) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[1] - 0xDC00);
            s++;
        }
        if (c < 0x80) {
            fputc((int)c, f);
        } else if (c < 0x800) {
            fputc(0xC0 | (c >> 6), f);
            fputc(0x80 | (c & 0x3F), f);
        } else if (c < 0x10000) {
            fputc(0xE0 | (c >> 12), f);
            fputc(0x80 | ((c >> 6) & 0x3F), f);
            fputc(0x80 | (c & 0x3F), f);
        } else {
            fputc(0xF0 | (c >> 18), f);
            fputc(0x80 | ((c >> 12) & 0x3F), f);
            fputc(0x80 | ((c >> 6) & 0x3F), f);
            fputc(0x80 | (c & 0x3F), f);
        }
    }
}

static int initialized = 0;

int NecessaryInit(void)
{
    initialized = 1;
    return 1;
}

void NecessaryUnInit(void)
{
    initialized = 0;
}

int LogAppletFeatureEvent(const wchar16 *eventName, const wchar16 *eventProperties)
{
    const char *path = getenv("WZ_FEATURE_LOG");
    FILE *f;
    if (!path || !*path)
        return 0;
    f = fopen(path, "a");
    if (!f)
        return 0;
    write_utf16(f, eventName);
    fputc('\t', f);
    write_utf16(f, eventProperties);
    fputc('\n', f);
    fclose(f);
    return 1;
}

/* No schedule is recorded here, so the frequency is left as the caller passed it. */
int GetBGToolInfo(const wchar16 *guid, int *freq)
{
    (void)guid;
    (void)freq;
    return 0;
}

int IsFIPSComplianceRequired(void)
{
    return 0;
}

/* No licence can be had from this stand-in. */
int CheckLicenseSilent(void *hwnd)
{
    (void)hwnd;
    return 0;
}
