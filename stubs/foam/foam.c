/*
 * Stand-in for the vendor's native FOAM library (libfoam64.so), which cannot be had here.
 * It holds the entry points foam_cswrapper calls: data units with named, typed, indexed
 * members and sub units, their text form (FoamWriteBuffer writes it, FoamReadBuffer parses it
 * and also DumpBuf's output), and FILE members read from and written to local files.
 * Type numbers are those of foam_cswrapper's FOAM_DATA_TYPE. Set/Select/Remove return non-zero
 * on success and 0 on failure; index walks end with -1, element walks with FoamTypeInvalid.
 *
 * Text form:  ( TYPE name: [n] value value ... ; ... )
 *   values: integers in decimal, floats with '.', "strings" and 'c' with \" \\ \n \r \t \xHH
 *   escapes, BINARY as {base64}, FILE as "name" {base64}, STRUCT/DATAUNIT as ( ... ).
 *   [n] gives a value's index when it is not the previous index + 1 (the first is 0).
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdarg.h>
#include <ctype.h>
#include <locale.h>
#include <pthread.h>

enum { T_INVALID, T_BOOL, T_CHAR, T_UCHAR, T_SHORT, T_USHORT, T_LONG, T_ULONG, T_LONGLONG, T_ULONGLONG,
       T_FLOAT, T_DOUBLE, T_STRING, T_STRINGCRYPT, T_FILE, T_BIN, T_STRUCT, T_DATAUNIT, T_COUNT };

static const char *type_names[T_COUNT] = { "", "BOOL", "CHAR", "UCHAR", "SHORT", "USHORT", "LONG", "ULONG",
    "LONGLONG", "ULONGLONG", "FLOAT", "DOUBLE", "STRING", "STRINGCRYPT", "FILE", "BINARY", "STRUCT", "DATAUNIT" };

#define IS_INT(t) ((t) == T_BOOL || ((t) >= T_UCHAR && (t) <= T_ULONGLONG))
#define IS_FLT(t) ((t) == T_FLOAT || (t) == T_DOUBLE)

typedef struct Unit Unit;
typedef struct Val {
    struct Val *next;
    int idx;
    int64_t i;
    double d;
    char *s;        /* CHAR, STRING, STRINGCRYPT text; BINARY and FILE bytes (always NUL-terminated) */
    int32_t len;
    char *fname;    /* FILE: base name of the file */
    Unit *sub;      /* STRUCT */
} Val;
typedef struct Member { struct Member *next; char *name; int type; Val *vals; } Member;
struct Unit { Member *first; Unit *parent; };

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
#define LOCK pthread_mutex_lock(&g_lock)
#define UNLOCK pthread_mutex_unlock(&g_lock)

/* ---------------------------------------------------------------- data units */

static void free_unit(Unit *u);

static void clear_val(Val *v)
{
    free(v->s); free(v->fname); free_unit(v->sub);
    v->s = v->fname = NULL; v->sub = NULL; v->len = 0; v->i = 0; v->d = 0;
}

static void free_member(Member *m)
{
    Val *v, *n;
    for (v = m->vals; v; v = n) { n = v->next; clear_val(v); free(v); }
    free(m->name); free(m);
}

static void free_unit(Unit *u)
{
    Member *m, *n;
    if (!u) return;
    for (m = u->first; m; m = n) { n = m->next; free_member(m); }
    free(u);
}

static Unit *new_unit(Unit *parent)
{
    Unit *u = calloc(1, sizeof *u);
    u->parent = parent;
    return u;
}

static Member *find_member(Unit *u, const char *name)
{
    Member *m;
    if (!u || !name) return NULL;
    for (m = u->first; m && strcmp(m->name, name); m = m->next) ;
    return m;
}

/* The value at name[idx], created (member appended, index kept sorted) or emptied for a new value.
   NULL if the member has another type or the index is negative. */
static Val *put(Unit *u, const char *name, int idx, int type)
{
    Member **pm, *m;
    Val **pv, *v;
    if (!u || !name || idx < 0) return NULL;
    for (pm = &u->first; *pm && strcmp((*pm)->name, name); pm = &(*pm)->next) ;
    if (!(m = *pm)) {
        m = *pm = calloc(1, sizeof *m);
        m->name = strdup(name);
        m->type = type;
    } else if (m->type != type)
        return NULL;
    for (pv = &m->vals; *pv && (*pv)->idx < idx; pv = &(*pv)->next) ;
    if ((v = *pv) && v->idx == idx) { clear_val(v); return v; }
    v = calloc(1, sizeof *v);
    v->idx = idx; v->next = *pv; *pv = v;
    return v;
}

/* The first unit of the NULL-terminated list that has name[idx]. */
static Val *sel(const char *name, int idx, void **units, int *type)
{
    Member *m;
    Val *v;
    for (; units && *units; ++units)
        if ((m = find_member(*units, name)))
            for (v = m->vals; v; v = v->next)
                if (v->idx == idx) { *type = m->type; return v; }
    return NULL;
}

static char *memdup(const char *p, int32_t len)
{
    char *s = malloc(len + 1);
    if (len) memcpy(s, p, len);
    s[len] = 0;
    return s;
}

static Unit *copy_unit(Unit *src, Unit *parent)
{
    Unit *u = new_unit(parent);
    Member *m;
    Val *sv, *v;
    for (m = src->first; m; m = m->next)
        for (sv = m->vals; sv; sv = sv->next) {
            v = put(u, m->name, sv->idx, m->type);
            v->i = sv->i; v->d = sv->d; v->len = sv->len;
            if (sv->s) v->s = memdup(sv->s, sv->len);
            if (sv->fname) v->fname = strdup(sv->fname);
            if (sv->sub) v->sub = copy_unit(sv->sub, u);
        }
    return u;
}

void *FoamCreateDataUnit(void) { void *u; LOCK; u = new_unit(NULL); UNLOCK; return u; }

void FoamFreeDataUnit(Unit *u)
{
    LOCK;
    if (u && !u->parent) free_unit(u);
    UNLOCK;
}

void *FoamDupDataUnit(Unit *u) { void *r; LOCK; r = u ? copy_unit(u, NULL) : NULL; UNLOCK; return r; }

int FoamRemove(const char *name, int idx, Unit *u)
{
    Member **pm, *m;
    Val **pv, *v;
    int r = 0;
    LOCK;
    if (u && name) {
        for (pm = &u->first; *pm && strcmp((*pm)->name, name); pm = &(*pm)->next) ;
        if ((m = *pm)) {
            for (pv = &m->vals; *pv && (*pv)->idx != idx; pv = &(*pv)->next) ;
            if (idx == -1 || *pv) {
                if (idx != -1) { v = *pv; *pv = v->next; clear_val(v); free(v); }
                if (idx == -1 || !m->vals) { *pm = m->next; free_member(m); }
                r = 1;
            }
        }
    }
    UNLOCK;
    return r;
}

void *FoamCreateSubUnit(const char *name, int idx, Unit *u)
{
    Val *v;
    Unit *r = NULL;
    LOCK;
    if ((v = put(u, name, idx, T_STRUCT))) r = v->sub = new_unit(u);
    UNLOCK;
    return r;
}

/* A top-level unit is moved into dest; one that already has a parent (or holds dest) is copied. */
void *FoamInsertAsSubUnit(const char *name, int idx, Unit *dest, Unit *add)
{
    Unit *p;
    Val *v;
    int copied = 0;
    LOCK;
    if (dest && add) {
        for (p = dest; p && p != add; p = p->parent) ;
        if (add->parent || p) { add = copy_unit(add, NULL); copied = 1; }
        if ((v = put(dest, name, idx, T_STRUCT))) { add->parent = dest; v->sub = add; }
        else { if (copied) free_unit(add); add = NULL; }
    } else
        add = NULL;
    UNLOCK;
    return add;
}

/* ---------------------------------------------------------------- select */

#define SELECT_NUM(Name, ctype, ok, expr) \
static int sel##Name(ctype *d, const char *n, int i, void **u) \
{ int t = 0, r = 0; Val *v; LOCK; if ((v = sel(n, i, u, &t)) && (ok)) { *d = (ctype)(expr); r = 1; } UNLOCK; return r; } \
int FoamArraySelect##Name(ctype *d, const char *n, int i, void **u) { return sel##Name(d, n, i, u); }

SELECT_NUM(Bool, int32_t, IS_INT(t), v->i != 0)
SELECT_NUM(UChar, uint8_t, IS_INT(t), v->i)
SELECT_NUM(Short, int16_t, IS_INT(t), v->i)
SELECT_NUM(UShort, uint16_t, IS_INT(t), v->i)
SELECT_NUM(Long, int32_t, IS_INT(t), v->i)
SELECT_NUM(ULong, uint32_t, IS_INT(t), v->i)
SELECT_NUM(LongLong, int64_t, IS_INT(t), v->i)
SELECT_NUM(ULongLong, uint64_t, IS_INT(t), v->i)
SELECT_NUM(Float, float, IS_FLT(t), v->d)
SELECT_NUM(Double, double, IS_FLT(t), v->d)
SELECT_NUM(Char, const char *, t == T_CHAR, v->s)
SELECT_NUM(String, const char *, t == T_STRING, v->s)
SELECT_NUM(StringCrypt, const char *, t == T_STRINGCRYPT, v->s)

static void *selSubUnit(const char *n, int i, void **u)
{
    int t = 0;
    Val *v;
    void *r = NULL;
    LOCK;
    if ((v = sel(n, i, u, &t)) && t == T_STRUCT) r = v->sub;
    UNLOCK;
    return r;
}
void *FoamArraySelectSubUnit(const char *n, int i, void **u) { return selSubUnit(n, i, u); }

/* Writes the bytes of a FILE or BINARY element to the local file path. */
static int selFile(const char *path, const char *n, int i, void **u)
{
    int t = 0, r = 0;
    Val *v;
    FILE *f;
    LOCK;
    if (path && (v = sel(n, i, u, &t)) && (t == T_FILE || t == T_BIN) && (f = fopen(path, "wb"))) {
        r = (fwrite(v->s, 1, v->len, f) == (size_t)v->len);
        r &= (fclose(f) == 0);
    }
    UNLOCK;
    return r;
}
int FoamArraySelectFileByName(const char *path, const char *n, int i, void **u) { return selFile(path, n, i, u); }

/* ---------------------------------------------------------------- walks */

int FoamGetFirstElement(Unit *u, const char **name, Member **cur)
{
    int t = T_INVALID;
    LOCK;
    *cur = u ? u->first : NULL;
    if (*cur) { *name = (*cur)->name; t = (*cur)->type; }
    UNLOCK;
    return t;
}

int FoamGetNextElement(const char **name, Member **cur)
{
    int t = T_INVALID;
    LOCK;
    if (*cur) *cur = (*cur)->next;
    if (*cur) { *name = (*cur)->name; t = (*cur)->type; }
    UNLOCK;
    return t;
}

int FoamGetFirstIndex(Unit *u, const char *name, Val **cur)
{
    Member *m;
    int r;
    LOCK;
    *cur = (m = find_member(u, name)) ? m->vals : NULL;
    r = *cur ? (*cur)->idx : -1;
    UNLOCK;
    return r;
}

int FoamGetNextIndex(Val **cur)
{
    int r;
    LOCK;
    if (*cur) *cur = (*cur)->next;
    r = *cur ? (*cur)->idx : -1;
    UNLOCK;
    return r;
}

int FoamGetElementType(Unit *u, const char *name)
{
    Member *m;
    int t;
    LOCK;
    t = (m = find_member(u, name)) ? m->type : T_INVALID;
    UNLOCK;
    return t;
}

int FoamPackArray(Unit *u, const char *name)
{
    Member *m;
    Val *v;
    int n = 0;
    LOCK;
    if ((m = find_member(u, name)))
        for (v = m->vals; v; v = v->next) v->idx = n++;
    UNLOCK;
    return n;
}

/* ---------------------------------------------------------------- set */

#define SET_NUM(Name, ctype, type, field, expr) \
int FoamSet##Name(ctype x, const char *n, int i, Unit *u) \
{ Val *v; LOCK; if ((v = put(u, n, i, type))) v->field = (expr); UNLOCK; return v != NULL; }

SET_NUM(Bool, int32_t, T_BOOL, i, x != 0)
SET_NUM(UChar, uint8_t, T_UCHAR, i, x)
SET_NUM(Short, int16_t, T_SHORT, i, x)
SET_NUM(UShort, uint16_t, T_USHORT, i, x)
SET_NUM(Long, int32_t, T_LONG, i, x)
SET_NUM(ULong, uint32_t, T_ULONG, i, x)
SET_NUM(LongLong, int64_t, T_LONGLONG, i, x)
SET_NUM(ULongLong, uint64_t, T_ULONGLONG, i, (int64_t)x)
SET_NUM(Float, float, T_FLOAT, d, x)
SET_NUM(Double, double, T_DOUBLE, d, x)

static int set_bytes(int type, const char *p, int32_t len, const char *n, int i, Unit *u)
{
    Val *v;
    if (len < 0 || (len && !p)) return 0;
    LOCK;
    if ((v = put(u, n, i, type))) { v->s = memdup(p, len); v->len = len; }
    UNLOCK;
    return v != NULL;
}

int FoamSetChar(char c, const char *n, int i, Unit *u) { return set_bytes(T_CHAR, &c, 1, n, i, u); }
int FoamSetString(const char *s, const char *n, int i, Unit *u) { return set_bytes(T_STRING, s ? s : "", s ? strlen(s) : 0, n, i, u); }
int FoamSetStringCrypt(const char *s, const char *n, int i, Unit *u) { return set_bytes(T_STRINGCRYPT, s ? s : "", s ? strlen(s) : 0, n, i, u); }
int FoamSetBin(const char *p, int32_t len, const char *n, int i, Unit *u) { return set_bytes(T_BIN, p, len, n, i, u); }
int FoamSetBinCrypt(const char *p, int32_t len, const char *n, int i, Unit *u) { return set_bytes(T_BIN, p, len, n, i, u); }

/* Stores the bytes and the base name of the local file path as a FILE element. */
int FoamSetFileByName(const char *path, const char *n, int i, Unit *u)
{
    FILE *f;
    char *data;
    long len;
    const char *base;
    Val *v = NULL;
    if (!path || !(f = fopen(path, "rb"))) return 0;
    fseek(f, 0, SEEK_END);
    len = ftell(f);
    rewind(f);
    data = malloc(len + 1);
    if (len >= 0 && fread(data, 1, len, f) == (size_t)len) {
        data[len] = 0;
        base = strrchr(path, '/') ? strrchr(path, '/') + 1 : path;
        LOCK;
        if ((v = put(u, n, i, T_FILE))) { v->s = data; v->len = (int32_t)len; v->fname = strdup(base); data = NULL; }
        UNLOCK;
    }
    free(data);
    fclose(f);
    return v != NULL;
}

/* ---------------------------------------------------------------- text form */

static locale_t c_locale(void)
{
    static locale_t loc;
    if (!loc) loc = newlocale(LC_ALL_MASK, "C", (locale_t)0);
    return loc;
}

typedef struct { char *p; size_t n, cap; } Buf;

static void add(Buf *b, const char *s, size_t n)
{
    if (b->n + n + 1 > b->cap) {
        while (b->n + n + 1 > b->cap) b->cap = b->cap ? b->cap * 2 : 256;
        b->p = realloc(b->p, b->cap);
    }
    memcpy(b->p + b->n, s, n);
    b->n += n;
    b->p[b->n] = 0;
}

static void addf(Buf *b, const char *fmt, ...)
{
    char tmp[64];
    va_list ap;
    va_start(ap, fmt);
    add(b, tmp, vsnprintf(tmp, sizeof tmp, fmt, ap));
    va_end(ap);
}

static void indent(Buf *b, int level) { int i; for (i = 0; i < level * 4; ++i) add(b, " ", 1); }

static void add_quoted(Buf *b, const char *s, int32_t len, char q)
{
    int32_t i;
    unsigned char c;
    add(b, &q, 1);
    for (i = 0; i < len; ++i) {
        c = (unsigned char)s[i];
        if (c == q || c == '\\') { add(b, "\\", 1); add(b, (char *)&c, 1); }
        else if (c == '\n') add(b, "\\n", 2);
        else if (c == '\r') add(b, "\\r", 2);
        else if (c == '\t') add(b, "\\t", 2);
        else if (c < 0x20 || c == 0x7f) addf(b, "\\x%02X", c);
        else add(b, (char *)&c, 1);
    }
    add(b, &q, 1);
}

static const char b64[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

static void add_base64(Buf *b, const unsigned char *p, int32_t len)
{
    int32_t i;
    char o[4];
    add(b, "{", 1);
    for (i = 0; i < len; i += 3) {
        uint32_t x = p[i] << 16 | (i + 1 < len ? p[i + 1] << 8 : 0) | (i + 2 < len ? p[i + 2] : 0);
        o[0] = b64[x >> 18]; o[1] = b64[(x >> 12) & 63];
        o[2] = i + 1 < len ? b64[(x >> 6) & 63] : '=';
        o[3] = i + 2 < len ? b64[x & 63] : '=';
        add(b, o, 4);
    }
    add(b, "}", 1);
}

static void write_unit(Buf *b, Unit *u, int level)
{
    Member *m;
    Val *v;
    int prev;
    for (m = u->first; m; m = m->next) {
        indent(b, level);
        addf(b, "%s ", type_names[m->type]);
        add(b, m->name, strlen(m->name));
        add(b, ": ", 2);
        for (prev = -1, v = m->vals; v; prev = v->idx, v = v->next) {
            if (v->idx != prev + 1) addf(b, "[%d]", v->idx);
            switch (m->type) {
            case T_ULONGLONG: addf(b, "%llu", (unsigned long long)v->i); break;
            case T_FLOAT: addf(b, "%.9g", v->d); break;
            case T_DOUBLE: addf(b, "%.17g", v->d); break;
            case T_CHAR: add_quoted(b, v->s, v->len, '\''); break;
            case T_STRING: case T_STRINGCRYPT: add_quoted(b, v->s, v->len, '"'); break;
            case T_FILE: add_quoted(b, v->fname, strlen(v->fname), '"'); add(b, " ", 1); /* fall through */
            case T_BIN: add_base64(b, (unsigned char *)v->s, v->len); break;
            case T_STRUCT:
                add(b, "\n", 1); indent(b, level); add(b, "(\n", 2);
                write_unit(b, v->sub, level + 1);
                indent(b, level); add(b, ")", 1);
                continue;
            default: addf(b, "%lld", (long long)v->i); break;
            }
            add(b, " ", 1);
        }
        add(b, ";\n", 2);
    }
}

/* The unit as text (malloc'd, NUL-terminated, *pLen = its length), freed with FoamFreeBuffer. */
char *FoamWriteBuffer(Unit *u, int32_t *pLen)
{
    Buf b = { 0 };
    locale_t old;
    if (!u) return NULL;
    LOCK;
    old = uselocale(c_locale());
    add(&b, "(\n", 2);
    write_unit(&b, u, 1);
    add(&b, ")\n", 2);
    uselocale(old);
    UNLOCK;
    if (pLen) *pLen = (int32_t)b.n;
    return b.p;
}

void FoamFreeBuffer(char *p) { free(p); }

static void skip_ws(const char **p) { while (isspace((unsigned char)**p)) ++*p; }

static int hexval(char c)
{
    return c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
}

/* A quoted text into b. A '"' that is not followed by ';', '"', '[' or '{' belongs to the text,
   as DumpBuf writes quotes inside strings unescaped. */
static int read_quoted(const char **p, char q, Buf *b)
{
    const char *s = *p + 1, *t;
    char c;
    for (;;) {
        if (!(c = *s)) return 0;
        if (c == '\\' && s[1]) {
            c = s[1];
            if (c == 'x' && hexval(s[2]) >= 0 && hexval(s[3]) >= 0) { c = (char)(hexval(s[2]) * 16 + hexval(s[3])); s += 2; }
            else if (c == 'n') c = '\n';
            else if (c == 'r') c = '\r';
            else if (c == 't') c = '\t';
            else if (c != '"' && c != '\'' && c != '\\') { add(b, s, 1); ++s; continue; }
            add(b, &c, 1);
            s += 2;
            continue;
        }
        if (c == q) {
            for (t = s + 1; isspace((unsigned char)*t); ++t) ;
            if (q != '"' || strchr(";\"[{", *t)) { *p = s + 1; return 1; }
        }
        add(b, s++, 1);
    }
}

static int read_base64(const char **p, Buf *b)
{
    const char *s = *p + 1, *c;
    uint32_t x = 0;
    int bits = 0;
    char o;
    for (; *s != '}'; ++s) {
        if (!*s) return 0;
        if (isspace((unsigned char)*s) || *s == '=') continue;
        if (!(c = strchr(b64, *s))) return 0;
        x = x << 6 | (uint32_t)(c - b64);
        if ((bits += 6) >= 8) { bits -= 8; o = (char)(x >> bits); add(b, &o, 1); }
    }
    *p = s + 1;
    return 1;
}

static Unit *read_unit(const char **p, Unit *parent);

static int read_value(const char **p, Unit *u, const char *name, int idx, int type)
{
    Buf b = { 0 }, fname = { 0 };
    Unit *sub = NULL;
    Val *v;
    char tok[64], *end;
    const char *s = *p;
    size_t n = 0;
    int64_t i = 0;
    double d = 0;
    int ok = 1;

    if (type == T_STRUCT || type == T_DATAUNIT) {
        ok = (sub = read_unit(p, u)) != NULL;
        type = T_STRUCT;
    } else if (type == T_STRING || type == T_STRINGCRYPT || (type == T_CHAR && *s == '\'')) {
        ok = (*s == '"' || *s == '\'') && read_quoted(p, *s, &b);
    } else if (type == T_BIN || type == T_FILE) {
        if (type == T_FILE && *s == '"') { ok = read_quoted(p, '"', &fname); skip_ws(p); }
        ok = ok && **p == '{' && read_base64(p, &b);
    } else {
        while (s[n] && !isspace((unsigned char)s[n]) && s[n] != ';') ++n;
        if (!n || n >= sizeof tok) return 0;
        memcpy(tok, s, n);
        tok[n] = 0;
        *p = s + n;
        if (type == T_CHAR) add(&b, tok, n);
        else if (IS_FLT(type)) {
            for (end = tok; *end; ++end) if (*end == ',') *end = '.';
            d = strtod(tok, &end);
            ok = !*end;
        } else if (type == T_BOOL && (!strcasecmp(tok, "TRUE") || !strcasecmp(tok, "FALSE")))
            i = !strcasecmp(tok, "TRUE");
        else {
            i = (type == T_ULONGLONG) ? (int64_t)strtoull(tok, &end, 10) : strtoll(tok, &end, 10);
            ok = !*end;
            if (type == T_BOOL) i = i != 0;
        }
    }
    if (ok && (v = put(u, name, idx, type))) {
        v->i = i; v->d = d; v->sub = sub; sub = NULL;
        if (type == T_CHAR || type == T_STRING || type == T_STRINGCRYPT || type == T_BIN || type == T_FILE) {
            v->s = b.p ? b.p : strdup(""); v->len = (int32_t)b.n; b.p = NULL;
        }
        if (type == T_FILE) { v->fname = fname.p ? fname.p : strdup(""); fname.p = NULL; }
    } else
        ok = 0;
    free(b.p); free(fname.p); free_unit(sub);
    return ok;
}

static int read_member(const char **p, Unit *u)
{
    const char *s = *p, *colon;
    char kw[16], *name;
    size_t n = 0;
    int type, idx = -1, ok = 1;

    while (isalpha((unsigned char)s[n])) ++n;
    if (!n || n >= sizeof kw) return 0;
    memcpy(kw, s, n);
    kw[n] = 0;
    for (type = T_BOOL; type < T_COUNT && strcmp(kw, type_names[type]); ++type) ;
    if (type == T_COUNT || !(colon = strchr(s + n, ':'))) return 0;
    for (s += n; isspace((unsigned char)*s); ++s) ;
    for (n = colon - s; n && isspace((unsigned char)s[n - 1]); --n) ;
    if (!n) return 0;
    name = memdup(s, n);
    *p = colon + 1;
    for (;;) {
        skip_ws(p);
        if (**p == ';') { ++*p; break; }
        if (**p == '[') {
            idx = (int)strtol(*p + 1, (char **)p, 10);
            if (**p != ']' || idx < 0) { ok = 0; break; }
            ++*p;
            skip_ws(p);
        } else
            ++idx;
        if (!read_value(p, u, name, idx, type)) { ok = 0; break; }
    }
    free(name);
    return ok;
}

static Unit *read_unit(const char **p, Unit *parent)
{
    Unit *u;
    skip_ws(p);
    if (**p != '(') return NULL;
    ++*p;
    u = new_unit(parent);
    for (;;) {
        skip_ws(p);
        if (**p == ')') { ++*p; return u; }
        if (!read_member(p, u)) { free_unit(u); return NULL; }
    }
}

/* A new top-level unit from its text form; NULL on any error. */
void *FoamReadBuffer(const char *text)
{
    Unit *u;
    locale_t old;
    if (!text) return NULL;
    LOCK;
    old = uselocale(c_locale());
    u = read_unit(&text, NULL);
    skip_ws(&text);
    if (u && *text) { free_unit(u); u = NULL; }
    uselocale(old);
    UNLOCK;
    return u;
}
