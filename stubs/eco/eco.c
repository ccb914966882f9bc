/*
 * ECO client stand-in (stubs/eco): NOT the game. Built as eco.exe (a native program, so that
 * Process.GetProcessesByName("eco") finds it under Mono). It appends its command line to
 * stub.log in its own folder, writes a line naming its attraction ID (-u:) into its user data
 * (chat/login.log), then runs until it is ended, or for ECO_STUB_SECONDS seconds when that
 * environment variable is set.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/stat.h>
#include "stub.h"

int main(int argc, char **argv)
{
	char dir[4096], path[4200];
	const char *attrid = "";
	int i;

	stub_folder(dir, sizeof dir);
	stub_log(dir, "eco.exe", argc, argv);

	for (i = 1; i < argc; i++) {
		if (strncmp(argv[i], "-u:", 3) == 0)
			attrid = argv[i] + 3;
	}
	snprintf(path, sizeof path, "%s/chat", dir);
	mkdir(path, 0755);
	snprintf(path, sizeof path, "%s/chat/login.log", dir);
	FILE *chat = fopen(path, "a");
	if (chat) {
		fprintf(chat, "logged in as %s\n", attrid);
		fclose(chat);
	}

	const char *seconds = getenv("ECO_STUB_SECONDS");
	if (seconds && *seconds) {
		sleep((unsigned)atoi(seconds));
		return 0;
	}
	for (;;)
		pause();
}
