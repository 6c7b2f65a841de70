/*
 * Stand-in for the handheld OS's toolhelp.dll and coredll.dll process list, over /proc.
 * ENFileSync.exe.config maps both DLL names to this library. A Mono process is "mono" in
 * /proc/N/comm, so it is reported by the file name of the ".exe" in its command line.
 */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
  uint32_t dwSize;
  uint32_t cntUsage;
  uint32_t th32ProcessID;
  void *th32DefaultHeapID;
  uint32_t th32ModuleID;
  uint32_t cntThreads;
  uint32_t th32ParentProcessID;
  int32_t pcPriClassBase;
  uint32_t dwFlags;
  char szExeFile[260];
  uint32_t MemoryBaseOffset;
  uint32_t AccessKeyOffset;
} PROCESSENTRY32;

static int ends_with_exe(const char *s) {
  size_t n = strlen(s);
  return n > 4 && strcasecmp(s + n - 4, ".exe") == 0;
}

/* Fills the entry's name for process pid; returns 0 when the process is gone. */
static int read_name(const char *pid, PROCESSENTRY32 *pe) {
  char path[64], buf[4096];
  FILE *f;
  size_t n;
  snprintf(path, sizeof path, "/proc/%s/comm", pid);
  if (!(f = fopen(path, "r"))) return 0;
  if (!fgets(buf, sizeof buf, f)) buf[0] = 0;
  fclose(f);
  buf[strcspn(buf, "\n")] = 0;
  snprintf(pe->szExeFile, sizeof pe->szExeFile, "%s", buf);
  if (strncmp(buf, "mono", 4) != 0) return 1;
  snprintf(path, sizeof path, "/proc/%s/cmdline", pid);
  if (!(f = fopen(path, "r"))) return 1;
  n = fread(buf, 1, sizeof buf - 1, f);
  fclose(f);
  buf[n] = 0;
  for (char *arg = buf; arg < buf + n; arg += strlen(arg) + 1) {
    if (ends_with_exe(arg)) {
      const char *slash = strrchr(arg, '/');
      snprintf(pe->szExeFile, sizeof pe->szExeFile, "%s", slash ? slash + 1 : arg);
      break;
    }
  }
  return 1;
}

static int next_entry(DIR *d, PROCESSENTRY32 *pe) {
  struct dirent *e;
  if (!d) return 0;
  while ((e = readdir(d))) {
    if (!isdigit((unsigned char)e->d_name[0])) continue;
    if (read_name(e->d_name, pe)) {
      pe->th32ProcessID = (uint32_t)atoi(e->d_name);
      return 1;
    }
  }
  return 0;
}

void *CreateToolhelp32Snapshot(uint32_t flags, uint32_t pid) {
  (void)flags;
  (void)pid;
  return opendir("/proc");
}

int Process32First(void *snapshot, PROCESSENTRY32 *pe) {
  if (!snapshot) return 0;
  rewinddir((DIR *)snapshot);
  return next_entry((DIR *)snapshot, pe);
}

int Process32Next(void *snapshot, PROCESSENTRY32 *pe) {
  return next_entry((DIR *)snapshot, pe);
}

int CloseHandle(void *handle) {
  if (!handle) return 0;
  closedir((DIR *)handle);
  return 1;
}
