/*
 * Stand-in for a serial port's modem lines on a pty, loaded with LD_PRELOAD into Mono. Mono's
 * SerialPort sets DTR and RTS when it opens a port; on a pty those ioctls fail with ENOTTY and
 * Open throws. When the real ioctl fails that way, the modem-line requests are answered from a
 * stored value instead; everything else goes to the real ioctl unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int modem_lines = 0;

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...) = 0;
	va_list args;
	void *argument;
	int result;

	va_start(args, request);
	argument = va_arg(args, void *);
	va_end(args);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

	result = real_ioctl(fd, request, argument);
	if (result == -1 && errno == ENOTTY) {
		switch (request) {
		case TIOCMGET:
			*(int *)argument = modem_lines;
			return 0;
		case TIOCMSET:
			modem_lines = *(int *)argument;
			return 0;
		case TIOCMBIS:
			modem_lines |= *(int *)argument;
			return 0;
		case TIOCMBIC:
			modem_lines &= ~*(int *)argument;
			return 0;
		}
	}
	return result;
}
