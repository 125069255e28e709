/*
 * Stand-in for the VPN's service process (RvControlSvc), started by stubs/vpn.sh.
 * It holds one listening TCP socket, for a channel that is up; with --desligada it holds
 * none, for a channel that is down. It then waits until it is ended.
 */
#include <netinet/in.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    if (argc < 2 || strcmp(argv[1], "--desligada") != 0) {
        int s = socket(AF_INET, SOCK_STREAM, 0);
        if (s < 0 || listen(s, 4) != 0)
            return 1;
    }
    for (;;)
        pause();
}
