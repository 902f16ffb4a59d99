/*
 * Stand-in for the Windows functions that LicensingManagerService and RtspPlayerProxy import
 * from kernel32, user32 and advapi32 (not part of the product). Mono maps those DLL names to
 * this library through stubs/LicensingManagerService.exe.config and stubs/QUARIRIA.ZallaRio.dll.config.
 * Consoles and windows belong to the terminal here, so the console calls succeed without
 * effect; the foreground window is the process that started this one; the service status is
 * recorded for SCM queries that don't exist here; LoadLibraryW, GetProcAddress and FreeLibrary
 * map to dlopen, dlsym and dlclose ("X.dll" is found as "libX.so").
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

int AllocConsole(void) { return 1; }
int FreeConsole(void) { return 1; }
int AttachConsole(int process_id) { (void)process_id; return 1; }
void *GetConsoleWindow(void) { return (void *)(intptr_t)getpid(); }
int ShowWindow(void *window, int command) { (void)window; (void)command; return 1; }

/* The "window" handle is the id of the process that owns it. */
void *GetForegroundWindow(void) { return (void *)(intptr_t)getppid(); }

unsigned int GetWindowThreadProcessId(void *window, int *process_id)
{
    if (process_id) *process_id = (int)(intptr_t)window;
    return (unsigned int)(intptr_t)window;
}

/* SERVICE_STATUS as the service passes it: seven 32-bit fields, the first two type and state. */
static int last_service_state;
int SetServiceStatus(void *handle, const int32_t *status)
{
    (void)handle;
    if (!status) return 0;
    last_service_state = status[1];
    fprintf(stderr, "[winapi] SetServiceStatus state=%d\n", last_service_state);
    return 1;
}

void *LoadLibraryW(const uint16_t *name)
{
    char path[1024], so[1100];
    size_t n = 0;
    for (; name && name[n] && n < sizeof(path) - 1; n++) path[n] = (char)(name[n] == '\\' ? '/' : name[n] < 128 ? name[n] : '_');
    path[n] = 0;
    void *lib = dlopen(path, RTLD_NOW);
    if (lib) return lib;
    /* "dir/X.dll" is looked for as "dir/libX.so", then as "libX.so" on the library path. */
    char *base = strrchr(path, '/');
    size_t dir = base ? (size_t)(base - path + 1) : 0;
    base = base ? base + 1 : path;
    size_t len = strlen(base);
    if (len > 4 && strcasecmp(base + len - 4, ".dll") == 0) len -= 4;
    snprintf(so, sizeof(so), "%.*slib%.*s.so", (int)dir, path, (int)len, base);
    lib = dlopen(so, RTLD_NOW);
    if (lib) return lib;
    snprintf(so, sizeof(so), "lib%.*s.so", (int)len, base);
    return dlopen(so, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *proc) { return module ? dlsym(module, proc) : NULL; }
int FreeLibrary(void *module) { return module ? dlclose(module) == 0 : 0; }
