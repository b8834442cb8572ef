/*
 * Stand-in for the Windows API (kernel32 and user32) on Linux, with only the functions the
 * project calls: GetPrivateProfileString, WritePrivateProfileString, LoadLibraryW,
 * GetProcAddress, FreeLibrary and RegisterWindowMessage. Built as libKERNEL32.so,
 * libkernel32.dll.so and libUser32.so, the names .NET looks for on Linux.
 */
#include <ctype.h>
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Names registered by RegisterWindowMessage; the id of names[i] is 0xC000 + i. */
static char *names[0x4000];

/* Puts a file name without a folder in the folder that the environment variable names. */
static void FullPath(const char *file, const char *folderVariable, const char *subFolder, char *path, size_t size)
{
    const char *folder = getenv(folderVariable);

    if (strchr(file, '/') != NULL)
    {
        snprintf(path, size, "%s", file);
    }
    else
    {
        snprintf(path, size, "%s%s/%s", folder != NULL ? folder : ".", subFolder, file);
    }
}

/* Drops the spaces and line ends around a string, in place. */
static char *Trim(char *s)
{
    char *end;

    while (isspace((unsigned char)*s))
    {
        s++;
    }

    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
    {
        *--end = '\0';
    }

    return s;
}

/* Returns the trimmed section name of an INI line "[name]", or NULL for any other line. */
static char *SectionName(char *line)
{
    char *s = Trim(line);
    char *end = strchr(s, ']');

    if (*s != '[' || end == NULL)
    {
        return NULL;
    }

    *end = '\0';
    return Trim(s + 1);
}

/* Returns the trimmed value of an INI line "key=value" whose key is strKey, or NULL. */
static char *KeyValue(char *line, const char *strKey)
{
    char *equals = strchr(line, '=');

    if (equals == NULL)
    {
        return NULL;
    }

    *equals = '\0';
    return strcasecmp(Trim(line), strKey) == 0 ? Trim(equals + 1) : NULL;
}

/*
 * Copies the value of strKey in strSection of the INI file into strValue, or strDefault when the
 * file, section or key is missing, and returns its length. Names match regardless of case.
 */
unsigned int GetPrivateProfileString(const char *strSection, const char *strKey, const char *strDefault, char *strValue, unsigned int uiSize, const char *strFile)
{
    char path[4096];
    char line[4096];
    const char *found = NULL;
    int inSection = 0;
    size_t length;
    FILE *file;

    FullPath(strFile, "windir", "", path, sizeof(path));
    file = fopen(path, "r");
    if (file != NULL)
    {
        while (found == NULL && fgets(line, sizeof(line), file) != NULL)
        {
            char copy[4096];
            char *section;

            strcpy(copy, line);
            section = SectionName(copy);
            if (section != NULL)
            {
                inSection = strcasecmp(section, strSection) == 0;
            }
            else if (inSection)
            {
                found = KeyValue(line, strKey);
            }
        }

        fclose(file);
    }

    if (found == NULL)
    {
        found = strDefault != NULL ? strDefault : "";
    }

    if (uiSize == 0)
    {
        return 0;
    }

    length = strlen(found);
    if (length > uiSize - 1)
    {
        length = uiSize - 1;
    }

    memcpy(strValue, found, length);
    strValue[length] = '\0';
    return (unsigned int)length;
}

/*
 * Sets strKey in strSection of the INI file to strValue: replaces the key, or adds it at the end
 * of its section, creating the section and the file when they are missing. Returns nonzero on
 * success.
 */
int WritePrivateProfileString(const char *strSection, const char *strKey, const char *strValue, const char *strFile)
{
    char path[4096];
    char line[4096];
    char *text = NULL;
    size_t textSize = 0;
    int inSection = 0;
    int written = 0;
    FILE *in;
    FILE *out = open_memstream(&text, &textSize);

    FullPath(strFile, "windir", "", path, sizeof(path));
    in = fopen(path, "r");
    if (in != NULL)
    {
        while (fgets(line, sizeof(line), in) != NULL)
        {
            char copy[4096];
            char *section;

            strcpy(copy, line);
            section = SectionName(copy);
            if (section != NULL)
            {
                /* The key goes at the end of its section, before the next one starts. */
                if (inSection && !written)
                {
                    fprintf(out, "%s=%s\n", strKey, strValue);
                    written = 1;
                }

                inSection = strcasecmp(section, strSection) == 0;
            }
            else if (inSection && !written && KeyValue(copy, strKey) != NULL)
            {
                fprintf(out, "%s=%s\n", strKey, strValue);
                written = 1;
                continue;
            }

            fputs(line, out);
            if (line[strlen(line) - 1] != '\n')
            {
                fputc('\n', out);
            }
        }

        fclose(in);
    }

    if (!written)
    {
        if (!inSection)
        {
            fprintf(out, "[%s]\n", strSection);
        }

        fprintf(out, "%s=%s\n", strKey, strValue);
    }

    fclose(out);
    in = fopen(path, "w");
    if (in != NULL)
    {
        written = fwrite(text, 1, textSize, in) == textSize;
        written = fclose(in) == 0 && written;
    }
    else
    {
        written = 0;
    }

    free(text);
    return written;
}

/*
 * Loads the shared library named in UTF-16; a name without a folder is in $SystemRoot/System32.
 * Returns 0 with errno set when it cannot be loaded.
 */
void *LoadLibraryW(const uint16_t *lpFileName)
{
    char name[4096];
    char path[4096];
    size_t length = 0;
    void *module;

    /* Turns the UTF-16 name into UTF-8. */
    for (; *lpFileName != 0 && length < sizeof(name) - 4; lpFileName++)
    {
        if (*lpFileName < 0x80)
        {
            name[length++] = (char)*lpFileName;
        }
        else if (*lpFileName < 0x800)
        {
            name[length++] = (char)(0xC0 | (*lpFileName >> 6));
            name[length++] = (char)(0x80 | (*lpFileName & 0x3F));
        }
        else
        {
            name[length++] = (char)(0xE0 | (*lpFileName >> 12));
            name[length++] = (char)(0x80 | ((*lpFileName >> 6) & 0x3F));
            name[length++] = (char)(0x80 | (*lpFileName & 0x3F));
        }
    }

    name[length] = '\0';
    FullPath(name, "SystemRoot", "/System32", path, sizeof(path));
    module = dlopen(path, RTLD_NOW | RTLD_LOCAL);
    if (module == NULL)
    {
        errno = ENOENT;
    }

    return module;
}

/* Returns the address of an exported function, or 0 when the library does not export it. */
void *GetProcAddress(void *hModule, const char *lpProcName)
{
    return dlsym(hModule, lpProcName);
}

/* Unloads a library loaded by LoadLibraryW; nonzero on success. */
int FreeLibrary(void *hModule)
{
    return dlclose(hModule) == 0;
}

/* Returns one message id per name, whatever its case, from 0xC000; 0 when all are taken. */
unsigned int RegisterWindowMessage(const char *strMsg)
{
    unsigned int i;

    for (i = 0; i < sizeof(names) / sizeof(names[0]); i++)
    {
        if (names[i] == NULL)
        {
            names[i] = strdup(strMsg);
        }

        if (strcasecmp(names[i], strMsg) == 0)
        {
            return 0xC000 + i;
        }
    }

    return 0;
}
