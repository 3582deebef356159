/* Stand-in for the Windows host functions the notifier imports from user32.dll and wininet.dll,
   which Mono on Linux lacks. src/MSPANotify.csproj builds it with gcc as libuser32.dll.so and
   libwininet.dll.so beside the exe, names Mono tries for those DllImports. */
#include <ifaddrs.h>
#include <net/if.h>
#include <stddef.h>

#define INTERNET_CONNECTION_LAN 0x2

/* There is no Windows foreground window here; NULL lets ShowDialog open without an owner. */
void *GetForegroundWindow(void)
{
    return NULL;
}

/* Connected when a network interface other than loopback is up. */
int InternetGetConnectedState(int *flags, int reserved)
{
    struct ifaddrs *list, *entry;

    *flags = 0;
    if (getifaddrs(&list) != 0)
        return 0;
    for (entry = list; entry != NULL; entry = entry->ifa_next)
        if ((entry->ifa_flags & IFF_UP) && !(entry->ifa_flags & IFF_LOOPBACK))
            *flags = INTERNET_CONNECTION_LAN;
    freeifaddrs(list);
    return *flags != 0;
}
