/* Stand-in for iOS's /usr/lib/libSystem.dylib: sysctlbyname answers "hw.machine" with the device's model,
   from the environment variable IOS_HW_MACHINE (iPhone6,1 when it is unset). */
#include <stdlib.h>
#include <string.h>
#include <errno.h>

int sysctlbyname(const char *name, void *oldp, size_t *oldlenp, void *newp, size_t newlen)
{
	const char *model = getenv("IOS_HW_MACHINE");
	size_t length;
	if (strcmp(name, "hw.machine") != 0) {
		errno = ENOENT;
		return -1;
	}
	if (model == NULL)
		model = "iPhone6,1";
	length = strlen(model) + 1;
	if (oldp != NULL) {
		if (*oldlenp < length) {
			errno = ENOMEM;
			return -1;
		}
		memcpy(oldp, model, length);
	}
	*oldlenp = length;
	return 0;
}
