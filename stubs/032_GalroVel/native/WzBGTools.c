/*
 * Stand-in for the main program's background-tools helpers (WzBGTools32.dll / WzBGTools64.dll):
 * the schedule-for-deletion (S4DEL) manager and the directory manager (DIRX) as GalroVel's
 * NativeMethods calls them during a scan. The deletion schedule is read from the text file named
 * by WZ_S4DEL_LIST (one scheduled local path per line, UTF-8) when the manager is initialised; with
 * no such file nothing is scheduled. Strings arrive as UTF-16 (CharSet.Unicode).
 * Cloud items are read through the provider the main program hands out for the account
 * (PickerCustomCloud.GetCloudProvider: a callback reading a range of an item into a buffer): a range
 * is written at its offset into the file of the item's name in the given folder, an archive is that
 * file whole, and a zip's entries are read from its central directory.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wchar16;

typedef struct {
    char **paths;
    int count;
} S4DEL;

static char *to_utf8(const wchar16 *s)
{
    size_t n = 0, i = 0;
    char *out;
    const wchar16 *p;
    for (p = s; p && *p; p++)
        n++;
    out = malloc(n * 3 + 1);
    if (!out)
        return NULL;
    for (p = s; p && *p; p++) {
        unsigned int c = *p;
        if (c < 0x80) {
            out[i++] = (char)c;
        } else if (c < 0x800) {
            out[i++] = (char)(0xC0 | (c >> 6));
            out[i++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[i++] = (char)(0xE0 | (c >> 12));
            out[i++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[i++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[i] = 0;
    return out;
}

void *CreateS4DELManager(void)
{
    return calloc(1, sizeof(S4DEL));
}

int InitS4DELManager(void *manager)
{
    S4DEL *m = manager;
    const char *path = getenv("WZ_S4DEL_LIST");
    char line[4096];
    FILE *f;
    if (!m)
        return 0;
    if (!path || !*path || !(f = fopen(path, "r")))
        return 1;
    while (fgets(line, sizeof line, f)) {
        size_t len = strcspn(line, "\r\n");
        line[len] = 0;
        if (!len)
            continue;
        m->paths = realloc(m->paths, sizeof(char *) * (m->count + 1));
        m->paths[m->count++] = strdup(line);
    }
    fclose(f);
    return 1;
}

void DeleteS4DELManager(void *manager)
{
    S4DEL *m = manager;
    int i;
    if (!m)
        return;
    for (i = 0; i < m->count; i++)
        free(m->paths[i]);
    free(m->paths);
    free(m);
}

static int dirx_initialized = 0;

int InitDIRXManager(void)
{
    dirx_initialized = 1;
    return 1;
}

void UnInitDIRXManager(void)
{
    dirx_initialized = 0;
}

int IsDeletionScheduleEntryByPath(void *manager, const wchar16 *path)
{
    S4DEL *m = manager;
    char *p;
    int i, found = 0;
    if (!m || !path)
        return 0;
    p = to_utf8(path);
    for (i = 0; p && i < m->count && !found; i++)
        found = strcmp(m->paths[i], p) == 0;
    free(p);
    return found;
}

/* Cloud entries are never scheduled here: the schedule file lists local paths only. */
int IsDeletionScheduleEntry(void *manager, int spid, const wchar16 *authId, const wchar16 *serverName, const wchar16 *itemId)
{
    (void)manager; (void)spid; (void)authId; (void)serverName; (void)itemId;
    return 0;
}

typedef struct {
    uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

/* NativeMethods.WzCloudItem4 (its WzProfile2 profile first). */
typedef struct {
    int32_t spid;
    wchar16 authId[260], profileName[260];
    wchar16 itemId[1024], parentId[1024], name[260], path[1024];
    int64_t length;
    int32_t isFolder, isDownloadable;
    SYSTEMTIME created, modified;
} WzCloudItem4;

typedef int64_t (*ReadRange)(const wchar16 *itemId, const wchar16 *name, int64_t offset, int64_t length, uint8_t *buffer);

int DownloadItemsRangeFromCloud(ReadRange provider, void *hwnd, const WzCloudItem4 *item, const wchar16 *folder, int64_t offset, int64_t length, int64_t flags)
{
    char *dir = to_utf8(folder), *name = to_utf8(item->name), *path;
    uint8_t *buffer;
    int64_t read = -1;
    int ok;
    FILE *f;
    (void)hwnd; (void)flags;
    if (length > item->length - offset)
        length = item->length - offset;
    buffer = malloc(length > 0 ? length : 1);
    if (provider && buffer && length >= 0)
        read = provider(item->itemId, item->name, offset, length, buffer);
    path = malloc(strlen(dir) + strlen(name) + 2);
    sprintf(path, "%s/%s", dir, name);
    f = read < 0 ? NULL : fopen(path, "r+b");
    if (read >= 0 && !f)
        f = fopen(path, "wb");
    ok = f && !fseek(f, offset, SEEK_SET) && fwrite(buffer, 1, read, f) == (size_t)read;
    if (f && fclose(f))
        ok = 0;
    free(buffer); free(path); free(dir); free(name);
    return ok;
}

int CreateVirtualArchiveByCloudItem(ReadRange provider, void *hwnd, const WzCloudItem4 *item, const wchar16 *folder)
{
    return DownloadItemsRangeFromCloud(provider, hwnd, item, folder, 0, item->length, 0);
}

static unsigned int le(const uint8_t *p, int n)
{
    unsigned int v = 0;
    while (n--)
        v = v << 8 | p[n];
    return v;
}

static void dos_time(SYSTEMTIME *t, unsigned int time, unsigned int date)
{
    memset(t, 0, sizeof *t);
    t->wYear = 1980 + (date >> 9);
    t->wMonth = (date >> 5) & 15;
    t->wDay = date & 31;
    t->wHour = time >> 11;
    t->wMinute = (time >> 5) & 63;
    t->wSecond = (time & 31) * 2;
}

/* The callers' array has 255 slots (BGTCloudFolder). Names are taken as UTF-8. */
int LoadZipEntries(WzCloudItem4 *entries, int *count, const wchar16 *zipPath)
{
    char *path = to_utf8(zipPath);
    FILE *f = fopen(path, "rb");
    uint8_t *zip = NULL, *p;
    long size = 0, eocd;
    unsigned int i, n = 0, at;
    *count = 0;
    free(path);
    if (f && !fseek(f, 0, SEEK_END) && (size = ftell(f)) >= 22 && (zip = malloc(size)) && !fseek(f, 0, SEEK_SET))
        size = (long)fread(zip, 1, size, f);
    if (f)
        fclose(f);
    for (eocd = size - 22; zip && eocd >= 0 && le(zip + eocd, 4) != 0x06054b50; eocd--)
        ;
    if (!zip || eocd < 0) {
        free(zip);
        return 0;
    }
    n = le(zip + eocd + 10, 2);
    at = le(zip + eocd + 16, 4);
    for (i = 0; i < n && *count < 255 && at + 46 <= (unsigned long)eocd && le(zip + at, 4) == 0x02014b50; i++) {
        WzCloudItem4 *e = &entries[(*count)++];
        unsigned int len = le(zip + at + 28, 2), c, k = 0, j = 0;
        p = zip + at + 46;
        while (j < len && k < 259) {
            c = p[j++];
            int more = c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
            c &= more == 2 ? 0x0F : more ? 0x1F : 0xFF;
            while (more-- && j < len)
                c = c << 6 | (p[j++] & 0x3F);
            e->name[k++] = (wchar16)c;
        }
        e->name[k] = 0;
        e->length = le(zip + at + 24, 4);
        e->isFolder = len && p[len - 1] == '/';
        dos_time(&e->created, le(zip + at + 12, 2), le(zip + at + 14, 2));
        e->modified = e->created;
        at += 46 + len + le(zip + at + 30, 2) + le(zip + at + 32, 2);
    }
    free(zip);
    return 1;
}
