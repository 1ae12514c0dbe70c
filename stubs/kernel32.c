/* Stand-in for Windows' kernel32.dll under Mono on Linux: only SetProcessWorkingSetSize,
   which Chromem's tmrReduce calls. Linux cannot trim another process's working set through
   that handle, so each call is written to stderr and reported as done. Preload it with
   LD_PRELOAD=stubs/libkernel32.so: Mono looks kernel32.dll up in the running process. */
#include <stdint.h>
#include <stdio.h>

int SetProcessWorkingSetSize(intptr_t handle, intptr_t min, intptr_t max)
{
    fprintf(stderr, "SetProcessWorkingSetSize(%ld, %ld, %ld)\n", (long)handle, (long)min, (long)max);
    return 1;
}
