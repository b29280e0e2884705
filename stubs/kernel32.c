/*
 * Stand-in for the parts of Windows' kernel32.dll that the TorveLin libraries call, for Linux
 * under Mono. It is not the Windows library: each function does the same work with POSIX calls,
 * the serial ones on termios with a file descriptor as the handle. Mono finds it through the
 * <dllmap> in TorveLin.dll.config and TorveLin.Gps.dll.config beside the assemblies.
 */
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdint.h>
#include <string.h>
#include <sys/ioctl.h>
#include <termios.h>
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

/* The DCB, COMMTIMEOUTS and COMSTAT structures as IO/Serial declares them. */
typedef struct {
    int32_t DCBlength;
    uint32_t BaudRate;
    uint32_t Flags;
    uint16_t wReserved, XonLimit, XoffLimit;
    uint8_t ByteSize, Parity, StopBits;
    int8_t XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
    uint16_t wReserved1;
} DCB;

typedef struct {
    int32_t ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant;
    int32_t WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant;
} COMMTIMEOUTS;

typedef struct {
    int32_t Flags, InQue, OutQue;
} COMSTAT;

#define MAX_HANDLES 256
static int read_timeouts[MAX_HANDLES];

/* Opens a device such as /dev/ttyS0 for reading and writing; -1 (INVALID_HANDLE_VALUE) on failure. */
intptr_t CreateFile(const char *lpFileName, uint32_t dwDesiredAccess, uint32_t dwShareMode, void *lpSecurityAttributes,
                    uint32_t dwCreationDisposition, uint32_t dwFlagsAndAttributes, void *hTemplateFile)
{
    int fd = open(lpFileName, O_RDWR | O_NOCTTY);
    if (fd >= 0 && fd < MAX_HANDLES)
        read_timeouts[fd] = -1;
    return fd;
}

static speed_t to_speed(uint32_t rate)
{
    switch (rate) {
    case 1200: return B1200;
    case 2400: return B2400;
    case 4800: return B4800;
    case 9600: return B9600;
    case 19200: return B19200;
    case 38400: return B38400;
    case 57600: return B57600;
    case 115200: return B115200;
    default: return B0;
    }
}

/* Sets the rate and framing of the DCB on a raw line; parity and two stop bits as DCB codes them. */
int SetCommState(intptr_t hFile, DCB *lpDCB)
{
    struct termios tio;
    speed_t speed = to_speed(lpDCB->BaudRate);

    if (speed == B0 || tcgetattr((int)hFile, &tio) != 0)
        return 0;
    cfmakeraw(&tio);
    cfsetispeed(&tio, speed);
    cfsetospeed(&tio, speed);
    tio.c_cflag &= ~(CSIZE | PARENB | PARODD | CSTOPB);
    tio.c_cflag |= CLOCAL | CREAD;
    tio.c_cflag |= lpDCB->ByteSize == 7 ? CS7 : lpDCB->ByteSize == 6 ? CS6 : lpDCB->ByteSize == 5 ? CS5 : CS8;
    if (lpDCB->Parity == 1)
        tio.c_cflag |= PARENB | PARODD;
    else if (lpDCB->Parity == 2)
        tio.c_cflag |= PARENB;
    if (lpDCB->StopBits == 2)
        tio.c_cflag |= CSTOPB;
    return tcsetattr((int)hFile, TCSANOW, &tio) == 0;
}

/* Keeps the read timeout, ReadTotalTimeoutConstant in ms; the other timeouts are not kept. */
int SetCommTimeouts(intptr_t hFile, COMMTIMEOUTS *lpCommTimeouts)
{
    if (hFile < 0 || hFile >= MAX_HANDLES)
        return 0;
    read_timeouts[hFile] = lpCommTimeouts->ReadTotalTimeoutConstant;
    return 1;
}

/* Waits up to the read timeout for data, then reads what is there, up to the count; 0 bytes on a timeout. */
int ReadFile(intptr_t hFile, void *lpBuffer, uint32_t nNumberOfBytesToRead, uint32_t *lpNumberOfBytesRead, void *lpOverlapped)
{
    struct pollfd waiting;
    int timeout = hFile >= 0 && hFile < MAX_HANDLES ? read_timeouts[hFile] : -1;
    ssize_t count;

    *lpNumberOfBytesRead = 0;
    waiting.fd = (int)hFile;
    waiting.events = POLLIN;
    /* A signal (Mono's runtime sends some) ends the wait early: that is a read of 0 bytes. */
    if (poll(&waiting, 1, timeout) < 0)
        return errno == EINTR;
    if (!(waiting.revents & POLLIN))
        return (waiting.revents & (POLLERR | POLLNVAL)) == 0;
    count = read((int)hFile, lpBuffer, nNumberOfBytesToRead);
    if (count < 0)
        return errno == EINTR;
    *lpNumberOfBytesRead = (uint32_t)count;
    return 1;
}

int WriteFile(intptr_t hFile, const void *lpBuffer, uint32_t nNumberOfBytesToWrite, uint32_t *lpNumberOfBytesWritten, void *lpOverlapped)
{
    ssize_t count = write((int)hFile, lpBuffer, nNumberOfBytesToWrite);
    *lpNumberOfBytesWritten = count < 0 ? 0 : (uint32_t)count;
    return count >= 0;
}

/* Reports the bytes waiting in the input and output queues; no line errors are kept. */
int ClearCommError(intptr_t hFile, uint32_t *lpErrors, COMSTAT *lpStat)
{
    int input = 0, output = 0;

    *lpErrors = 0;
    if (ioctl((int)hFile, FIONREAD, &input) != 0 || ioctl((int)hFile, TIOCOUTQ, &output) != 0)
        return 0;
    lpStat->Flags = 0;
    lpStat->InQue = input;
    lpStat->OutQue = output;
    return 1;
}

/* Waits until all written bytes have been sent. */
int FlushFileBuffers(intptr_t hFile)
{
    return tcdrain((int)hFile) == 0;
}
