/*
 * Stand-in for the tag server behind the native CAL client library (wwclintf.dll), together
 * with the few other Windows entry points the "intouch:" data provider calls: IntSpt.dll
 * RDBIsIOTag, ItAppPath.dll wwGetProfileString and kernel32 GetCurrentThreadId. It keeps one
 * tag table for every node, application and topic. Mapped in by <dllmap> entries; the ts*
 * functions let a test or a host change the table as the server's own clients would.
 *
 * As the client library does, every callback reaches a connection on the thread that opened it,
 * from that thread's message loop: events are queued here and tsDeliver, which a Windows Forms
 * timer of that thread calls (TagServer.StartDelivery), hands them on. Rules the data provider
 * expects: CAL_CONNECT comes after wwCliConnect has returned; an advise sends the current value;
 * a poke stores the value, sends the write result, then the change to every advised item of that
 * tag; a disconnect the client asked for sends nothing, and drops what was still queued for it.
 * A string value travels as a 32-bit address, so it is passed in memory below 2 GB.
 */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/mman.h>
#include <sys/syscall.h>
#include <time.h>
#include <unistd.h>

enum { CAL_DISCONNECT = 1, CAL_CONNECT = 2, CAL_DATACHANGE = 3, CAL_NAKADVISE = 5,
       CAL_SETDATARESULT = 8, CAL_SETDATAERROR = 9, CAL_REQUESTOK = 10 };
enum { PT_DISCRETE = 1, PT_INTEGER = 2, PT_REAL = 3, PT_STRING = 4 };
enum { NAME = 64, TEXT = 256, MAX_TAGS = 256, MAX_CONNS = 64, MAX_ITEMS = 1024 };

typedef void (*CallBackProc)(int hConn, int lEvent, void *pEvtData, void *pAppData);

typedef struct {            /* layout of the provider's DataInfo */
    short ptType;
    int value;              /* discrete, integer, float bits or string address */
    int hItem;
    uint32_t ftLow, ftHigh;
    short wQuality;
} DataInfo;

typedef struct { int ItemHandle; } AckNakInfo;

typedef struct { char name[NAME]; int type, kind; char text[TEXT]; short quality; uint64_t filetime; } Tag;
typedef struct { int used, handle, thread; char node[NAME], app[NAME], topic[NAME]; CallBackProc cb; void *appData; } Conn;
typedef struct { int used, hConn, hItem, advised; char name[NAME]; } Item;

/* A callback waiting for its connection's thread; a string value waits in text. */
typedef struct Event { struct Event *next; int hConn, event, thread; CallBackProc cb; void *appData;
                       DataInfo data; AckNakInfo ack; char text[TEXT]; } Event;

static Tag tags[MAX_TAGS];
static Conn conns[MAX_CONNS];
static Item items[MAX_ITEMS];
static char *lowText;
static int nextHandle = 1;   /* never reused, so a closed handle reaches no new connection */
static Event *queue;
static pthread_mutex_t queueLock = PTHREAD_MUTEX_INITIALIZER;

static void copy(char *to, const char *from, size_t size)
{
    snprintf(to, size, "%s", from ? from : "");
}

static uint64_t filetime_now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_REALTIME, &ts);
    return ((uint64_t)ts.tv_sec + 11644473600ULL) * 10000000ULL + (uint64_t)ts.tv_nsec / 100;
}

static Tag *find_tag(const char *name)
{
    for (int i = 0; i < MAX_TAGS; i++)
        if (tags[i].name[0] && strcasecmp(tags[i].name, name) == 0)
            return &tags[i];
    return NULL;
}

static Conn *conn(int hConn)
{
    for (int i = 0; i < MAX_CONNS; i++)
        if (conns[i].used && conns[i].handle == hConn)
            return &conns[i];
    return NULL;
}

static Item *find_item(int hConn, int hItem)
{
    for (int i = 0; i < MAX_ITEMS; i++)
        if (items[i].used && items[i].hConn == hConn && items[i].hItem == hItem)
            return &items[i];
    return NULL;
}

static char *low_text(void)
{
    if (!lowText) {
#if defined(__x86_64__)
        lowText = mmap(NULL, TEXT, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_32BIT, -1, 0);
#elif UINTPTR_MAX > 0xFFFFFFFFu
        lowText = mmap((void *)0x10000000, TEXT, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
#else
        lowText = malloc(TEXT);
#endif
    }
    return lowText;
}

/* Queues the event for the thread that opened the connection; returns it to fill in its data. */
static Event *post(Conn *c, int event)
{
    Event *e = calloc(1, sizeof *e), **last;
    e->hConn = c->handle;
    e->event = event;
    e->thread = c->thread;
    e->cb = c->cb;
    e->appData = c->appData;
    pthread_mutex_lock(&queueLock);
    for (last = &queue; *last; last = &(*last)->next)
        ;
    *last = e;
    pthread_mutex_unlock(&queueLock);
    return e;
}

static void ack(Conn *c, int hConn, int event, int hItem)
{
    post(c, event)->ack.ItemHandle = hItem;
}

static void send_value(Item *it, Tag *t)
{
    Event *e = post(conn(it->hConn), CAL_DATACHANGE);
    DataInfo d = { 0 };
    d.ptType = (short)t->type;
    d.hItem = it->hItem;
    d.ftLow = (uint32_t)t->filetime;
    d.ftHigh = (uint32_t)(t->filetime >> 32);
    d.wQuality = t->quality;
    if (t->type == PT_REAL) {
        float f = strtof(t->text, NULL);
        memcpy(&d.value, &f, sizeof f);
    } else if (t->type == PT_STRING) {
        copy(e->text, t->text, TEXT);
    } else {
        d.value = (int)strtol(t->text, NULL, 10);
    }
    e->data = d;
}

static void send_change(Tag *t)
{
    for (int i = 0; i < MAX_ITEMS; i++)
        if (items[i].used && items[i].advised && strcasecmp(items[i].name, t->name) == 0)
            send_value(&items[i], t);
}

static void drop_items(int hConn)
{
    for (int i = 0; i < MAX_ITEMS; i++)
        if (items[i].hConn == hConn)
            items[i].used = 0;
}

/* ---- wwclintf.dll ---- */

int GetCurrentThreadId(void);

int wwCliConnect(int type, const char *node, const char *app, const char *topic, void *appData, CallBackProc cb)
{
    for (int i = 0; i < MAX_CONNS; i++) {
        if (!conns[i].used) {
            Conn *c = &conns[i];
            c->used = 1;
            copy(c->node, node, NAME);
            copy(c->app, app, NAME);
            copy(c->topic, topic, NAME);
            c->cb = cb;
            c->appData = appData;
            c->handle = nextHandle++;
            c->thread = GetCurrentThreadId();
            post(c, CAL_CONNECT);
            return c->handle;
        }
    }
    return 0;
}

int wwCliDisconnect(int hConn)
{
    Conn *c = conn(hConn);
    pthread_mutex_lock(&queueLock);
    for (Event **e = &queue, *gone; *e; )
        if ((*e)->hConn == hConn) {
            gone = *e;
            *e = gone->next;
            free(gone);
        } else
            e = &(*e)->next;
    pthread_mutex_unlock(&queueLock);
    if (!c)
        return 0;
    c->used = 0;
    drop_items(hConn);
    return 1;
}

int wwCliRegister(int hConn, const char *name, int hItem)
{
    if (!conn(hConn))
        return 0;
    Item *it = find_item(hConn, hItem);
    for (int i = 0; !it && i < MAX_ITEMS; i++)
        if (!items[i].used)
            it = &items[i];
    if (!it)
        return 0;
    it->used = 1;
    it->hConn = hConn;
    it->hItem = hItem;
    it->advised = 0;
    copy(it->name, name, NAME);
    return 1;
}

int wwCliUnregister(int hConn, int hItem)
{
    Item *it = find_item(hConn, hItem);
    if (it)
        it->used = 0;
    return it != NULL;
}

int wwCliAdvise(int hConn, int hItem)
{
    Item *it = find_item(hConn, hItem);
    if (!it)
        return 0;
    Tag *t = find_tag(it->name);
    if (!t) {
        ack(conn(hConn), hConn, CAL_NAKADVISE, hItem);
        return 0;
    }
    it->advised = 1;
    send_value(it, t);
    return 1;
}

int wwCliAdviseEx(int hConn, const char *name, int hItem)
{
    return wwCliRegister(hConn, name, hItem) && wwCliAdvise(hConn, hItem);
}

int wwCliUnAdvise(int hConn, int hItem)
{
    Item *it = find_item(hConn, hItem);
    if (it)
        it->advised = 0;
    return it != NULL;
}

int wwCliUnAdviseEx(int hConn, int hItem)
{
    return wwCliUnAdvise(hConn, hItem);
}

/*
 * Called as (h, item, type, pointer) for discrete, integer and string values and as
 * (h, item, type, float) for reals. The float is the first floating-point argument, so it
 * arrives in `real` wherever floats travel in their own registers (x86-64, Arm64, Arm hard-float);
 * on 32-bit x86 and soft-float Arm the float's bits are in `value`.
 */
int wwCliPoke(int hConn, int hItem, int type, intptr_t value, float real)
{
    Conn *c = conn(hConn);
    Item *it = find_item(hConn, hItem);
    Tag *t = it ? find_tag(it->name) : NULL;
    char text[TEXT];
    if (!c)
        return 0;
    if (!t) {
        ack(c, hConn, CAL_SETDATAERROR, hItem);
        return 0;
    }
#if defined(__i386__) || (defined(__arm__) && !defined(__ARM_PCS_VFP))
    if (type == PT_REAL)
        memcpy(&real, &value, sizeof real);
#endif
    if (type == PT_STRING)
        copy(text, (const char *)value, TEXT);
    else if (type == PT_REAL)
        snprintf(text, TEXT, "%.9g", real);
    else
        snprintf(text, TEXT, "%ld", (long)value);
    if (t->type == PT_INTEGER || t->type == PT_DISCRETE)
        snprintf(t->text, TEXT, "%ld", t->type == PT_DISCRETE ? (strtod(text, NULL) != 0) : (long)strtod(text, NULL));
    else
        copy(t->text, text, TEXT);
    t->filetime = filetime_now();
    ack(c, hConn, CAL_SETDATARESULT, hItem);
    send_change(t);
    return 1;
}

int wwCliRequest(int hConn, int hItem)
{
    Item *it = find_item(hConn, hItem);
    Tag *t = it ? find_tag(it->name) : NULL;
    if (!t)
        return 0;
    send_value(it, t);
    ack(conn(hConn), hConn, CAL_REQUESTOK, hItem);
    return 1;
}

/* ---- IntSpt.dll, ItAppPath.dll, kernel32 ---- */

/* The tag's kind: 0 memory, 1 I/O, 2 indirect memory, 3 indirect I/O (unknown tags: memory). */
int RDBIsIOTag(const char *name)
{
    Tag *t = find_tag(name);
    return t ? t->kind : 0;
}

/* A profile entry of the application-path library, read from the variable <AppName>_<KeyName>. */
int wwGetProfileString(const char *app, const char *key, const char *def, char *out, int size)
{
    char var[2 * NAME];
    snprintf(var, sizeof var, "%s_%s", app, key);
    const char *value = getenv(var);
    copy(out, value ? value : def, (size_t)size);
    return (int)strlen(out);
}

int GetCurrentThreadId(void)
{
    return (int)syscall(SYS_gettid);
}

/* ---- the server's side ---- */

/* Creates or changes a tag; value is its text form; the change goes to every advised item. */
int tsSetTag(const char *name, int type, int kind, const char *value, short quality)
{
    Tag *t = find_tag(name);
    for (int i = 0; !t && i < MAX_TAGS; i++)
        if (!tags[i].name[0])
            t = &tags[i];
    if (!t)
        return 0;
    copy(t->name, name, NAME);
    t->type = type;
    t->kind = kind;
    copy(t->text, value, TEXT);
    t->quality = quality;
    t->filetime = filetime_now();
    send_change(t);
    return 1;
}

/* The tag's value as text into out; returns its type, 0 for an unknown tag. */
int tsGetTag(const char *name, char *out, int size)
{
    Tag *t = find_tag(name);
    copy(out, t ? t->text : "", (size_t)size);
    return t ? t->type : 0;
}

/* Open connections to node/app/topic; a NULL argument matches any. */
int tsConnections(const char *node, const char *app, const char *topic)
{
    int n = 0;
    for (int i = 0; i < MAX_CONNS; i++)
        if (conns[i].used && (!node || !strcasecmp(node, conns[i].node)) && (!app || !strcasecmp(app, conns[i].app))
            && (!topic || !strcasecmp(topic, conns[i].topic)))
            n++;
    return n;
}

/* The server goes away: every connection is closed and told so. */
void tsDropConnections(void)
{
    for (int i = 0; i < MAX_CONNS; i++) {
        if (conns[i].used) {
            conns[i].used = 0;
            drop_items(conns[i].handle);
            post(&conns[i], CAL_DISCONNECT);
        }
    }
}

/* The calling thread's message loop: hands on, in order, the events queued for the connections
   this thread opened, including those that the callbacks queue; returns how many. */
int tsDeliver(void)
{
    int thread = GetCurrentThreadId(), n = 0;
    for (;;) {
        Event *e, **at;
        pthread_mutex_lock(&queueLock);
        for (at = &queue; *at && (*at)->thread != thread; at = &(*at)->next)
            ;
        e = *at;
        if (e)
            *at = e->next;
        pthread_mutex_unlock(&queueLock);
        if (!e)
            return n;
        if (e->event == CAL_DATACHANGE && e->data.ptType == PT_STRING) {
            copy(low_text(), e->text, TEXT);
            e->data.value = (int)(intptr_t)lowText;
        }
        e->cb(e->hConn, e->event, e->event == CAL_DATACHANGE ? (void *)&e->data
              : e->event == CAL_CONNECT || e->event == CAL_DISCONNECT ? NULL : (void *)&e->ack, e->appData);
        free(e);
        n++;
    }
}
