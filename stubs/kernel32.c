/*
 * Stand-in for the parts of Windows' kernel32.dll that the TorveLin libraries call, for Linux
 * under Mono. It is not the Windows library: each function does the same work with POSIX calls.
 * Mono finds it through the <dllmap> in TorveLin.dll.config beside the assembly.
 */
#include <dlfcn.h>
#include <string.h>
#include <unistd.h>

/* The handle of the process's own executable when the name is NULL. */
void *GetModuleHandle(const char *lpModuleName)
{
    return dlopen(lpModuleName, RTLD_LAZY | RTLD_NOLOAD);
}

/* The path of the process's executable, read from /proc/self/exe; 0 on failure. */
int GetModuleFileName(void *hModule, char *lpFilename, int nSize)
{
    ssize_t length;

    if (hModule == NULL || nSize <= 0)
        return 0;
    length = readlink("/proc/self/exe", lpFilename, (size_t)nSize - 1);
    if (length < 0)
        return 0;
    lpFilename[length] = '\0';
    return (int)length;
}
