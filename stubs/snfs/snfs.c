/*
 * Stand-in for the server vendor's native SNFS client library (libsnfs64.so), which cannot be had here.
 * It holds the entry points that snfs_cswrapper calls and does their work on local folders:
 * the folder named by the environment variable SNFS_ROOT plays the SNFS server's storage, and each
 * export is a subfolder of it. A mount "[host:port]/EXPORT[/sub]" maps an alias onto
 * $SNFS_ROOT/EXPORT[/sub]; a local mount "PATH" (no '[', the wrapper's Mount(path)) maps it onto the
 * folder PATH of this machine. A path "alias/rel" maps onto that folder plus rel, the alias being the
 * longest mounted one it starts with (an alias may hold '/' or '\\'). Timeouts are accepted and
 * ignored. Errors are POSIX errno values, kept per thread for snfs_errno and snfs_strerror.
 */
#include <dirent.h>
#include <errno.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

struct snfs_stat
{
    uint16_t mode; /* 1 file, 2 directory, 0 anything else */
    int64_t size;
    uint64_t mtime_s;
    uint64_t atime_s;
    uint64_t ctime_s;
};

struct mount
{
    char *alias;
    char *root;
    struct mount *next;
};

static struct mount *g_mounts;
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static __thread int32_t g_last_error;
static __thread char g_error_text[256];

static int32_t fail(int e)
{
    g_last_error = e;
    return -1;
}

/* The longest mounted alias that spec starts with, followed by '/', '\\' or the end. */
static struct mount *find_mount(const char *spec)
{
    struct mount *m, *best = NULL;
    size_t len;
    for (m = g_mounts; m; m = m->next)
    {
        len = strlen(m->alias);
        if (strncmp(spec, m->alias, len) == 0 && (!spec[len] || spec[len] == '/' || spec[len] == '\\')
            && (!best || len > strlen(best->alias)))
            best = m;
    }
    return best;
}

/* "alias/rel" -> "<root>/rel". With local != 0 a path whose first part is no mounted alias is taken as a
   plain local path (copy needs both). */
static int resolve(const char *spec, char *out, int local)
{
    char path[PATH_MAX];
    char *p, *rest;
    struct mount *m;
    int n;

    if (!spec || !*spec) return fail(EINVAL);
    if (strlen(spec) >= sizeof(path)) return fail(ENAMETOOLONG);
    strcpy(path, spec);
    pthread_mutex_lock(&g_lock);
    m = find_mount(path);
    rest = path + (m ? strlen(m->alias) : 0);
    for (p = rest; *p; p++)
        if (*p == '\\') *p = '/';
    if (m)
        n = snprintf(out, PATH_MAX, "%s%s", m->root, rest);
    pthread_mutex_unlock(&g_lock);
    if (!m)
    {
        if (!local) return fail(ENOENT);
        n = snprintf(out, PATH_MAX, "%s", path);
    }
    return n < PATH_MAX ? 0 : fail(ENAMETOOLONG);
}

int32_t snfs_errno(void)
{
    return g_last_error;
}

const char *snfs_strerror(int32_t code)
{
    snprintf(g_error_text, sizeof(g_error_text), "%s", code == 0 ? "no error" : strerror(code));
    return g_error_text;
}

int32_t snfs_mount_timeout(const char *pathspec, const char *alias, uint32_t to_msec)
{
    const char *root = getenv("SNFS_ROOT");
    const char *close, *colon, *p;
    char dir[PATH_MAX], real[PATH_MAX];
    struct stat st;
    struct mount *m = NULL;
    char *end;
    long port;
    int busy, n;

    if (!alias || !*alias || !pathspec) return fail(EINVAL);
    if (pathspec[0] != '[')
        n = snprintf(dir, sizeof(dir), "%s", pathspec);
    else
    {
        if (!(close = strchr(pathspec, ']')) || close[1] != '/' || !close[2]) return fail(EINVAL);
        for (colon = NULL, p = pathspec + 1; p < close; p++)
            if (*p == ':') colon = p;
        if (!colon) return fail(EINVAL);
        port = strtol(colon + 1, &end, 10);
        if (colon == pathspec + 1 || end != close || colon + 1 == close || port < 1 || port > 65535 || !root || !*root)
            return fail(EHOSTUNREACH);
        n = snprintf(dir, sizeof(dir), "%s/%s", root, close + 2);
    }
    if (n >= (int)sizeof(dir)) return fail(ENAMETOOLONG);
    for (end = dir; *end; end++)
        if (*end == '\\') *end = '/';
    if (stat(dir, &st) != 0 || !realpath(dir, real)) return fail(errno);
    if (!S_ISDIR(st.st_mode)) return fail(ENOTDIR);

    pthread_mutex_lock(&g_lock);
    busy = (m = find_mount(alias)) && strcmp(m->alias, alias) == 0;
    if (!busy && (m = malloc(sizeof(*m))))
    {
        m->alias = strdup(alias);
        m->root = strdup(real);
        m->next = g_mounts;
        g_mounts = m;
    }
    pthread_mutex_unlock(&g_lock);
    return busy ? fail(EBUSY) : m ? 0 : fail(ENOMEM);
}

int32_t snfs_umount(const char *alias)
{
    struct mount **pp, *m = NULL;

    pthread_mutex_lock(&g_lock);
    for (pp = &g_mounts; alias && *pp; pp = &(*pp)->next)
        if (strcmp((*pp)->alias, alias) == 0)
        {
            m = *pp;
            *pp = m->next;
            break;
        }
    pthread_mutex_unlock(&g_lock);
    if (!m) return fail(EINVAL);
    free(m->alias);
    free(m->root);
    free(m);
    return 0;
}

void *snfs_fopen_timeout(const char *pathspec, const char *mode, uint32_t to_msec)
{
    char path[PATH_MAX];
    struct stat st;
    FILE *fp;

    if (resolve(pathspec, path, 0) != 0) return NULL;
    if (!mode || !(fp = fopen(path, mode)))
    {
        fail(mode ? errno : EINVAL);
        return NULL;
    }
    if (fstat(fileno(fp), &st) == 0 && S_ISDIR(st.st_mode))
    {
        fclose(fp);
        fail(EISDIR);
        return NULL;
    }
    return fp;
}

int32_t snfs_fclose(void *fp)
{
    return fclose((FILE *)fp) == 0 ? 0 : fail(errno);
}

char *snfs_fgets(char *buf, uint32_t size, void *fp)
{
    char *r = fgets(buf, (int)size, (FILE *)fp);
    if (!r && ferror((FILE *)fp)) fail(EIO);
    return r;
}

/* Like fread: the result counts whole items of size bytes, as snfs_fwrite's does. */
uint32_t snfs_fread(void *buf, uint32_t size, uint32_t count, void *fp)
{
    size_t n = fread(buf, size, count, (FILE *)fp);
    if (n == 0 && ferror((FILE *)fp)) fail(EIO);
    return (uint32_t)n;
}

uint32_t snfs_fwrite(const void *buf, uint32_t size, uint32_t count, void *fp)
{
    size_t n = fwrite(buf, size, count, (FILE *)fp);
    if (n < count) fail(errno ? errno : EIO);
    return (uint32_t)n;
}

/* 0 on success. */
int32_t snfs_fputs(const char *s, void *fp)
{
    return fputs(s, (FILE *)fp) >= 0 ? 0 : fail(errno ? errno : EIO);
}

int32_t snfs_fseek(void *fp, int32_t offset, int32_t origin)
{
    static const int whence[] = { SEEK_SET, SEEK_CUR, SEEK_END };
    if (origin < 0 || origin > 2) return fail(EINVAL);
    return fseeko((FILE *)fp, offset, whence[origin]) == 0 ? 0 : fail(errno);
}

int64_t snfs_ftello(void *fp)
{
    off_t pos = ftello((FILE *)fp);
    if (pos < 0) fail(errno);
    return (int64_t)pos;
}

int32_t snfs_stat_timeout(const char *pathspec, struct snfs_stat *st, uint32_t to_msec)
{
    char path[PATH_MAX];
    struct stat s;

    if (resolve(pathspec, path, 0) != 0) return -1;
    if (stat(path, &s) != 0) return fail(errno);
    st->mode = S_ISREG(s.st_mode) ? 1 : S_ISDIR(s.st_mode) ? 2 : 0;
    st->size = s.st_size;
    st->mtime_s = (uint64_t)s.st_mtime;
    st->atime_s = (uint64_t)s.st_atime;
    st->ctime_s = (uint64_t)s.st_ctime;
    return 0;
}

void *snfs_opendir_timeout(const char *pathspec, uint32_t to_msec)
{
    char path[PATH_MAX];
    DIR *d;

    if (resolve(pathspec, path, 0) != 0) return NULL;
    if (!(d = opendir(path))) fail(errno);
    return d;
}

int32_t snfs_closedir(void *dir)
{
    return closedir((DIR *)dir) == 0 ? 0 : fail(errno);
}

/* Like readdir_r: *result = entry while a name was produced, NULL at the end. */
int32_t snfs_readdir(void *dir, char *entry, char **result)
{
    struct dirent *e;

    *result = NULL;
    do
    {
        errno = 0;
        if (!(e = readdir((DIR *)dir)))
        {
            if (errno == 0) return 0;
            fail(errno);
            return g_last_error;
        }
    } while (strcmp(e->d_name, ".") == 0 || strcmp(e->d_name, "..") == 0);
    snprintf(entry, 1024, "%s", e->d_name);
    *result = entry;
    return 0;
}

int32_t snfs_remove_timeout(const char *pathspec, uint32_t to_msec)
{
    char path[PATH_MAX];

    if (resolve(pathspec, path, 0) != 0) return -1;
    return remove(path) == 0 ? 0 : fail(errno);
}

int32_t snfs_rename_timeout(const char *src, const char *dst, uint32_t to_msec)
{
    char from[PATH_MAX], to[PATH_MAX];

    if (resolve(src, from, 0) != 0 || resolve(dst, to, 0) != 0) return -1;
    return rename(from, to) == 0 ? 0 : fail(errno);
}

/* Source and destination may each be an alias path or a plain local path. */
int32_t snfs_copy_timeout(const char *src, const char *dst, uint32_t to_msec)
{
    char from[PATH_MAX], to[PATH_MAX], buf[65536];
    struct stat st;
    FILE *in, *out;
    size_t n;
    int e = 0;

    if (resolve(src, from, 1) != 0 || resolve(dst, to, 1) != 0) return -1;
    if (stat(from, &st) != 0) return fail(errno);
    if (S_ISDIR(st.st_mode)) return fail(EISDIR);
    if (!(in = fopen(from, "rb"))) return fail(errno);
    if (!(out = fopen(to, "wb")))
    {
        e = errno;
        fclose(in);
        return fail(e);
    }
    while (!e && (n = fread(buf, 1, sizeof(buf), in)) > 0)
        if (fwrite(buf, 1, n, out) != n) e = errno ? errno : EIO;
    if (!e && ferror(in)) e = EIO;
    fclose(in);
    if (fclose(out) != 0 && !e) e = errno;
    return e ? fail(e) : 0;
}

/* No log function can be set through the wrapper, so there is none to remove. */
int32_t snfs_unset_logfunc(void)
{
    return 0;
}
