/*
 * Stand-in for the main program's background-tools helpers (WzBGTools32.dll / WzBGTools64.dll):
 * the schedule-for-deletion (S4DEL) manager and the directory manager (DIRX) as GalroVel's
 * NativeMethods calls them during a scan. The deletion schedule is read from the text file named
 * by WZ_S4DEL_LIST (one scheduled local path per line, UTF-8) when the manager is initialised; with
 * no such file nothing is scheduled. Strings arrive as UTF-16 (CharSet.Unicode).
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

/* Cloud entries are never scheduled here: no cloud provider stands behind this stand-in. */
int IsDeletionScheduleEntry(void *manager, int spid, const wchar16 *authId, const wchar16 *serverName, const wchar16 *itemId)
{
    (void)manager; (void)spid; (void)authId; (void)serverName; (void)itemId;
    return 0;
}
