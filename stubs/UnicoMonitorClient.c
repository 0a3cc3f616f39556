/* Stand-in for UnicoMonitorClient.dll, the maker's native client of its log monitor UnicoMonitor,
   which cannot be had. It exports the four calls that TorsaRo.CLog makes. Each handle keeps one
   TCP connection to the monitor and sends one line per message: "<Prefix> <message>\n". */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <arpa/inet.h>
#include <sys/socket.h>

#define SLOTS 16

static struct { int used, fd, port, console; char ip[64], prefix[64]; } slot[SLOTS];

static int find(uint32_t Handle)
{
	return Handle >= 1 && Handle <= SLOTS && slot[Handle - 1].used ? (int)Handle - 1 : -1;
}

/* One try to connect the slot to its monitor; 1 when connected. */
static int connect_once(int i)
{
	struct sockaddr_in adrs = { .sin_family = AF_INET, .sin_port = htons(slot[i].port) };
	int fd;

	if (slot[i].fd >= 0)
		return 1;
	if (inet_pton(AF_INET, slot[i].ip, &adrs.sin_addr) != 1 || (fd = socket(AF_INET, SOCK_STREAM, 0)) < 0)
		return 0;
	if (connect(fd, (struct sockaddr *)&adrs, sizeof adrs) != 0) {
		close(fd);
		return 0;
	}
	slot[i].fd = fd;
	return 1;
}

uint32_t StartLogPrinter(const char *DestIPAdrs, int DestPortNo, const char *Prefix, int ConsoleSW)
{
	for (int i = 0; i < SLOTS; i++) {
		if (slot[i].used)
			continue;
		slot[i].used = 1;
		slot[i].fd = -1;
		slot[i].port = DestPortNo;
		slot[i].console = ConsoleSW;
		snprintf(slot[i].ip, sizeof slot[i].ip, "%s", DestIPAdrs ? DestIPAdrs : "127.0.0.1");
		snprintf(slot[i].prefix, sizeof slot[i].prefix, "%s", Prefix);
		return i + 1;
	}
	return 0;
}

uint32_t StopLogPrinter(uint32_t Handle)
{
	int i = find(Handle);

	if (i < 0)
		return 0;
	if (slot[i].fd >= 0)
		close(slot[i].fd);
	slot[i].used = 0;
	return 1;
}

uint32_t WaitLogMonitorReady(uint32_t Handle, uint32_t TimoMsec)
{
	int i = find(Handle);
	struct timespec start, now;

	clock_gettime(CLOCK_MONOTONIC, &start);
	while (i >= 0) {
		if (connect_once(i))
			return 1;
		clock_gettime(CLOCK_MONOTONIC, &now);
		if ((now.tv_sec - start.tv_sec) * 1000 + (now.tv_nsec - start.tv_nsec) / 1000000 >= TimoMsec)
			break;
		usleep(100000);
	}
	return 0;
}

uint32_t LogPrint(uint32_t Handle, const char *buff)
{
	int i = find(Handle);

	if (i < 0)
		return 0;
	char line[strlen(slot[i].prefix) + strlen(buff) + 3];
	int len = snprintf(line, sizeof line, "%s %s\n", slot[i].prefix, buff);
	if (slot[i].console) {
		fputs(line, stdout);
		fflush(stdout);
	}
	if (!connect_once(i))
		return 0;
	if (send(slot[i].fd, line, len, MSG_NOSIGNAL) != len) {
		close(slot[i].fd);
		slot[i].fd = -1;
		return 0;
	}
	return 1;
}
