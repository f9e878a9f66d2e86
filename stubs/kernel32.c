/*
 * Stand-in for the two Windows kernel32 functions that FileManager calls, for running it under
 * Mono on Linux. Built to libkernel32.so beside FileManager.exe; Mono loads it for
 * DllImport("kernel32").
 */
#include <stdint.h>
#include <unistd.h>

/* The thread's execution state, as SetThreadExecutionState keeps it (ES_CONTINUOUS at start). */
static uint32_t execution_state = 0x80000000u;

/* Keeps the new state and returns the previous one. */
uint32_t SetThreadExecutionState(uint32_t flags)
{
	uint32_t previous = execution_state;
	execution_state = flags;
	return previous;
}

/*
 * Succeeds when a port of that name exists in the working folder, where Mono's SerialPort opens
 * port names as paths. The configuration itself is left as the caller passed it.
 */
int GetDefaultCommConfig(const char *name, void *config, uint32_t *size)
{
	(void)config;
	(void)size;
	return access(name, F_OK) == 0;
}
