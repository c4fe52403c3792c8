/*
 * STAND-IN helper for the register stand-in (stubs/register): an LD_PRELOAD library for the
 * program that opens the register's serial port. Mono's SerialPort sets DTR/RTS when it opens a
 * port, which a pseudo-terminal refuses ("Inappropriate ioctl for device"). On a terminal that
 * refuses them, this library answers the modem-control ioctls (TIOCMGET/TIOCMSET/TIOCMBIS/
 * TIOCMBIC) from a value it keeps, so the stand-in's pseudo-terminal opens like a USB serial port.
 * Real serial ports answer these ioctls themselves and are not touched.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int modem_lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, arg);
    if (result == 0 || errno != ENOTTY || !isatty(fd))
        return result;
    switch (request) {
    case TIOCMGET: *(int *)arg = modem_lines; return 0;
    case TIOCMSET: modem_lines = *(int *)arg; return 0;
    case TIOCMBIS: modem_lines |= *(int *)arg; return 0;
    case TIOCMBIC: modem_lines &= ~*(int *)arg; return 0;
    }
    return result;
}
