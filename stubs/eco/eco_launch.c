/*
 * ECO launcher stand-in (stubs/eco): NOT the game's launcher; it updates nothing. Built as
 * eco_launch.exe. It appends its command line to stub.log in its own folder, starts
 * "eco.exe /launch" from that folder with the same -u: and -p: arguments and, when given -w,
 * waits for it to end before it ends itself.
 */
#include <stdio.h>
#include <string.h>
#include <unistd.h>
#include <sys/wait.h>
#include "stub.h"

int main(int argc, char **argv)
{
	char dir[4096], client[4200];
	char *args[5] = { NULL, "/launch", NULL, NULL, NULL };
	int i, n = 2, wait_client = 0;

	stub_folder(dir, sizeof dir);
	stub_log(dir, "eco_launch.exe", argc, argv);

	snprintf(client, sizeof client, "%s/eco.exe", dir);
	args[0] = client;
	for (i = 1; i < argc; i++) {
		if (strcmp(argv[i], "-w") == 0)
			wait_client = 1;
		else if ((strncmp(argv[i], "-u:", 3) == 0 || strncmp(argv[i], "-p:", 3) == 0) && n < 4)
			args[n++] = argv[i];
	}

	pid_t pid = fork();
	if (pid < 0)
		return 1;
	if (pid == 0) {
		execv(client, args);
		_exit(127);
	}
	if (wait_client) {
		int status;
		waitpid(pid, &status, 0);
	}
	return 0;
}
