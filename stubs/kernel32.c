/* Replaces kernel32's WritePrivateProfileString, the one Windows call the installer makes,
 * so that it runs here: it really edits the INI file. Built into bin/libkernel32.so. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Is s..e, spaces around it aside, the name, case aside? */
static int same(const char *s, const char *e, const char *name)
{
    while (s < e && *s == ' ') s++;
    while (e > s && e[-1] == ' ') e--;
    return (size_t)(e - s) == strlen(name) && strncasecmp(s, name, e - s) == 0;
}

long WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    size_t n = 0, a, b, size = 4096;
    char *file = strdup(path), *buf = malloc(size), *text, *c;
    int in = 0, found = 0;
    long ok;
    FILE *f;

    for (c = file; *c; c++)
        if (*c == '\\') *c = '/';
    f = fopen(file, "rb");
    if (f) {
        while ((a = fread(buf + n, 1, size - n, f)) > 0)
            if ((n += a) == size) buf = realloc(buf, size *= 2);
        fclose(f);
    }

    /* buf[a..b] is replaced: the key's line, or an empty place after the section's last
     * non-blank line, or the end of the file when the section is missing. */
    a = b = n;
    for (char *s = buf, *end = buf + n; s < end;) {
        char *e = memchr(s, '\n', end - s), *next, *t = s, *close;
        if (!e) e = end;
        next = e < end ? e + 1 : e;
        if (e > s && e[-1] == '\r') e--;
        while (t < e && (*t == ' ' || *t == '\t')) t++;
        if (t < e && *t == '[') {
            if (in) break;
            close = memchr(t, ']', e - t);
            if (close && same(t + 1, close, section)) {
                in = 1;
                a = b = next - buf;
            }
        } else if (in && t < e) {
            char *eq = memchr(t, '=', e - t);
            if (eq && same(t, eq, key)) {
                a = s - buf;
                b = next - buf;
                found = 1;
                break;
            }
            a = b = next - buf;
        }
        s = next;
    }
    if (!found && !value) {
        free(file);
        free(buf);
        return 1;
    }

    text = malloc(strlen(section) + strlen(key) + (value ? strlen(value) : 0) + 16);
    text[0] = '\0';
    if (!found && a > 0 && buf[a - 1] != '\n') strcat(text, "\r\n");
    if (!in) sprintf(text + strlen(text), "[%s]\r\n", section);
    if (value) sprintf(text + strlen(text), "%s=%s\r\n", key, value);

    f = fopen(file, "wb");
    ok = f != NULL;
    if (f) {
        fwrite(buf, 1, a, f);
        fputs(text, f);
        fwrite(buf + b, 1, n - b, f);
        ok = !ferror(f);
        ok = fclose(f) == 0 && ok;
    }
    free(file);
    free(buf);
    free(text);
    return ok;
}
