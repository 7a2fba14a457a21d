/*
 * Stands in for the Windows DNS API (Dnsapi.dll) that IMService's XMPP server lookup imports:
 * DnsQuery_W for SRV records and DnsRecordListFree. Built with the machine's C compiler into
 * libDnsapi.so, where Mono finds it for the DllImport as written. The records come from the file
 * named by IMSERVICE_SRV_RECORDS when it is set (one record a line:
 * "name priority weight port target", like a hosts file for SRV), else from the system's
 * resolver. The records are laid out as IMService's NativeMethods.DNS_RECORD_SRV reads them.
 */
#include <arpa/nameser.h>
#include <netinet/in.h>
#include <resolv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stddef.h>

#define DNS_TYPE_SRV 33
#define DNS_ERROR_RCODE_NAME_ERROR 9003
#define ERROR_INVALID_PARAMETER 87

typedef struct record {
    struct record *next;
    uint16_t *name;
    int16_t type;
    int16_t dataLength;
    int32_t flags;
    int32_t ttl;
    int32_t reserved;
    uint16_t *nameTarget;
    int16_t priority;
    int16_t weight;
    int16_t port;
    int16_t pad;
} record;

static uint16_t *to_utf16(const char *s)
{
    size_t n = strlen(s);
    uint16_t *w = calloc(n + 1, sizeof(uint16_t));
    for (size_t i = 0; i < n; i++)
        w[i] = (unsigned char)s[i];
    return w;
}

static void add(record **head, record **tail, const char *name, int priority, int weight, int port, const char *target, int ttl)
{
    record *r = calloc(1, sizeof(record));
    r->name = to_utf16(name);
    r->type = DNS_TYPE_SRV;
    r->dataLength = (int16_t)(sizeof(record) - offsetof(record, nameTarget));
    r->ttl = ttl;
    r->nameTarget = to_utf16(target);
    r->priority = (int16_t)priority;
    r->weight = (int16_t)weight;
    r->port = (int16_t)port;
    if (*tail) (*tail)->next = r; else *head = r;
    *tail = r;
}

static void from_file(const char *path, const char *name, record **head, record **tail)
{
    FILE *f = fopen(path, "r");
    char line[1024], rname[256], target[256];
    int priority, weight, port;
    if (!f) return;
    while (fgets(line, sizeof line, f))
        if (sscanf(line, "%255s %d %d %d %255s", rname, &priority, &weight, &port, target) == 5 && strcasecmp(rname, name) == 0)
            add(head, tail, rname, priority, weight, port, target, 0);
    fclose(f);
}

static void from_resolver(const char *name, record **head, record **tail)
{
    unsigned char answer[NS_PACKETSZ * 4];
    int len = res_query(name, ns_c_in, ns_t_srv, answer, sizeof answer);
    ns_msg msg;
    if (len < 0 || ns_initparse(answer, len, &msg) < 0) return;
    for (int i = 0; i < ns_msg_count(msg, ns_s_an); i++) {
        ns_rr rr;
        char target[NS_MAXDNAME];
        if (ns_parserr(&msg, ns_s_an, i, &rr) < 0 || ns_rr_type(rr) != ns_t_srv || ns_rr_rdlen(rr) < 7) continue;
        const unsigned char *rd = ns_rr_rdata(rr);
        if (dn_expand(ns_msg_base(msg), ns_msg_end(msg), rd + 6, target, sizeof target) < 0) continue;
        add(head, tail, ns_rr_name(rr), ns_get16(rd), ns_get16(rd + 2), ns_get16(rd + 4), target, (int)ns_rr_ttl(rr));
    }
}

intptr_t DnsQuery_W(const uint16_t *wname, int16_t type, int32_t options, void *extra, record **results, void *reserved)
{
    char name[NS_MAXDNAME];
    size_t i;
    record *head = NULL, *tail = NULL;
    const char *file = getenv("IMSERVICE_SRV_RECORDS");
    (void)options; (void)extra; (void)reserved;
    if (!wname || !results || type != DNS_TYPE_SRV) return ERROR_INVALID_PARAMETER;
    for (i = 0; wname[i] && i < sizeof name - 1; i++)
        name[i] = wname[i] < 128 ? (char)wname[i] : '?';
    name[i] = 0;
    if (file && *file) from_file(file, name, &head, &tail);
    else from_resolver(name, &head, &tail);
    *results = head;
    return head ? 0 : DNS_ERROR_RCODE_NAME_ERROR;
}

void DnsRecordListFree(record *list, int32_t freeType)
{
    (void)freeType;
    while (list) {
        record *next = list->next;
        free(list->name);
        free(list->nameTarget);
        free(list);
        list = next;
    }
}
