/*
 * Stand-in for the Win32 calls that MSLib makes through P/Invoke (kernel32.dll, advapi32.dll),
 * for running MSLib under Mono on Linux. It is not Windows: it holds only the calls the code
 * makes, with the Windows rules their callers rely on.
 *
 *   INI files:   GetPrivateProfileString, WritePrivateProfileString
 *   time zone:   SetTimeZoneInformation, SetDynamicTimeZoneInformation. The "system time zone"
 *                is a text file named by WIN32_STUB_TIMEZONE_FILE, written with what was set.
 *                As on Windows, a set succeeds only while SeTimeZonePrivilege is enabled.
 *   privileges:  GetCurrentProcess, OpenProcessToken, LookupPrivilegeValue, AdjustTokenPrivileges,
 *                kept for this process alone.
 *
 * Built as one shared library: LD_PRELOAD serves kernel32.dll (Mono maps it to __Internal),
 * and a link named libadvapi32.so on LD_LIBRARY_PATH serves advapi32.dll.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* ---------------------------------------------------------------- INI files */

typedef struct { char **lines; int count; } Lines;

static char *unix_path(const char *path)
{
    char *p = strdup(path);
    for (char *c = p; *c; c++)
        if (*c == '\\') *c = '/';
    return p;
}

static int read_lines(const char *path, Lines *out)
{
    out->lines = NULL;
    out->count = 0;
    char *p = unix_path(path);
    FILE *f = fopen(p, "rb");
    free(p);
    if (!f) return 0;
    char *line = NULL;
    size_t cap = 0;
    ssize_t n;
    while ((n = getline(&line, &cap, f)) >= 0) {
        while (n > 0 && (line[n - 1] == '\n' || line[n - 1] == '\r')) line[--n] = 0;
        out->lines = realloc(out->lines, sizeof(char *) * (out->count + 1));
        out->lines[out->count++] = strdup(line);
    }
    free(line);
    fclose(f);
    return 1;
}

static void free_lines(Lines *l)
{
    for (int i = 0; i < l->count; i++) free(l->lines[i]);
    free(l->lines);
}

/* The text between first and last, without the white space at either end. */
static char *trimmed(const char *first, const char *last)
{
    while (first < last && isspace((unsigned char)*first)) first++;
    while (last > first && isspace((unsigned char)last[-1])) last--;
    char *s = malloc(last - first + 1);
    memcpy(s, first, last - first);
    s[last - first] = 0;
    return s;
}

/* 1 when the line is "[section]" (any case); a section header at all sets *is_header. */
static int is_section(const char *line, const char *section, int *is_header)
{
    const char *s = line;
    while (isspace((unsigned char)*s)) s++;
    const char *end = strchr(s, ']');
    *is_header = (*s == '[' && end != NULL);
    if (!*is_header) return 0;
    char *name = trimmed(s + 1, end);
    int same = strcasecmp(name, section) == 0;
    free(name);
    return same;
}

/* 1 when the line is "key=value" (key in any case); *value points after the '='. */
static int is_key(const char *line, const char *key, const char **value)
{
    const char *eq = strchr(line, '=');
    if (!eq) return 0;
    char *name = trimmed(line, eq);
    int same = strcasecmp(name, key) == 0;
    free(name);
    *value = eq + 1;
    return same;
}

/* Index of the section's header line, or -1. */
static int find_section(Lines *l, const char *section)
{
    int header;
    for (int i = 0; i < l->count; i++)
        if (is_section(l->lines[i], section, &header)) return i;
    return -1;
}

/* Index of the key's line inside the section that starts at sec, or -1; *end is the line after
 * the section's last line. */
static int find_key(Lines *l, int sec, const char *key, int *end)
{
    int header, found = -1;
    const char *value;
    int i;
    for (i = sec + 1; i < l->count; i++) {
        is_section(l->lines[i], "", &header);
        if (header) break;
        if (found < 0 && is_key(l->lines[i], key, &value)) found = i;
    }
    *end = i;
    return found;
}

static int copy_out(const char *value, char *ret, uint32_t size)
{
    if (size == 0) return 0;
    size_t n = strlen(value);
    if (n > size - 1) n = size - 1;
    memcpy(ret, value, n);
    ret[n] = 0;
    return (int)n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, uint32_t size, const char *path)
{
    Lines l;
    int result = -1;
    if (read_lines(path, &l) && section && key) {
        int end, sec = find_section(&l, section);
        int k = sec < 0 ? -1 : find_key(&l, sec, key, &end);
        if (k >= 0) {
            const char *value = "";
            is_key(l.lines[k], key, &value);
            char *v = trimmed(value, value + strlen(value));
            result = copy_out(v, ret, size);
            free(v);
        }
    }
    free_lines(&l);
    return result >= 0 ? result : copy_out(def ? def : "", ret, size);
}

static void insert_line(Lines *l, int at, char *line)
{
    l->lines = realloc(l->lines, sizeof(char *) * (l->count + 1));
    memmove(l->lines + at + 1, l->lines + at, sizeof(char *) * (l->count - at));
    l->lines[at] = line;
    l->count++;
}

/* A null value removes the key. */
int WritePrivateProfileString(const char *section, const char *key, const char *value,
                              const char *path)
{
    if (!section || !key) return 0;
    Lines l;
    read_lines(path, &l);
    int end, sec = find_section(&l, section);
    if (sec < 0 && value) {
        char *header = malloc(strlen(section) + 3);
        sprintf(header, "[%s]", section);
        insert_line(&l, l.count, header);
        sec = l.count - 1;
    }
    if (sec >= 0) {
        int k = find_key(&l, sec, key, &end);
        char *line = NULL;
        if (value) {
            line = malloc(strlen(key) + strlen(value) + 2);
            sprintf(line, "%s=%s", key, value);
        }
        if (k >= 0) {
            free(l.lines[k]);
            if (line) l.lines[k] = line;
            else memmove(l.lines + k, l.lines + k + 1, sizeof(char *) * (--l.count - k));
        } else if (line) {
            /* after the section's last key, before any blank lines that end it */
            while (end > sec + 1 && l.lines[end - 1][0] == 0) end--;
            insert_line(&l, end, line);
        }
    }
    char *p = unix_path(path);
    FILE *f = fopen(p, "wb");
    free(p);
    if (f) {
        for (int i = 0; i < l.count; i++) fprintf(f, "%s\r\n", l.lines[i]);
        fclose(f);
    }
    free_lines(&l);
    return f != NULL;
}

/* --------------------------------------------------------------- privileges */

#define SE_PRIVILEGE_ENABLED 0x00000002u
#define MAX_PRIVILEGES 64

typedef struct { uint32_t LowPart; int32_t HighPart; } LUID;
typedef struct { LUID Luid; uint32_t Attributes; } LUID_AND_ATTRIBUTES;
typedef struct { uint32_t PrivilegeCount; LUID_AND_ATTRIBUTES Privileges[1]; } TOKEN_PRIVILEGES;

static char *privilege_names[MAX_PRIVILEGES];
static int privilege_enabled[MAX_PRIVILEGES];
static int privilege_count;

int GetCurrentProcess(void)
{
    return -1;
}

int OpenProcessToken(int process, int access, int *token)
{
    (void)process;
    (void)access;
    *token = 4;
    return 1;
}

/* Each privilege name gets its own LUID, 1 and up; names match in any case. */
int LookupPrivilegeValue(const char *system, const char *name, LUID *luid)
{
    (void)system;
    int i;
    for (i = 0; i < privilege_count; i++)
        if (strcasecmp(privilege_names[i], name) == 0) break;
    if (i == privilege_count) {
        if (privilege_count == MAX_PRIVILEGES) return 0;
        privilege_names[privilege_count++] = strdup(name);
    }
    luid->LowPart = (uint32_t)i + 1;
    luid->HighPart = 0;
    return 1;
}

int AdjustTokenPrivileges(int token, int disable_all, TOKEN_PRIVILEGES *state, int length,
                          void *previous, void *returned)
{
    (void)token;
    (void)length;
    (void)previous;
    (void)returned;
    if (disable_all) {
        memset(privilege_enabled, 0, sizeof(privilege_enabled));
        return 1;
    }
    for (uint32_t i = 0; i < state->PrivilegeCount; i++) {
        uint32_t index = state->Privileges[i].Luid.LowPart - 1;
        if (state->Privileges[i].Luid.HighPart != 0 || index >= (uint32_t)privilege_count)
            return 0;
        privilege_enabled[index] = (state->Privileges[i].Attributes & SE_PRIVILEGE_ENABLED) != 0;
    }
    return 1;
}

static int is_enabled(const char *name)
{
    for (int i = 0; i < privilege_count; i++)
        if (strcasecmp(privilege_names[i], name) == 0) return privilege_enabled[i];
    return 0;
}

/* ---------------------------------------------------------------- time zone */

typedef struct {
    uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

typedef struct {
    int32_t Bias;
    uint16_t StandardName[32];
    SYSTEMTIME StandardDate;
    int32_t StandardBias;
    uint16_t DaylightName[32];
    SYSTEMTIME DaylightDate;
    int32_t DaylightBias;
} TIME_ZONE_INFORMATION;

typedef struct {
    TIME_ZONE_INFORMATION tzi;
    uint16_t TimeZoneKeyName[128];
    uint8_t DynamicDaylightTimeDisabled;
} DYNAMIC_TIME_ZONE_INFORMATION;

/* UTF-16 (up to its terminating null or n units) as UTF-8. */
static void put_utf8(FILE *f, const uint16_t *s, int n)
{
    for (int i = 0; i < n && s[i]; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) fputc(c, f);
        else if (c < 0x800) fprintf(f, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
        else if (c < 0x10000)
            fprintf(f, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
        else
            fprintf(f, "%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F),
                    0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
    }
}

static void put_date(FILE *f, const char *name, const SYSTEMTIME *t)
{
    fprintf(f, "%s=%u,%u,%u,%u,%u,%u,%u,%u\n", name, t->wYear, t->wMonth, t->wDayOfWeek,
            t->wDay, t->wHour, t->wMinute, t->wSecond, t->wMilliseconds);
}

/* Writes the state file: one "Name=value" line a field, dates as the eight SYSTEMTIME fields. */
static int set_time_zone(const DYNAMIC_TIME_ZONE_INFORMATION *d)
{
    const char *path = getenv("WIN32_STUB_TIMEZONE_FILE");
    if (!is_enabled("SeTimeZonePrivilege") || !path) return 0;
    FILE *f = fopen(path, "w");
    if (!f) return 0;
    fprintf(f, "Bias=%d\nStandardName=", d->tzi.Bias);
    put_utf8(f, d->tzi.StandardName, 32);
    fputc('\n', f);
    put_date(f, "StandardDate", &d->tzi.StandardDate);
    fprintf(f, "StandardBias=%d\nDaylightName=", d->tzi.StandardBias);
    put_utf8(f, d->tzi.DaylightName, 32);
    fputc('\n', f);
    put_date(f, "DaylightDate", &d->tzi.DaylightDate);
    fprintf(f, "DaylightBias=%d\nTimeZoneKeyName=", d->tzi.DaylightBias);
    put_utf8(f, d->TimeZoneKeyName, 128);
    fprintf(f, "\nDynamicDaylightTimeDisabled=%u\n", d->DynamicDaylightTimeDisabled);
    return fclose(f) == 0;
}

int SetTimeZoneInformation(const TIME_ZONE_INFORMATION *tzi)
{
    DYNAMIC_TIME_ZONE_INFORMATION d;
    memset(&d, 0, sizeof(d));
    d.tzi = *tzi;
    return set_time_zone(&d);
}

int SetDynamicTimeZoneInformation(const DYNAMIC_TIME_ZONE_INFORMATION *d)
{
    return set_time_zone(d);
}
