/* Stand-in for the script runtime's native ScriptRuntime.dll, which ScriptFx's MxClient and
 * MxValue call through DllImport. It is not the script engine: it keeps, per client id, a table
 * of attributes (value and data type, quality, timestamp, write status, bound reference) and
 * answers the 68 entry points from that table. A write completes at once (write status Ok);
 * nothing is read from or sent to a galaxy. Element indexes are 1-based, as MxValueEnumerator
 * reads them. Mapped by stubs/ScriptFx.dll.config; built by test.sh. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/time.h>

#if defined(__i386__)
#define STDCALL __attribute__((stdcall))
#else
#define STDCALL
#endif

typedef uint16_t wchar;  /* UTF-16, as CharSet.Unicode passes strings */
enum { NoData, Boolean, Integer, Float, Double, String, Time, ElapsedTime };

typedef struct Value {
  int type;
  double num;            /* Boolean, Integer, Float, Double */
  int64_t time;          /* Time (FILETIME) and ElapsedTime (100 ns ticks) */
  wchar *str;            /* String */
  int count;             /* > 0 for an array: elems[0] is element 1 */
  struct Value *elems;
} Value;

typedef struct Attr {
  int client, index;
  Value v;
  int quality, status;
  int64_t stamp;
  wchar *ref;
  struct Attr *next;
} Attr;

static Attr *table;

static Attr *attr(int client, int index) {
  Attr *a;
  for (a = table; a; a = a->next)
    if (a->client == client && a->index == index) return a;
  a = calloc(1, sizeof *a);
  a->client = client; a->index = index; a->next = table;
  return table = a;
}

static int64_t now(void) {
  struct timeval tv;
  gettimeofday(&tv, NULL);
  return (int64_t)tv.tv_sec * 10000000 + tv.tv_usec * 10 + 116444736000000000LL;
}

static int wlen(const wchar *s) { int n = 0; while (s && s[n]) n++; return n; }

static wchar *wdup(const wchar *s) {
  int n = wlen(s);
  wchar *d = malloc((n + 1) * sizeof *d);
  if (n) memcpy(d, s, n * sizeof *d);
  d[n] = 0;
  return d;
}

static void clear(Value *v) {
  int i;
  for (i = 0; i < v->count; i++) clear(&v->elems[i]);
  free(v->str); free(v->elems);
  memset(v, 0, sizeof *v);
}

static void copy(Value *d, const Value *s) {
  int i;
  Value t = *s;
  t.str = s->str ? wdup(s->str) : NULL;
  t.elems = s->count ? calloc(s->count, sizeof *t.elems) : NULL;
  for (i = 0; i < s->count; i++) copy(&t.elems[i], &s->elems[i]);
  clear(d);
  *d = t;
}

static void put(Value *v, int type, double num, int64_t time, const wchar *str) {
  clear(v);
  v->type = type; v->num = num; v->time = time;
  v->str = type == String ? wdup(str) : NULL;
}

/* Element e (1-based) of v, grown on demand; NULL when e is below 1 or past the end. */
static Value *elem(Value *v, int e, int grow) {
  if (e < 1 || (e > v->count && !grow)) return NULL;
  if (e > v->count) {
    v->elems = realloc(v->elems, e * sizeof *v->elems);
    memset(v->elems + v->count, 0, (e - v->count) * sizeof *v->elems);
    v->count = e;
  }
  return &v->elems[e - 1];
}

static double to_num(const Value *v) {
  char buf[64]; int i;
  if (v->type == String) {
    for (i = 0; i < 63 && v->str[i]; i++) buf[i] = (char)v->str[i];
    buf[i] = 0;
    return strtod(buf, NULL);
  }
  return v->type == Time || v->type == ElapsedTime ? (double)v->time : v->num;
}

static int64_t to_time(const Value *v) {
  return v->type == Time || v->type == ElapsedTime ? v->time : (int64_t)to_num(v);
}

/* BSTR: a 4-byte byte length before the text; the marshaller frees it. */
static wchar *to_bstr(const Value *v) {
  char buf[64]; int i, n;
  const wchar *s = v->type == String ? v->str : NULL;
  uint32_t *p;
  wchar *w;
  if (!s) {
    if (v->type == NoData) buf[0] = 0;
    else if (v->type == Boolean) strcpy(buf, v->num != 0 ? "true" : "false");
    else if (v->type == Time || v->type == ElapsedTime) sprintf(buf, "%lld", (long long)v->time);
    else sprintf(buf, "%.15g", v->num);
  }
  n = s ? wlen(s) : (int)strlen(buf);
  p = malloc(4 + (n + 1) * sizeof(wchar));
  *p = n * sizeof(wchar);
  w = (wchar *)(p + 1);
  for (i = 0; i < n; i++) w[i] = s ? s[i] : (wchar)buf[i];
  w[n] = 0;
  return w;
}

static const Value none;
static const Value *get(int c, int i) { return &attr(c, i)->v; }
static const Value *get_el(int c, int i, int e) {
  const Value *v = elem(&attr(c, i)->v, e, 0);
  return v ? v : &none;
}

/* ---- reads ---- */
int GetDataType(int c, int i) { return get(c, i)->type; }
int GetDataTypeElement(int c, int i, int e) { return get_el(c, i, e)->type; }
int GetBoolean(int c, int i) { return to_num(get(c, i)) != 0; }
double GetDouble(int c, int i) { return to_num(get(c, i)); }
wchar *GetString(int c, int i) { return to_bstr(get(c, i)); }
int64_t GetTime(int c, int i) { return to_time(get(c, i)); }
int64_t GetElapsedTime(int c, int i) { return to_time(get(c, i)); }
int GetBooleanElement(int c, int i, int e) { return to_num(get_el(c, i, e)) != 0; }
double GetDoubleElement(int c, int i, int e) { return to_num(get_el(c, i, e)); }
wchar *GetStringElement(int c, int i, int e) { return to_bstr(get_el(c, i, e)); }
int64_t GetTimeElement(int c, int i, int e) { return to_time(get_el(c, i, e)); }
int64_t GetElapsedTimeElement(int c, int i, int e) { return to_time(get_el(c, i, e)); }
int GetQuality(int c, int i) { return attr(c, i)->quality; }
void SetQuality(int c, int i, int q) { attr(c, i)->quality = q; }
int GetWriteStatus(int c, int i) { return attr(c, i)->status; }

/* ---- binding: the reference string is kept with the attribute ---- */
int BindTo(int c, int i, const wchar *ref) {
  Attr *a = attr(c, i);
  free(a->ref);
  a->ref = wdup(ref);
  return 0;
}
void Unbind(int c, int i) { Attr *a = attr(c, i); free(a->ref); a->ref = NULL; }

/* ---- scalar writes: value, quality and timestamp (now unless given) ---- */
static void write(int c, int i, int type, double num, int64_t time, const wchar *str, int64_t stamp, int q) {
  Attr *a = attr(c, i);
  put(&a->v, type, num, time, str);
  a->quality = q; a->stamp = stamp; a->status = 0;
}
void SetDouble(int c, int i, double v, int q) { write(c, i, Double, v, 0, NULL, now(), q); }
void SetInteger(int c, int i, int v, int q) { write(c, i, Integer, v, 0, NULL, now(), q); }
void SetBoolean(int c, int i, int v, int q) { write(c, i, Boolean, v != 0, 0, NULL, now(), q); }
void SetString(int c, int i, const wchar *v, int q) { write(c, i, String, 0, 0, v, now(), q); }
void SetTime(int c, int i, int64_t v, int q) { write(c, i, Time, 0, v, NULL, now(), q); }
void SetElapsedTime(int c, int i, int64_t v, int q) { write(c, i, ElapsedTime, 0, v, NULL, now(), q); }
void SetDoubleVT(int c, int i, double v, int64_t t, int q) { write(c, i, Double, v, 0, NULL, t, q); }
void SetIntegerVT(int c, int i, int v, int64_t t, int q) { write(c, i, Integer, v, 0, NULL, t, q); }
void SetBooleanVT(int c, int i, int v, int64_t t, int q) { write(c, i, Boolean, v != 0, 0, NULL, t, q); }
void SetStringVT(int c, int i, const wchar *v, int64_t t, int q) { write(c, i, String, 0, 0, v, t, q); }
void SetTimeVT(int c, int i, int64_t v, int64_t t, int q) { write(c, i, Time, 0, v, NULL, t, q); }
void SetElapsedTimeVT(int c, int i, int64_t v, int64_t t, int q) { write(c, i, ElapsedTime, 0, v, NULL, t, q); }

/* Copies the source attribute's value and quality into the destination. */
static void copy_attr(int c, int dst, int src, int64_t stamp) {
  Attr *d = attr(c, dst), *s = attr(c, src);
  copy(&d->v, &s->v);
  d->quality = s->quality; d->stamp = stamp; d->status = 0;
}
void SetAttribute(int c, int dst, int src) { copy_attr(c, dst, src, attr(c, src)->stamp); }
void SetAttributeVT(int c, int dst, int src, int64_t t) { copy_attr(c, dst, src, t); }

/* ---- array writes: the attribute becomes an array of count elements ---- */
#define SET_ARRAY(name, ctype, TYPE, NUM, TIME, STR)                                   \
  static void name##_at(int c, int i, const ctype *a, int n, int64_t t, int q) {       \
    Attr *at = attr(c, i); int k;                                                      \
    clear(&at->v);                                                                     \
    at->v.type = TYPE;                                                                  \
    for (k = 0; k < n; k++) put(elem(&at->v, k + 1, 1), TYPE, NUM, TIME, STR);         \
    at->quality = q; at->stamp = t; at->status = 0;                                    \
  }                                                                                    \
  void name(int c, int i, const ctype *a, int n, int q) { name##_at(c, i, a, n, now(), q); } \
  void name##VT(int c, int i, const ctype *a, int n, int64_t t, int q) { name##_at(c, i, a, n, t, q); }
SET_ARRAY(SetIntArray, int32_t, Integer, a[k], 0, NULL)
SET_ARRAY(SetFloatArray, float, Float, a[k], 0, NULL)
SET_ARRAY(SetDoubleArray, double, Double, a[k], 0, NULL)
SET_ARRAY(SetBooleanArray, int32_t, Boolean, a[k] != 0, 0, NULL)
SET_ARRAY(SetStringArray, wchar *, String, 0, 0, a[k])
SET_ARRAY(SetTimeArray, int64_t, Time, 0, a[k], NULL)
SET_ARRAY(SetElapsedTimeArray, int64_t, ElapsedTime, 0, a[k], NULL)

/* ---- element writes ---- */
static void write_el(int c, int i, int e, int type, double num, int64_t time, const wchar *str) {
  Value *v = elem(&attr(c, i)->v, e, 1);
  if (v) put(v, type, num, time, str);
}
void SetElementDouble(int c, int i, int e, double v) { write_el(c, i, e, Double, v, 0, NULL); }
void SetElementInteger(int c, int i, int e, int v) { write_el(c, i, e, Integer, v, 0, NULL); }
void SetElementBoolean(int c, int i, int e, int v) { write_el(c, i, e, Boolean, v != 0, 0, NULL); }
void SetElementString(int c, int i, int e, const wchar *v) { write_el(c, i, e, String, 0, 0, v); }
void SetElementTime(int c, int i, int e, int64_t v) { write_el(c, i, e, Time, 0, v, NULL); }
void SetElementElapsedTime(int c, int i, int e, int64_t v) { write_el(c, i, e, ElapsedTime, 0, v, NULL); }
void SetElementAttribute(int c, int i, int e, int src) {
  Value *v = elem(&attr(c, i)->v, e, 1);
  if (v) copy(v, &attr(c, src)->v);
}

/* ---- whole arrays as SAFEARRAY (one dimension, lower bound 0, vartype before the header) ---- */
typedef struct { uint16_t cDims, fFeatures; uint32_t cbElements, cLocks; void *pvData; uint32_t cElements; int32_t lLbound; } SafeArray;
static SafeArray *safearray(const Value *v, uint16_t vt, uint32_t size) {
  char *p = calloc(1, 16 + sizeof(SafeArray));
  SafeArray *sa = (SafeArray *)(p + 16);
  int k;
  *(uint32_t *)(p + 12) = vt;
  sa->cDims = 1; sa->fFeatures = 0x80; sa->cbElements = size; sa->cElements = v->count;
  sa->pvData = calloc(v->count ? v->count : 1, size);
  for (k = 0; k < v->count; k++) {
    const Value *e = &v->elems[k];
    char *d = (char *)sa->pvData + k * size;
    switch (vt) {
      case 3: *(int32_t *)d = (int32_t)to_num(e); break;
      case 4: *(float *)d = (float)to_num(e); break;
      case 5: *(double *)d = to_num(e); break;
      case 11: *(int16_t *)d = to_num(e) != 0 ? -1 : 0; break;
      case 8: *(wchar **)d = to_bstr(e); break;
      default: *(int64_t *)d = to_time(e); break;
    }
  }
  return sa;
}
SafeArray *GetIntArray(int c, int i) { return safearray(get(c, i), 3, 4); }
SafeArray *GetFloatArray(int c, int i) { return safearray(get(c, i), 4, 4); }
SafeArray *GetDoubleArray(int c, int i) { return safearray(get(c, i), 5, 8); }
SafeArray *GetBooleanArray(int c, int i) { return safearray(get(c, i), 11, 2); }
SafeArray *GetStringArray(int c, int i) { return safearray(get(c, i), 8, sizeof(wchar *)); }
SafeArray *GetTimeArray(int c, int i) { return safearray(get(c, i), 20, 8); }
SafeArray *GetElapsedTimeArray(int c, int i) { return safearray(get(c, i), 20, 8); }

/* ---- MxValue: a reference-counted COM-style snapshot of an attribute or element ---- */
typedef struct Obj { void **vtbl; int refs; Value v; } Obj;
static long STDCALL obj_qi(Obj *o, const void *iid, void **out) { *out = o; o->refs++; return 0; }
static unsigned long STDCALL obj_addref(Obj *o) { return ++o->refs; }
static unsigned long STDCALL obj_release(Obj *o) {
  int r = --o->refs;
  if (r == 0) { clear(&o->v); free(o); }
  return r;
}
static void *obj_vtbl[] = { (void *)obj_qi, (void *)obj_addref, (void *)obj_release };
static Obj *wrap(const Value *v) {
  Obj *o = calloc(1, sizeof *o);
  o->vtbl = obj_vtbl; o->refs = 1;
  copy(&o->v, v);
  return o;
}
Obj *GetAttribute(int c, int i) { return wrap(get(c, i)); }
Obj *STDCALL GetArrayElement(Obj *o, int e) { const Value *v = elem(&o->v, e, 0); return wrap(v ? v : &none); }
int STDCALL GetArraySize(Obj *o) { return o->v.count; }
int STDCALL GetMxValueDataType(Obj *o) { return o->v.type; }
int STDCALL MxValueToBoolean(Obj *o) { return to_num(&o->v) != 0; }
double STDCALL MxValueToDouble(Obj *o) { return to_num(&o->v); }
wchar *STDCALL MxValueToString(Obj *o) { return to_bstr(&o->v); }
int64_t STDCALL MxValueToTime(Obj *o) { return to_time(&o->v); }
int64_t STDCALL MxValueToElapsedTime(Obj *o) { return to_time(&o->v); }
