/*
 * Stands in for the product's native libraries that MiraTia (010) imports: libapi32/64.dll
 * (zip context, zip dialogs, file pickers, nag/register/purchase, logging) and
 * WXFManager32/64.dll (the extensions manager, of which only the save-as-zip cloud picker and
 * what it needs). Built with the machine's C compiler into libapi64.so / libWXFManager64.so (and
 * the 32 names) beside the tests, where Mono finds them for the DllImports as written.
 *
 * The dialogs show no window here: what the user would enter comes from the answer file named
 * by MIRATIA_DIALOG_INPUT, one "key=value" per line ("action=cancel" or no file is Cancel).
 * Keys: folder, name, zip, password, path, file (repeatable), encryption, compression,
 * namefromdate, conversion, controls.
 * Licence state answers unpaid: not registered, evaluation expired, nags end without purchase,
 * Pro refused. Only a test's own call to StandInSetPaid (no setting, no start) makes it registered.
 * The installed program's version is read from MIRATIA_QUAVOTOR_VERSION ("major.minor").
 * Zip writes stored (uncompressed) entries; encryption is not done here, so Zip fails when asked.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wch;
typedef int (*StoreStringHandle)(const wch *s);
typedef int (*CheckDefaultValueCallBack)(int flag, void *owner);

/* ---------- UTF-16 <-> UTF-8 ---------- */

static size_t wlen(const wch *s) { size_t n = 0; if (s) while (s[n]) n++; return n; }

static char *w2u(const wch *s)
{
    size_t n = wlen(s), i, o = 0;
    char *r = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) { c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00); }
        if (c < 0x80) r[o++] = (char)c;
        else if (c < 0x800) { r[o++] = 0xC0 | (c >> 6); r[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { r[o++] = 0xE0 | (c >> 12); r[o++] = 0x80 | ((c >> 6) & 0x3F); r[o++] = 0x80 | (c & 0x3F); }
        else { r = realloc(r, n * 4 + 1); r[o++] = 0xF0 | (c >> 18); r[o++] = 0x80 | ((c >> 12) & 0x3F); r[o++] = 0x80 | ((c >> 6) & 0x3F); r[o++] = 0x80 | (c & 0x3F); }
    }
    r[o] = 0;
    return r;
}

/* Writes s into buf of cap characters (terminator included); returns the characters written. */
static size_t u2w(const char *s, wch *buf, size_t cap)
{
    size_t o = 0;
    const unsigned char *p = (const unsigned char *)s;
    if (cap == 0) return 0;
    while (*p && o + 1 < cap) {
        uint32_t c;
        if (*p < 0x80) c = *p++;
        else if ((*p & 0xE0) == 0xC0) { c = (*p++ & 0x1F) << 6; c |= (*p++ & 0x3F); }
        else if ((*p & 0xF0) == 0xE0) { c = (*p++ & 0x0F) << 12; c |= (*p++ & 0x3F) << 6; c |= (*p++ & 0x3F); }
        else { c = (*p++ & 0x07) << 18; c |= (*p++ & 0x3F) << 12; c |= (*p++ & 0x3F) << 6; c |= (*p++ & 0x3F); }
        if (c >= 0x10000) {
            if (o + 2 >= cap) break;
            c -= 0x10000; buf[o++] = 0xD800 + (c >> 10); buf[o++] = 0xDC00 + (c & 0x3FF);
        } else buf[o++] = (wch)c;
    }
    buf[o] = 0;
    return o;
}

static int store(StoreStringHandle pfn, const char *s)
{
    size_t n = strlen(s) + 1;
    wch *w = malloc(n * sizeof(wch) * 2);
    int r;
    u2w(s, w, n * 2);
    r = pfn(w);
    free(w);
    return r;
}

/* ---------- the answer file: what the user enters into a dialog ---------- */

#define MAX_ANSWERS 64
static char *keys[MAX_ANSWERS], *vals[MAX_ANSWERS];
static int nanswers;

/* Loads the answers; 0 when the user cancels (no file, or action=cancel). */
static int load_answers(void)
{
    const char *fn = getenv("MIRATIA_DIALOG_INPUT");
    char line[4096];
    FILE *f;
    int i;
    for (i = 0; i < nanswers; i++) { free(keys[i]); free(vals[i]); }
    nanswers = 0;
    if (!fn || !(f = fopen(fn, "r"))) return 0;
    while (nanswers < MAX_ANSWERS && fgets(line, sizeof line, f)) {
        char *eq = strchr(line, '='), *end;
        if (!eq) continue;
        *eq = 0;
        end = eq + 1 + strlen(eq + 1);
        while (end > eq + 1 && (end[-1] == '\n' || end[-1] == '\r')) *--end = 0;
        keys[nanswers] = strdup(line);
        vals[nanswers++] = strdup(eq + 1);
    }
    fclose(f);
    for (i = 0; i < nanswers; i++)
        if (!strcmp(keys[i], "action") && !strcmp(vals[i], "cancel")) return 0;
    return 1;
}

static const char *answer(const char *key, const char *dflt)
{
    int i;
    for (i = 0; i < nanswers; i++) if (!strcmp(keys[i], key)) return vals[i];
    return dflt;
}

static void answer_int(const char *key, int *v)
{
    const char *s = answer(key, NULL);
    if (s && v) *v = atoi(s);
}

static char *join(const char *folder, const char *name)
{
    char sep = strchr(folder, '/') ? '/' : '\\';
    size_t n = strlen(folder);
    char *r = malloc(n + strlen(name) + 2);
    if (name[0] == '/' || name[0] == '\\' || (name[0] && name[1] == ':') || n == 0) { strcpy(r, name); return r; }
    strcpy(r, folder);
    if (folder[n - 1] != sep) { r[n++] = sep; r[n] = 0; }
    strcat(r, name);
    return r;
}

static int file_exists(const char *p) { FILE *f = fopen(p, "rb"); if (!f) return 0; fclose(f); return 1; }

static int ends_with_pdf(const char *p)
{
    size_t n = strlen(p);
    return n >= 4 && (p[n - 4] == '.') && (p[n - 3] | 32) == 'p' && (p[n - 2] | 32) == 'd' && (p[n - 1] | 32) == 'f';
}

/* An open-file dialog: reports each chosen file that exists (and is a PDF when pdfOnly). */
static int select_files(const wch *path, StoreStringHandle pfn, int pdfOnly)
{
    char *dir = w2u(path);
    int i;
    if (!load_answers()) { free(dir); return 0; }
    for (i = 0; i < nanswers; i++) {
        char *full;
        if (strcmp(keys[i], "file")) continue;
        full = join(dir, vals[i]);
        if (file_exists(full) && (!pdfOnly || ends_with_pdf(full))) store(pfn, full);
        free(full);
    }
    free(dir);
    return 1;
}

int FileSelectDlg(void *hwnd, const wch *path, StoreStringHandle pfn) { return select_files(path, pfn, 0); }
int FileSelectPDFsDlg(void *hwnd, const wch *path, StoreStringHandle pfn) { return select_files(path, pfn, 1); }

/* The manual zip dialog reports the zip name, password, folder, then each file to add. */
int ManualZipNewDlg(void *hwnd, const wch *path, const wch *ext, StoreStringHandle pfn, int *encryption, int *nameFromDate, int *compression)
{
    char *given = w2u(path), *dir, *zip;
    const char *name;
    int i;
    if (!load_answers()) { free(given); return 0; }
    name = answer("zip", "");
    if (!*name) { free(given); return 0; } /* OK stays disabled while the name is empty */
    answer_int("encryption", encryption);
    answer_int("namefromdate", nameFromDate);
    answer_int("compression", compression);
    dir = strdup(answer("path", given));
    free(given);
    zip = join(dir, name);
    store(pfn, zip);
    store(pfn, answer("password", ""));
    store(pfn, dir);
    for (i = 0; i < nanswers; i++)
        if (!strcmp(keys[i], "file")) { char *f = join(dir, vals[i]); store(pfn, f); free(f); }
    free(zip);
    free(dir);
    return 1;
}

/* The save-as-zip dialog reports the full zip path, then the password. A chosen conversion
   whose options are not set is dropped when the caller's check says they were not set. */
int SaveAsZipDlg(void *hwnd, const wch *initFolder, const wch *defaultName, StoreStringHandle pfn,
                 int *encryptMethod, int *compression, int *conversionFlag, CheckDefaultValueCallBack cb)
{
    char *folder0 = w2u(initFolder), *name0 = w2u(defaultName), *full;
    int conversion = 0;
    if (!load_answers()) { free(folder0); free(name0); return 0; }
    if (!*answer("name", name0)) { free(folder0); free(name0); return 0; }
    answer_int("encryption", encryptMethod);
    answer_int("compression", compression);
    answer_int("conversion", &conversion);
    if (conversion && cb && !cb(conversion, hwnd)) conversion = 0;
    if (conversionFlag) *conversionFlag = conversion;
    full = join(answer("folder", folder0), answer("name", name0));
    store(pfn, full);
    store(pfn, answer("password", ""));
    free(full); free(folder0); free(name0);
    return 1;
}

static int password_dialog(wch *password, int size)
{
    if (!load_answers() || !*answer("password", "")) return 0;
    u2w(answer("password", ""), password, size > 0 ? (size_t)size - 1 : 0);
    return 1;
}

int PasswordDlg(void *hwnd, int *method, wch *password, int size)
{
    if (!password_dialog(password, size)) return 0;
    answer_int("encryption", method);
    return 1;
}
int PasswordDlgNoMethod(void *hwnd, int *method, wch *password, int size) { return password_dialog(password, size); }
int PasswordDlg_Office(void *hwnd, int *encryption, wch *password) { return PasswordDlg(hwnd, encryption, password, 128); }

/* ---------- zip context ---------- */

typedef struct {
    char *zipName, *tempFolder, *password, *publicKey;
    char **files;
    int nfiles, encryption, compression, duplicateReferences, ignoreInUse, publicKeyResult;
} ZipContext;

static void set_str(char **dst, const wch *s) { free(*dst); *dst = s ? w2u(s) : NULL; }

void *CreateZipContext(void) { return calloc(1, sizeof(ZipContext)); }
void DestroyZipContext(ZipContext *c)
{
    int i;
    if (!c) return;
    for (i = 0; i < c->nfiles; i++) free(c->files[i]);
    free(c->files); free(c->zipName); free(c->tempFolder); free(c->password); free(c->publicKey);
    free(c);
}
void SetZipName(ZipContext *c, const wch *s) { set_str(&c->zipName, s); }
void SetTempFolder(ZipContext *c, const wch *s) { set_str(&c->tempFolder, s); }
void SetPassword(ZipContext *c, const wch *s) { set_str(&c->password, s); }
void SetPublicKey(ZipContext *c, const wch *s) { set_str(&c->publicKey, s); }
void AddFile(ZipContext *c, const wch *s)
{
    c->files = realloc(c->files, sizeof(char *) * (c->nfiles + 1));
    c->files[c->nfiles++] = w2u(s);
}
void SetEncrypt(ZipContext *c, int m) { c->encryption = m; }
void SetCompression(ZipContext *c, int m) { c->compression = m; }
void SetDuplicateReferences(ZipContext *c, int v) { c->duplicateReferences = v; }
void SetIgnoreInUse(ZipContext *c, int v) { c->ignoreInUse = v; }
void SetPublicKeyResult(ZipContext *c, int r) { c->publicKeyResult = r; }

static uint32_t crc32_of(const unsigned char *p, size_t n)
{
    uint32_t c = 0xFFFFFFFFu;
    size_t i; int k;
    for (i = 0; i < n; i++) { c ^= p[i]; for (k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320u & (0u - (c & 1))); }
    return ~c;
}

static void put16(FILE *f, unsigned v) { fputc(v & 0xFF, f); fputc((v >> 8) & 0xFF, f); }
static void put32(FILE *f, uint32_t v) { put16(f, v & 0xFFFF); put16(f, v >> 16); }

/* Writes every added file, under its own name, as a stored entry. 0 on success. */
int Zip(void *hwnd, ZipContext *c)
{
    FILE *z;
    uint32_t *crcs, *sizes, *offsets, cdStart, cdSize;
    int i, rc = 0, count = 0;
    char *done;
    if (!c || !c->zipName || c->nfiles == 0) return 1;
    if (c->encryption != 0 && c->password && *c->password) return 2;
    if (!(z = fopen(c->zipName, "wb"))) return 3;
    crcs = calloc(c->nfiles, 4); sizes = calloc(c->nfiles, 4); offsets = calloc(c->nfiles, 4); done = calloc(c->nfiles, 1);
    for (i = 0; i < c->nfiles && rc == 0; i++) {
        const char *base = strrchr(c->files[i], '/');
        FILE *in = fopen(c->files[i], "rb");
        unsigned char *data; long n;
        base = base ? base + 1 : c->files[i];
        if (!in) { if (c->ignoreInUse) continue; rc = 4; break; }
        fseek(in, 0, SEEK_END); n = ftell(in); fseek(in, 0, SEEK_SET);
        data = malloc(n ? n : 1);
        if (fread(data, 1, n, in) != (size_t)n) rc = 4;
        fclose(in);
        offsets[i] = (uint32_t)ftell(z); crcs[i] = crc32_of(data, n); sizes[i] = (uint32_t)n;
        put32(z, 0x04034b50); put16(z, 10); put16(z, 0x0800); put16(z, 0); put16(z, 0); put16(z, 0x21);
        put32(z, crcs[i]); put32(z, sizes[i]); put32(z, sizes[i]); put16(z, strlen(base)); put16(z, 0);
        fwrite(base, 1, strlen(base), z); fwrite(data, 1, n, z);
        free(data);
        done[i] = 1; count++;
    }
    cdStart = (uint32_t)ftell(z);
    for (i = 0; i < c->nfiles && rc == 0; i++) {
        const char *base = strrchr(c->files[i], '/');
        base = base ? base + 1 : c->files[i];
        if (!done[i]) continue;
        put32(z, 0x02014b50); put16(z, 20); put16(z, 10); put16(z, 0x0800); put16(z, 0); put16(z, 0); put16(z, 0x21);
        put32(z, crcs[i]); put32(z, sizes[i]); put32(z, sizes[i]); put16(z, strlen(base)); put16(z, 0); put16(z, 0);
        put16(z, 0); put16(z, 0); put32(z, 0); put32(z, offsets[i]);
        fwrite(base, 1, strlen(base), z);
    }
    cdSize = (uint32_t)ftell(z) - cdStart;
    put32(z, 0x06054b50); put16(z, 0); put16(z, 0); put16(z, count); put16(z, count);
    put32(z, cdSize); put32(z, cdStart); put16(z, 0);
    fclose(z);
    free(crcs); free(sizes); free(offsets); free(done);
    if (rc) remove(c->zipName);
    return rc;
}

/* Unzipping is not done by this stand-in. */
int UnZip(void *hwnd, ZipContext *c) { return 1; }
int GetFile(void *hwnd, ZipContext *c, wch *file, int loaded) { if (file) file[0] = 0; return 1; }
int GetPublicKeyResult(wch *publicKey, int size) { return 0; }

/* ---------- licence, trial, purchase: unpaid ---------- */

static int paid;
/* For the tests alone: a registered (paid) copy. */
void StandInSetPaid(int value) { paid = value; }

int IsEvalExpired(void) { return 1; }
int IsRegistered(void) { return paid; }
int IsEnterprise(void) { return 0; }
int CheckRequirePro(void *hwnd) { return paid; }
/* The results nag is due for an unregistered copy. */
int ResultsNag(void *hwnd, ZipContext *c) { return !paid; }
int Nag(void *hwnd) { return 0; }
int NagWithContinue(void *hwnd) { return 0; }
int NagNoEvalDialog(void *hwnd) { return 0; }
void Register(void *hwnd) { }
void Purchase(void *hwnd, const wch *param) { }
void GetRegInfo(wch *name, int nameSize, wch *code, int codeSize) { if (nameSize > 0) name[0] = 0; if (codeSize > 0) code[0] = 0; }
int ZenlaRoSignup(void *owner, const wch *regKey, void *param, void *info) { return 1; }
void CheckForUpdates(void *hwnd, int manual) { }

/* Version as MAKELONG(minor, major): the installed program's, and the range this library supports. */
uint32_t GetQuavoTorVersionInfo(uint32_t *license)
{
    const char *v = getenv("MIRATIA_QUAVOTOR_VERSION");
    unsigned major = 0, minor = 0;
    if (license) *license = 0;
    if (v) sscanf(v, "%u.%u", &major, &minor);
    return (major << 16) | (minor & 0xFFFF);
}
int GetWZVerRangeForExpress(uint32_t *minVer, uint32_t *maxVer) { *minVer = 15u << 16; *maxVer = (30u << 16) | 0xFFFF; return 1; }

/* ---------- policy, validation, misc ---------- */

static int noEncryption, alwaysEncrypt;
int AllowedEncryptMethods(void) { return noEncryption ? 0 : 4; }
void SetNoEncryption(int v) { noEncryption = v; }
void SetAlwaysEncrypt(int v) { alwaysEncrypt = v; }
uint16_t GetQuavoTorFIPSSetting(void) { return 0; }
uint16_t TryToShowWarningOrErrorMessage(void *parent, int forceToShow, int isCourier) { return 0; }

/* 0 (valid) for a non-empty name without reserved characters; with VFNF_NO_PATH (1) also no folder. */
int ValidateFilespec(const wch *spec, int flags)
{
    size_t i, n = wlen(spec);
    if (n == 0) return 1;
    for (i = 0; i < n; i++) {
        wch c = spec[i];
        if (c < 32 || c == '*' || c == '?' || c == '"' || c == '<' || c == '>' || c == '|') return 1;
        if ((flags & 1) && (c == '\\' || c == '/' || c == ':')) return 1;
    }
    return 0;
}

void GetLanguageCode_VB(wch *language)
{
    const char *lang = getenv("LANG");
    char code[3] = "en";
    if (lang && lang[0] && lang[1] && lang[0] != 'C') { code[0] = lang[0]; code[1] = lang[1]; }
    u2w(code, language, 3);
}

/* No mail client, browser or telemetry here. */
int CreateMail(const wch *attachmentName) { return 0; }
void WebHelpWithProdVid(void *hwnd, const wch *topic, const wch *parameter, const wch *proc, const wch *vid) { }
void WzgateWithProdVid(const wch *templage, const wch *prod, const wch *vid) { }
void LogLaunch(void) { }
void LogExit(void) { }
void LogAppletFeature(const wch *eventName, const wch *eventProperties) { }

/* ---------- WXFManager: the extensions manager ---------- */

typedef struct { wch path[260]; wch name[260]; } WzPickerExtensionSavedFile;
typedef struct { wch pickerExtension[1024]; wch controlValues[1024]; } WzPickerExtensionOptions;
typedef struct { int Id; wch name[260]; wch path[260]; } WzCloudItem4;

void *CreateWzExtensionsManager(void) { return calloc(1, 16); }
void DeleteWzExtensionsManager(void *m) { free(m); }
uint32_t Init(void *m, void *rootKey, const wch *wxfKey) { return 0; }
void Deinit(void *m) { }
/* No transform provider is installed beside this stand-in. */
int IsProviderSupport(void *m, int spid, int spc) { return 0; }
int ShowProviderOptionsWhenNoOptionsSet(void *m, int spid, int spc, const wch *hinst, void *owner) { return 0; }
int ShowProviderOptions(void *m, int spid, int spc, const wch *hinst, void *owner) { return 0; }

/* The save-as picker on the local disk: returns the chosen folder and name and the values of
   the extension pane's controls. */
int SaveAsZipDialogWithCloudPicker(void *m, void *hwnd, WzPickerExtensionSavedFile *file, WzPickerExtensionOptions *options,
                                   void *hicon, WzCloudItem4 *item, const wch *title, const wch *filter, int selectFolder)
{
    char *folder0 = w2u(file->path), *name0 = w2u(file->name), *full;
    const char *folder, *name;
    if (!load_answers()) { free(folder0); free(name0); return 0; }
    folder = answer("folder", folder0);
    name = answer("name", name0);
    if (!*folder || (!selectFolder && !*name)) { free(folder0); free(name0); return 0; }
    u2w(folder, file->path, 260);
    u2w(selectFolder ? "" : name, file->name, 260);
    u2w(answer("controls", ""), options->controlValues, 1024);
    full = join(folder, name);
    item->Id = 0;
    u2w(name, item->name, 260);
    u2w(full, item->path, 260);
    free(full); free(folder0); free(name0);
    return 1;
}
