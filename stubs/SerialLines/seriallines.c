/*
 * Stand-in for the modem lines of a serial port, which these machines lack.
 *
 * Loaded with LD_PRELOAD into Mono, it lets System.IO.Ports.SerialPort open a pseudo terminal
 * (for example one that socat links to the stand-in central unit's RTU port): where a descriptor
 * refuses TIOCMGET or TIOCMSET with ENOTTY, as a pty does, it answers as a port whose modem lines
 * are all off. Every other call goes on unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>

int ioctl(int Descriptor, unsigned long Request, ...)
{
	static int (*RealIoctl)(int, unsigned long, ...);
	va_list Arguments;
	void *Argument;
	int Result;

	va_start(Arguments, Request);
	Argument = va_arg(Arguments, void *);
	va_end(Arguments);
	if (RealIoctl == NULL)
	{
		RealIoctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	}
	Result = RealIoctl(Descriptor, Request, Argument);
	if (Result == -1 && errno == ENOTTY && (Request == TIOCMGET || Request == TIOCMSET))
	{
		if (Request == TIOCMGET)
		{
			*(int *)Argument = 0;
		}
		return 0;
	}
	return Result;
}
