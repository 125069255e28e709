/*
 * Stand-in for GetExtendedTcpTable of Windows' iphlpapi.dll, for Linux and Mono.
 * The build puts it beside the exe as libiphlpapi.so, where Mono finds it for
 * DllImport("iphlpapi.dll"). Only the form that CodigoLigacao.TemLigacao calls:
 * TCP_TABLE_OWNER_PID_ALL for AF_INET (2) and AF_INET6 (23). It reads this machine's
 * table from /proc/net/tcp and /proc/net/tcp6 and finds each socket's owner through the
 * socket:[inode] links under /proc/<pid>/fd.
 */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERRO_BUFFER_CURTO 122u
#define ERRO_PARAMETRO 87u

/* Linux state (index) -> MIB_TCP_STATE: ESTABLISHED 5, LISTEN 2, and so on. */
static const uint32_t estados[] = { 0, 5, 3, 4, 6, 7, 11, 1, 8, 10, 2, 9, 4 };

typedef struct {
    uint32_t local[4], remoto[4];
    uint32_t porta_local, porta_remota, estado, pid;
    unsigned long inode;
} linha_t;

static uint32_t porta_rede(uint32_t porta) { return ((porta & 0xff) << 8) | ((porta >> 8) & 0xff); }

/* The address words as /proc prints them are the in-memory words, so they are copied as read. */
static void ler_endereco(const char *hex, uint32_t *sai, int palavras)
{
    char p[9] = { 0 };
    for (int i = 0; i < palavras; i++) {
        memcpy(p, hex + i * 8, 8);
        sai[i] = (uint32_t)strtoul(p, NULL, 16);
    }
}

static int ler_tabela(const char *caminho, int palavras, linha_t **linhas)
{
    FILE *f = fopen(caminho, "r");
    char texto[512], loc[40], rem[40];
    unsigned int porta_l, porta_r, estado;
    unsigned long inode;
    int n = 0, cap = 0;
    *linhas = NULL;
    if (!f) return 0;
    if (!fgets(texto, sizeof texto, f)) { fclose(f); return 0; }
    while (fgets(texto, sizeof texto, f)) {
        if (sscanf(texto, " %*d: %39[0-9A-Fa-f]:%x %39[0-9A-Fa-f]:%x %x %*s %*s %*s %*s %*s %lu",
                   loc, &porta_l, rem, &porta_r, &estado, &inode) != 6)
            continue;
        if (n == cap) {
            cap = cap ? cap * 2 : 64;
            *linhas = realloc(*linhas, cap * sizeof(linha_t));
        }
        linha_t *l = &(*linhas)[n++];
        memset(l, 0, sizeof *l);
        ler_endereco(loc, l->local, palavras);
        ler_endereco(rem, l->remoto, palavras);
        l->porta_local = porta_rede(porta_l);
        l->porta_remota = porta_rede(porta_r);
        l->estado = estado < sizeof estados / sizeof estados[0] ? estados[estado] : 0;
        l->inode = inode;
    }
    fclose(f);
    return n;
}

static void ler_donos(linha_t *linhas, int n)
{
    DIR *proc = opendir("/proc");
    struct dirent *p, *d;
    char caminho[300], alvo[64];
    if (!proc) return;
    while ((p = readdir(proc)) != NULL) {
        if (!isdigit((unsigned char)p->d_name[0])) continue;
        snprintf(caminho, sizeof caminho, "/proc/%s/fd", p->d_name);
        DIR *fds = opendir(caminho);
        if (!fds) continue;
        while ((d = readdir(fds)) != NULL) {
            unsigned long inode;
            snprintf(caminho, sizeof caminho, "/proc/%s/fd/%s", p->d_name, d->d_name);
            ssize_t t = readlink(caminho, alvo, sizeof alvo - 1);
            if (t <= 0) continue;
            alvo[t] = 0;
            if (sscanf(alvo, "socket:[%lu]", &inode) != 1) continue;
            for (int i = 0; i < n; i++)
                if (linhas[i].inode == inode && inode != 0) linhas[i].pid = (uint32_t)atoi(p->d_name);
        }
        closedir(fds);
    }
    closedir(proc);
}

uint32_t GetExtendedTcpTable(void *tabela, int32_t *tamanho, int32_t ordenar, int32_t versaoIP,
                             int32_t tipoTabela, uint32_t reservado)
{
    (void)ordenar; (void)reservado;
    if (tamanho == NULL || tipoTabela != 5 || (versaoIP != 2 && versaoIP != 23))
        return ERRO_PARAMETRO;
    int v4 = versaoIP == 2;
    linha_t *linhas;
    int n = ler_tabela(v4 ? "/proc/net/tcp" : "/proc/net/tcp6", v4 ? 1 : 4, &linhas);
    int32_t entrada = v4 ? 24 : 56, precisa = 4 + n * entrada;
    if (tabela == NULL || *tamanho < precisa) {
        *tamanho = precisa;
        free(linhas);
        return ERRO_BUFFER_CURTO;
    }
    ler_donos(linhas, n);
    unsigned char *sai = tabela;
    memcpy(sai, &n, 4);
    for (int i = 0; i < n; i++) {
        uint32_t *r = (uint32_t *)(sai + 4 + i * entrada);
        linha_t *l = &linhas[i];
        if (v4) {
            /* MIB_TCPROW_OWNER_PID: state, local address and port, remote address and port, PID. */
            uint32_t c[6] = { l->estado, l->local[0], l->porta_local, l->remoto[0], l->porta_remota, l->pid };
            memcpy(r, c, sizeof c);
        } else {
            /* MIB_TCP6ROW_OWNER_PID: local address, scope, port, remote address, scope, port, state, PID. */
            memcpy(r, l->local, 16); r[4] = 0; r[5] = l->porta_local;
            memcpy(r + 6, l->remoto, 16); r[10] = 0; r[11] = l->porta_remota;
            r[12] = l->estado; r[13] = l->pid;
        }
    }
    *tamanho = precisa;
    free(linhas);
    return 0;
}
