/* Stand-in for user32.dll in the Mono runs (mapped in by dllmap): RegisterWindowMessage gives one stable id per name, PostMessage, SendMessage and SendMessageTimeout record each message for the tests (User32Log.cs reads them). */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct {
    intptr_t hwnd;
    int msg;
    intptr_t wparam;
    intptr_t lparam;
    int sent;
} record;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static char **names;
static int name_count, name_cap;
static record *records;
static int record_count, record_cap;

/* Ids start at 0xC000 like Windows' registered messages; names compare without case, as Windows does. */
static int register_name(const char *s)
{
    int i, id = 0;
    if (s == NULL || *s == 0)
        return 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < name_count; i++)
        if (strcasecmp(names[i], s) == 0)
            break;
    if (i == name_count && name_count == name_cap) {
        int cap = name_cap ? name_cap * 2 : 64;
        char **grown = realloc(names, cap * sizeof(char *));
        if (grown != NULL) {
            names = grown;
            name_cap = cap;
        }
    }
    if (i < name_cap && i == name_count) {
        names[i] = strdup(s);
        if (names[i] != NULL)
            name_count++;
    }
    if (i < name_count)
        id = 0xC000 + i;
    pthread_mutex_unlock(&lock);
    return id;
}

int RegisterWindowMessageA(const char *s)
{
    return register_name(s);
}

/* Wide names arrive as UTF-16; they are kept as UTF-8 so both spellings of a name share one id. */
int RegisterWindowMessageW(const uint16_t *s)
{
    size_t n = 0, i, o = 0;
    char *utf8;
    int id;
    if (s == NULL)
        return 0;
    while (s[n])
        n++;
    utf8 = malloc(n * 3 + 1);
    if (utf8 == NULL)
        return 0;
    for (i = 0; i < n; i++) {
        unsigned c = s[i];
        if (c < 0x80) {
            utf8[o++] = (char)c;
        } else if (c < 0x800) {
            utf8[o++] = (char)(0xC0 | (c >> 6));
            utf8[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            utf8[o++] = (char)(0xE0 | (c >> 12));
            utf8[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            utf8[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    utf8[o] = 0;
    id = register_name(utf8);
    free(utf8);
    return id;
}

static int add_record(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam, int sent)
{
    int ok = 0;
    pthread_mutex_lock(&lock);
    if (record_count == record_cap) {
        int cap = record_cap ? record_cap * 2 : 256;
        record *grown = realloc(records, cap * sizeof(record));
        if (grown != NULL) {
            records = grown;
            record_cap = cap;
        }
    }
    if (record_count < record_cap) {
        record r = { hwnd, msg, wparam, lparam, sent };
        records[record_count++] = r;
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

intptr_t PostMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    return add_record(hwnd, msg, wparam, lparam, 0);
}

intptr_t SendMessage(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam)
{
    add_record(hwnd, msg, wparam, lparam, 1);
    return 0;
}

intptr_t SendMessageTimeout(intptr_t hwnd, int msg, intptr_t wparam, intptr_t lparam,
                            unsigned flags, unsigned timeout, int *result)
{
    (void)flags;
    (void)timeout;
    if (result != NULL)
        *result = 0;
    return add_record(hwnd, msg, wparam, lparam, 1);
}

/* For the tests: the number of recorded messages, one of them, and a reset. */
int User32Stub_Count(void)
{
    int n;
    pthread_mutex_lock(&lock);
    n = record_count;
    pthread_mutex_unlock(&lock);
    return n;
}

int User32Stub_Get(int i, intptr_t *hwnd, int *msg, intptr_t *wparam, intptr_t *lparam, int *sent)
{
    int ok = 0;
    pthread_mutex_lock(&lock);
    if (i >= 0 && i < record_count) {
        *hwnd = records[i].hwnd;
        *msg = records[i].msg;
        *wparam = records[i].wparam;
        *lparam = records[i].lparam;
        *sent = records[i].sent;
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

void User32Stub_Clear(void)
{
    pthread_mutex_lock(&lock);
    record_count = 0;
    pthread_mutex_unlock(&lock);
}
