/*
 * Stand-in for Windows' Netapi32.dll, which this machine lacks: only NetUserSetInfo, with the
 * signature that src/UserCore.cs imports. The local account store is the file "accounts" in the
 * current directory, one "name:password" a line. The build compiles this with gcc into
 * libNetapi32.dll.so beside the assembly, where DllImport("Netapi32.dll") finds it.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define NERR_Success 0
#define ERROR_INVALID_LEVEL 124
#define NERR_UserNotFound 2221

typedef unsigned short wchar16;

typedef struct
{
    const wchar16 *usri1003_password;
} USER_INFO_1003;

/* UTF-16 (as the runtime marshals LPWStr) to a newly allocated UTF-8 string. */
static char *utf16_to_utf8(const wchar16 *src)
{
    size_t n = 0;
    while (src[n])
    {
        n++;
    }
    char *out = malloc(n * 3 + 1);
    char *p = out;
    for (size_t i = 0; i < n; i++)
    {
        unsigned long c = src[i];
        if (c >= 0xD800 && c <= 0xDBFF && src[i + 1] >= 0xDC00 && src[i + 1] <= 0xDFFF)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (src[++i] - 0xDC00);
        }
        if (c < 0x80)
        {
            *p++ = (char)c;
        }
        else if (c < 0x800)
        {
            *p++ = (char)(0xC0 | (c >> 6));
            *p++ = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            *p++ = (char)(0xE0 | (c >> 12));
            *p++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            *p++ = (char)(0xF0 | (c >> 18));
            *p++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *p++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *p++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *p = 0;
    return out;
}

/* Level 1003 sets the password of an existing account; account names match without case. */
int NetUserSetInfo(const wchar16 *servername, const wchar16 *username, int level, USER_INFO_1003 *buf, int parm_err)
{
    (void)servername;
    (void)parm_err;
    if (level != 1003)
    {
        return ERROR_INVALID_LEVEL;
    }
    FILE *f = fopen("accounts", "rb");
    if (f == NULL)
    {
        return NERR_UserNotFound;
    }
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *data = malloc(size + 1);
    size_t got = fread(data, 1, size, f);
    data[got] = 0;
    fclose(f);

    char *user = utf16_to_utf8(username);
    char *pass = utf16_to_utf8(buf->usri1003_password);
    size_t userLen = strlen(user);
    char *out = malloc(got + strlen(pass) + 2);
    size_t outLen = 0;
    int found = 0;
    for (char *line = data; *line; )
    {
        char *end = strchr(line, '\n');
        size_t len = end ? (size_t)(end - line) + 1 : strlen(line);
        if (!found && len > userLen && line[userLen] == ':' && strncasecmp(line, user, userLen) == 0)
        {
            outLen += sprintf(out + outLen, "%.*s:%s\n", (int)userLen, line, pass);
            found = 1;
        }
        else
        {
            memcpy(out + outLen, line, len);
            outLen += len;
        }
        line += len;
    }
    if (found)
    {
        f = fopen("accounts", "wb");
        fwrite(out, 1, outLen, f);
        fclose(f);
    }
    free(out);
    free(pass);
    free(user);
    free(data);
    return found ? NERR_Success : NERR_UserNotFound;
}
