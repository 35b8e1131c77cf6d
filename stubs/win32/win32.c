/*
 * Stand-in for the Windows API (user32.dll and kernel32.dll), which Linux does not have. It
 * serves the calls that the program makes when it runs under Mono here: the keyboard hook chain
 * (no keyboard reaches it, so only the program's own calls run through it), a US keyboard
 * layout, an in-memory clipboard with registered format names and global memory over malloc.
 * The Makefile builds it into libuser32.so and libkernel32.so, the names Mono loads for
 * "user32.dll" and "kernel32.dll".
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;
typedef uint16_t WCHAR;
typedef intptr_t (*HOOKPROC)(int code, uintptr_t wParam, intptr_t lParam);

/* Global memory: a handle is a block that records its size and lock count before the data. */
struct global { size_t size; int locks; unsigned char data[]; };

#define GMEM_ZEROINIT 0x40

void *GlobalAlloc(unsigned flags, size_t bytes)
{
    struct global *g = (flags & GMEM_ZEROINIT) ? calloc(1, sizeof *g + bytes) : malloc(sizeof *g + bytes);
    if (g) {
        g->size = bytes;
        g->locks = 0;
    }
    return g;
}

void *GlobalLock(void *mem)
{
    struct global *g = mem;
    if (!g)
        return NULL;
    g->locks++;
    return g->data;
}

/* Nonzero while the block is still locked, as in Windows. */
BOOL GlobalUnlock(void *mem)
{
    struct global *g = mem;
    if (!g)
        return 0;
    if (g->locks > 0)
        g->locks--;
    return g->locks > 0;
}

size_t GlobalSize(void *mem)
{
    return mem ? ((struct global *)mem)->size : 0;
}

/* Only the running program itself (a null name) is a module here. */
void *GetModuleHandleW(const WCHAR *name)
{
    return name ? NULL : dlopen(NULL, RTLD_LAZY);
}

/* Hooks: newest first, as Windows calls them; CallNextHookEx hands on to the next of the same type. */
struct hook { int id; HOOKPROC proc; struct hook *next; };
static struct hook *hooks;

void *SetWindowsHookExW(int id, HOOKPROC proc, void *module, unsigned thread)
{
    struct hook *h;
    if (!proc || !(h = malloc(sizeof *h)))
        return NULL;
    h->id = id;
    h->proc = proc;
    h->next = hooks;
    hooks = h;
    return h;
}

BOOL UnhookWindowsHookEx(void *hhk)
{
    for (struct hook **p = &hooks; *p; p = &(*p)->next) {
        if (*p == hhk) {
            *p = (*p)->next;
            free(hhk);
            return 1;
        }
    }
    return 0;
}

intptr_t CallNextHookEx(void *hhk, int code, uintptr_t wParam, intptr_t lParam)
{
    struct hook *h = hooks;
    while (h && h != hhk)
        h = h->next;
    for (struct hook *n = h ? h->next : NULL; n; n = n->next) {
        if (n->id == h->id)
            return n->proc(code, wParam, lParam);
    }
    return 0;
}

/* Keyboard: the US layout. */
#define KEY_DOWN 0x80

static const struct { unsigned char vk; char plain, shifted; } symbols[] = {
    { 0x20, ' ', ' ' },
    { 0x30, '0', ')' }, { 0x31, '1', '!' }, { 0x32, '2', '@' }, { 0x33, '3', '#' }, { 0x34, '4', '$' },
    { 0x35, '5', '%' }, { 0x36, '6', '^' }, { 0x37, '7', '&' }, { 0x38, '8', '*' }, { 0x39, '9', '(' },
    { 0xBA, ';', ':' }, { 0xBB, '=', '+' }, { 0xBC, ',', '<' }, { 0xBD, '-', '_' }, { 0xBE, '.', '>' },
    { 0xBF, '/', '?' }, { 0xC0, '`', '~' }, { 0xDB, '[', '{' }, { 0xDC, '\\', '|' }, { 0xDD, ']', '}' },
    { 0xDE, '\'', '"' },
};

void *GetKeyboardLayout(unsigned thread)
{
    return (void *)(uintptr_t)0x04090409; /* en-US */
}

int ToUnicodeEx(unsigned vk, unsigned scan, const unsigned char *state, WCHAR *buf, int size,
                unsigned flags, void *layout)
{
    int shift = (state[0x10] | state[0xA0] | state[0xA1]) & KEY_DOWN;
    int ctrl = (state[0x11] | state[0xA2] | state[0xA3]) & KEY_DOWN;
    int alt = (state[0x12] | state[0xA4] | state[0xA5]) & KEY_DOWN;
    int caps = state[0x14] & 1;
    WCHAR c = 0;

    if (ctrl && alt)
        return 0; /* AltGr types nothing on the US layout */
    if (vk >= 'A' && vk <= 'Z')
        c = ctrl ? vk - 'A' + 1 : ((!shift != !caps) ? vk : vk + ('a' - 'A'));
    else if (!ctrl) {
        for (size_t i = 0; i < sizeof symbols / sizeof symbols[0]; i++) {
            if (symbols[i].vk == vk)
                c = shift ? symbols[i].shifted : symbols[i].plain;
        }
    }
    if (!c || size < 1)
        return 0;
    buf[0] = c;
    if (size > 1)
        buf[1] = 0;
    return 1;
}

/* Clipboard: formats kept in the order they were first set; set data is owned by the clipboard. */
#define MAX_FORMATS 64
static struct { unsigned format; void *data; } clip[MAX_FORMATS];
static int clipCount, clipOpen;

BOOL OpenClipboard(void *owner)
{
    if (clipOpen)
        return 0;
    clipOpen = 1;
    return 1;
}

BOOL CloseClipboard(void)
{
    if (!clipOpen)
        return 0;
    clipOpen = 0;
    return 1;
}

BOOL EmptyClipboard(void)
{
    if (!clipOpen)
        return 0;
    for (int i = 0; i < clipCount; i++)
        free(clip[i].data);
    clipCount = 0;
    return 1;
}

void *SetClipboardData(unsigned format, void *data)
{
    if (!clipOpen)
        return NULL;
    for (int i = 0; i < clipCount; i++) {
        if (clip[i].format == format) {
            if (clip[i].data != data)
                free(clip[i].data);
            clip[i].data = data;
            return data;
        }
    }
    if (clipCount == MAX_FORMATS)
        return NULL;
    clip[clipCount].format = format;
    clip[clipCount++].data = data;
    return data;
}

void *GetClipboardData(unsigned format)
{
    if (!clipOpen)
        return NULL;
    for (int i = 0; i < clipCount; i++) {
        if (clip[i].format == format)
            return clip[i].data;
    }
    return NULL;
}

unsigned EnumClipboardFormats(unsigned format)
{
    if (!clipOpen)
        return 0;
    if (format == 0)
        return clipCount ? clip[0].format : 0;
    for (int i = 0; i + 1 < clipCount; i++) {
        if (clip[i].format == format)
            return clip[i + 1].format;
    }
    return 0;
}

/* Registered formats: each new name gets the next number from 0xC000, as in Windows. */
#define FIRST_REGISTERED 0xC000
static WCHAR *names[MAX_FORMATS];
static int nameCount;

static size_t length(const WCHAR *s)
{
    size_t n = 0;
    while (s[n])
        n++;
    return n;
}

unsigned RegisterClipboardFormatW(const WCHAR *name)
{
    size_t n;
    if (!name || !(n = length(name)))
        return 0;
    for (int i = 0; i < nameCount; i++) {
        if (length(names[i]) == n && !memcmp(names[i], name, n * sizeof *name))
            return FIRST_REGISTERED + i;
    }
    if (nameCount == MAX_FORMATS || !(names[nameCount] = malloc((n + 1) * sizeof *name)))
        return 0;
    memcpy(names[nameCount], name, (n + 1) * sizeof *name);
    return FIRST_REGISTERED + nameCount++;
}

/* Copies at most max - 1 characters and a terminating 0; returns the count copied. */
int GetClipboardFormatNameW(unsigned format, WCHAR *name, int max)
{
    if (format < FIRST_REGISTERED || format - FIRST_REGISTERED >= (unsigned)nameCount || max < 1)
        return 0;
    size_t n = length(names[format - FIRST_REGISTERED]);
    if (n > (size_t)max - 1)
        n = max - 1;
    memcpy(name, names[format - FIRST_REGISTERED], n * sizeof *name);
    name[n] = 0;
    return n;
}
