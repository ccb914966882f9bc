/* Shared by the ECO client and launcher stand-ins (stubs/eco): their folder and their log. */
#include <stdio.h>
#include <string.h>
#include <unistd.h>

/* The folder that holds the running program. */
static void stub_folder(char *dir, size_t size)
{
	ssize_t n = readlink("/proc/self/exe", dir, size - 1);
	dir[n < 0 ? 0 : n] = '\0';
	char *slash = strrchr(dir, '/');
	if (slash)
		*slash = '\0';
}

/* Appends "name arg1 arg2 ..." to stub.log in the program's folder. */
static void stub_log(const char *dir, const char *name, int argc, char **argv)
{
	char path[4200];
	snprintf(path, sizeof path, "%s/stub.log", dir);
	FILE *log = fopen(path, "a");
	if (!log)
		return;
	fputs(name, log);
	for (int i = 1; i < argc; i++)
		fprintf(log, " %s", argv[i]);
	fputc('\n', log);
	fclose(log);
}
