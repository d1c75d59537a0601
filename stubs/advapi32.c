/*
 * A stand-in for the Windows service manager (advapi32.dll) and kernel32's GetLastError, built
 * for Linux so that CServiceInstall can run. It installs nothing: it records the service names
 * in a table kept in the process.
 */
#include <stdint.h>
#include <string.h>

#define MAX_SERVICES 64
#define MAX_NAME 256
#define ERROR_SERVICE_DOES_NOT_EXIST 1060
#define ERROR_SERVICE_EXISTS 1073
#define ERROR_NOT_ENOUGH_MEMORY 8

static char service_names[MAX_SERVICES][MAX_NAME];
static int last_error;
static int manager;

/* A service handle is its slot in the table plus one. */
static void *slot_handle(int slot)
{
	return (void *)(intptr_t)(slot + 1);
}

static int find_service(const char *name)
{
	for (int slot = 0; slot < MAX_SERVICES; slot++)
		if (service_names[slot][0] != '\0' && strncmp(service_names[slot], name, MAX_NAME - 1) == 0)
			return slot;
	return -1;
}

void *OpenSCManager(const char *machine, const char *database, int access)
{
	last_error = 0;
	return &manager;
}

void *CreateService(void *manager_handle, const char *name, const char *display_name, int access, int service_type,
	int start_type, int error_control, const char *path, const char *load_order_group, int tag_id,
	const char *dependencies, const char *start_name, const char *password)
{
	if (find_service(name) >= 0) {
		last_error = ERROR_SERVICE_EXISTS;
		return 0;
	}
	for (int slot = 0; slot < MAX_SERVICES; slot++) {
		if (service_names[slot][0] == '\0') {
			strncpy(service_names[slot], name, MAX_NAME - 1);
			last_error = 0;
			return slot_handle(slot);
		}
	}
	last_error = ERROR_NOT_ENOUGH_MEMORY;
	return 0;
}

void *OpenService(void *manager_handle, const char *name, int access)
{
	int slot = find_service(name);
	if (slot < 0) {
		last_error = ERROR_SERVICE_DOES_NOT_EXIST;
		return 0;
	}
	last_error = 0;
	return slot_handle(slot);
}

int DeleteService(void *service_handle)
{
	intptr_t slot = (intptr_t)service_handle - 1;
	if (slot < 0 || slot >= MAX_SERVICES || service_names[slot][0] == '\0') {
		last_error = ERROR_SERVICE_DOES_NOT_EXIST;
		return 0;
	}
	service_names[slot][0] = '\0';
	last_error = 0;
	return 1;
}

void CloseServiceHandle(void *handle)
{
}

int GetLastError(void)
{
	return last_error;
}
