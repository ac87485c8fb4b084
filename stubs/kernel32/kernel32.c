/*
 * Stand-in for the three Win32 kernel32 calls that XSpliteS.UtilityDll imports, so that the
 * program's settings and language files can be read and written where Windows is not there
 * (Mono on Linux, the test host). Built as libkernel32.so; Mono finds it on LD_LIBRARY_PATH.
 *
 *   GetPrivateProfileString    section and key matched case-insensitively, value trimmed
 *                              (then a pair of enclosing quotes, ' or ", removed),
 *                              the default when the file, section or key is absent, the result
 *                              cut to size-1 characters; returns the characters copied.
 *   WritePrivateProfileString  replaces the key's value, or adds the key (and its section),
 *                              keeping the rest of the file and its encoding; nonzero on success.
 *   OutputDebugStringW         writes the text to stderr.
 *
 * Strings arrive as UTF-16 (CharSet.Unicode). Files are ASCII/UTF-8 (optionally with a BOM) or
 * UTF-16LE with BOM. Paths may use backslashes; they are mapped to '/'.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wch;

enum { ENC_UTF8 = 0, ENC_UTF8_BOM, ENC_UTF16LE };

typedef struct { wch *s; size_t n, cap; } wbuf;

static void wb_push(wbuf *b, wch c)
{
    if (b->n + 1 >= b->cap) {
        b->cap = b->cap ? b->cap * 2 : 256;
        b->s = realloc(b->s, b->cap * sizeof(wch));
    }
    b->s[b->n++] = c;
}

static void wb_str(wbuf *b, const wch *s, size_t n)
{
    for (size_t i = 0; i < n; i++) wb_push(b, s[i]);
}

static size_t wlen(const wch *s)
{
    size_t n = 0;
    while (s && s[n]) n++;
    return n;
}

/* UTF-16 to UTF-8, '\\' mapped to '/' when path is set. */
static char *to_utf8(const wch *s, size_t n, int path)
{
    char *o = malloc(n * 4 + 1), *p = o;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
            i++;
        }
        if (path && c == '\\') c = '/';
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = 0xC0 | (c >> 6); *p++ = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { *p++ = 0xE0 | (c >> 12); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xF0 | (c >> 18); *p++ = 0x80 | ((c >> 12) & 0x3F); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return o;
}

/* Reads the file into UTF-16 text; returns 0 when it cannot be opened. */
static int load_file(const char *path, wbuf *text, int *enc)
{
    FILE *f = fopen(path, "rb");
    if (!f) return 0;
    unsigned char *d = NULL;
    size_t n = 0, cap = 0, r;
    do {
        if (n + 4096 > cap) { cap = cap * 2 + 4096; d = realloc(d, cap); }
        r = fread(d + n, 1, cap - n, f);
        n += r;
    } while (r > 0);
    fclose(f);
    size_t i = 0;
    *enc = ENC_UTF8;
    if (n >= 2 && d[0] == 0xFF && d[1] == 0xFE) {
        *enc = ENC_UTF16LE;
        for (i = 2; i + 1 < n; i += 2) wb_push(text, (wch)(d[i] | (d[i + 1] << 8)));
    } else {
        if (n >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF) { *enc = ENC_UTF8_BOM; i = 3; }
        while (i < n) {
            uint32_t c = d[i];
            int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
            if (extra) c &= (0x3F >> extra);
            i++;
            for (int k = 0; k < extra && i < n; k++, i++) c = (c << 6) | (d[i] & 0x3F);
            if (c >= 0x10000) {
                c -= 0x10000;
                wb_push(text, (wch)(0xD800 + (c >> 10)));
                wb_push(text, (wch)(0xDC00 + (c & 0x3FF)));
            } else wb_push(text, (wch)c);
        }
    }
    free(d);
    return 1;
}

static int save_file(const char *path, const wbuf *text, int enc)
{
    FILE *f = fopen(path, "wb");
    if (!f) return 0;
    int ok = 1;
    if (enc == ENC_UTF16LE) {
        unsigned char bom[2] = { 0xFF, 0xFE };
        ok &= fwrite(bom, 1, 2, f) == 2;
        for (size_t i = 0; i < text->n; i++) {
            unsigned char c[2] = { (unsigned char)(text->s[i] & 0xFF), (unsigned char)(text->s[i] >> 8) };
            ok &= fwrite(c, 1, 2, f) == 2;
        }
    } else {
        if (enc == ENC_UTF8_BOM) ok &= fwrite("\xEF\xBB\xBF", 1, 3, f) == 3;
        char *u = to_utf8(text->s, text->n, 0);
        size_t len = strlen(u);
        ok &= fwrite(u, 1, len, f) == len;
        free(u);
    }
    return (fclose(f) == 0) && ok;
}

static int is_space(wch c) { return c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == 0xFEFF; }

static wch fold(wch c) { return (c >= 'A' && c <= 'Z') ? (wch)(c + 32) : c; }

/* Trims [*b, *e) in place. */
static void trim(const wch *s, size_t *b, size_t *e)
{
    while (*b < *e && is_space(s[*b])) (*b)++;
    while (*e > *b && is_space(s[*e - 1])) (*e)--;
}

static int same(const wch *a, size_t an, const wch *b, size_t bn)
{
    if (an != bn) return 0;
    for (size_t i = 0; i < an; i++)
        if (fold(a[i]) != fold(b[i])) return 0;
    return 1;
}

/* One parsed line of the file: [start, end) without its line break. */
typedef struct {
    size_t start, end;
    int is_section;            /* "[name]" */
    size_t nb, ne;             /* section name or key */
    size_t vb, ve;             /* value, for a key line */
    int is_key;
} line_t;

static line_t *parse_lines(const wbuf *t, size_t *count)
{
    line_t *lines = NULL;
    size_t n = 0, cap = 0, pos = 0;
    while (pos < t->n) {
        size_t e = pos;
        while (e < t->n && t->s[e] != '\n') e++;
        if (n == cap) { cap = cap * 2 + 64; lines = realloc(lines, cap * sizeof(line_t)); }
        line_t *l = &lines[n++];
        memset(l, 0, sizeof(*l));
        l->start = pos;
        l->end = (e > pos && t->s[e - 1] == '\r') ? e - 1 : e;
        size_t b = l->start, en = l->end;
        trim(t->s, &b, &en);
        if (b < en && t->s[b] == '[') {
            size_t c = b + 1;
            while (c < en && t->s[c] != ']') c++;
            l->is_section = 1;
            l->nb = b + 1; l->ne = c;
            trim(t->s, &l->nb, &l->ne);
        } else if (b < en && t->s[b] != ';') {
            size_t c = b;
            while (c < en && t->s[c] != '=') c++;
            if (c < en) {
                l->is_key = 1;
                l->nb = b; l->ne = c;
                trim(t->s, &l->nb, &l->ne);
                l->vb = c + 1; l->ve = en;
                trim(t->s, &l->vb, &l->ve);
            }
        }
        pos = e < t->n ? e + 1 : e;
    }
    *count = n;
    return lines;
}

/* Finds the section's header line; -1 when absent. */
static long find_section(const wbuf *t, line_t *lines, size_t n, const wch *sec)
{
    size_t sl = wlen(sec);
    for (size_t i = 0; i < n; i++)
        if (lines[i].is_section && same(t->s + lines[i].nb, lines[i].ne - lines[i].nb, sec, sl))
            return (long)i;
    return -1;
}

/* Finds the key within the section that starts at line sec; -1 when absent. *last gets the
 * last non-blank line of the section. */
static long find_key(const wbuf *t, line_t *lines, size_t n, long sec, const wch *key, long *last)
{
    size_t kl = wlen(key);
    *last = sec;
    for (size_t i = (size_t)sec + 1; i < n && !lines[i].is_section; i++) {
        size_t b = lines[i].start, e = lines[i].end;
        trim(t->s, &b, &e);
        if (b < e) *last = (long)i;
        if (lines[i].is_key && same(t->s + lines[i].nb, lines[i].ne - lines[i].nb, key, kl))
            return (long)i;
    }
    return -1;
}

long GetPrivateProfileString(const wch *section, const wch *key, const wch *def,
                             wch *ret, int size, const wch *file)
{
    if (!ret || size <= 0) return 0;
    const wch *val = def;
    size_t vb = 0, ve = wlen(def);
    wbuf t = { 0 };
    line_t *lines = NULL;
    int enc;
    char *path = to_utf8(file, wlen(file), 1);
    if (section && key && load_file(path, &t, &enc)) {
        size_t n;
        lines = parse_lines(&t, &n);
        long last, s = find_section(&t, lines, n, section);
        long k = s < 0 ? -1 : find_key(&t, lines, n, s, key, &last);
        if (k >= 0) { val = t.s; vb = lines[k].vb; ve = lines[k].ve; }
        /* a value in matching quotes loses them and keeps the spaces inside */
        if (k >= 0 && ve - vb >= 2 && (t.s[vb] == '"' || t.s[vb] == '\'') && t.s[ve - 1] == t.s[vb]) { vb++; ve--; }
    }
    if (val == def && def) trim(def, &vb, &ve);
    size_t len = ve - vb;
    if (len > (size_t)size - 1) len = (size_t)size - 1;
    if (len) memcpy(ret, val + vb, len * sizeof(wch));
    ret[len] = 0;
    free(lines); free(t.s); free(path);
    return (long)len;
}

long WritePrivateProfileString(const wch *section, const wch *key, const wch *value, const wch *file)
{
    if (!section || !key || !file) return 0;
    wbuf t = { 0 }, out = { 0 };
    int enc = ENC_UTF8;
    char *path = to_utf8(file, wlen(file), 1);
    load_file(path, &t, &enc);
    size_t n;
    line_t *lines = parse_lines(&t, &n);
    int crlf = 0;
    for (size_t i = 0; i + 1 < t.n; i++)
        if (t.s[i] == '\r' && t.s[i + 1] == '\n') { crlf = 1; break; }
    static const wch eq[] = { '=' }, lb[] = { '[' }, rb[] = { ']' }, cr[] = { '\r', '\n' };
    const wch *eol = crlf ? cr : cr + 1;
    size_t eoln = crlf ? 2 : 1;
    wbuf entry = { 0 };
    wb_str(&entry, key, wlen(key));
    wb_str(&entry, eq, 1);
    if (value) wb_str(&entry, value, wlen(value));

    long last, s = find_section(&t, lines, n, section);
    long k = s < 0 ? -1 : find_key(&t, lines, n, s, key, &last);
    if (k >= 0) {
        /* replace the key's line */
        wb_str(&out, t.s, lines[k].start);
        wb_str(&out, entry.s, entry.n);
        wb_str(&out, t.s + lines[k].end, t.n - lines[k].end);
    } else if (s >= 0) {
        /* add the key after the section's last non-blank line */
        size_t at = lines[last].end;
        wb_str(&out, t.s, at);
        wb_str(&out, eol, eoln);
        wb_str(&out, entry.s, entry.n);
        wb_str(&out, t.s + at, t.n - at);
    } else {
        /* add the section at the end */
        wb_str(&out, t.s, t.n);
        if (t.n && t.s[t.n - 1] != '\n') wb_str(&out, eol, eoln);
        wb_str(&out, lb, 1);
        wb_str(&out, section, wlen(section));
        wb_str(&out, rb, 1);
        wb_str(&out, eol, eoln);
        wb_str(&out, entry.s, entry.n);
        wb_str(&out, eol, eoln);
    }
    int ok = save_file(path, &out, enc);
    free(lines); free(t.s); free(out.s); free(entry.s); free(path);
    return ok;
}

void OutputDebugStringW(const wch *text)
{
    char *u = to_utf8(text, wlen(text), 0);
    fprintf(stderr, "%s\n", u);
    free(u);
}
