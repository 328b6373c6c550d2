/*
 * Stand-in for the native PDF engine and PDF printer driver that CDIntfDll loads at run time.
 * It exports every name that CDIntfDll.Init binds, built under the default name for CDIntf's
 * version (cdintf600_64.dll). It renders nothing: a document is pages of text lines, Info strings
 * and records of what else the calls add, written as a small plain PDF and read back.
 * Settings (environment): CDINTF_PRINTERS names the installed printers, separated by ';';
 * CDINTF_MAIL_DIR is the folder that SendMail writes its messages to.
 * EnablePrinter and SetLicenseKey are licence checks: this stand-in always refuses them.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <netdb.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <unistd.h>
#include <X11/Xlib.h>
#include <jpeglib.h>
#include <tiffio.h>
#include <zlib.h>

typedef uint16_t wchar16;

/* ---------------------------------------------------------------- errors and strings */

static char last_error[1024];

static int fail(int result, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    vsnprintf(last_error, sizeof last_error, format, args);
    va_end(args);
    return result;
}

void GetLastErrorMsg(char *buffer, int size)
{
    if (buffer != NULL && size > 0)
        snprintf(buffer, (size_t)size, "%s", last_error);
}

static char *text_copy(const char *s)
{
    return strdup(s != NULL ? s : "");
}

/* UTF-16 to UTF-8, in a ring of buffers that each call's arguments fit in. */
static const char *U(const wchar16 *s)
{
    static char *ring[32];
    static int next;
    size_t n = 0;
    while (s != NULL && s[n])
        n++;
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | c >> 6); *p++ = (char)(0x80 | (c & 63)); }
        else if (c < 0x10000) { *p++ = (char)(0xE0 | c >> 12); *p++ = (char)(0x80 | (c >> 6 & 63)); *p++ = (char)(0x80 | (c & 63)); }
        else { *p++ = (char)(0xF0 | c >> 18); *p++ = (char)(0x80 | (c >> 12 & 63)); *p++ = (char)(0x80 | (c >> 6 & 63)); *p++ = (char)(0x80 | (c & 63)); }
    }
    *p = 0;
    free(ring[next]);
    ring[next] = out;
    next = (next + 1) % 32;
    return out;
}

/* Next code point of a UTF-8 string. */
static uint32_t next_char(const char **s)
{
    const unsigned char *p = (const unsigned char *)*s;
    uint32_t c = *p++;
    int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
    if (more)
        c &= 0x3F >> more;
    while (more-- && (*p & 0xC0) == 0x80)
        c = c << 6 | (*p++ & 63);
    *s = (const char *)p;
    return c;
}

/* UTF-8 into a UTF-16 buffer of size characters; gives back the characters written. */
static int put16(wchar16 *buffer, int size, const char *s)
{
    int n = 0;
    if (buffer == NULL || size <= 0)
        return 0;
    while (*s && n < size - 1) {
        uint32_t c = next_char(&s);
        if (c >= 0x10000) {
            if (n + 2 > size - 1)
                break;
            buffer[n++] = (wchar16)(0xD800 + ((c - 0x10000) >> 10));
            buffer[n++] = (wchar16)(0xDC00 + ((c - 0x10000) & 0x3FF));
        } else
            buffer[n++] = (wchar16)c;
    }
    buffer[n] = 0;
    return n;
}

static int exists(const char *path)
{
    struct stat st;
    return path != NULL && *path && stat(path, &st) == 0;
}

static int is_folder(const char *path)
{
    struct stat st;
    return path != NULL && stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

static char *read_file(const char *path, size_t *length)
{
    FILE *f = fopen(path, "rb");
    if (f == NULL)
        return NULL;
    size_t size = 0, cap = 65536;
    char *data = malloc(cap + 1);
    size_t got;
    while ((got = fread(data + size, 1, cap - size, f)) > 0) {
        size += got;
        if (size == cap)
            data = realloc(data, (cap *= 2) + 1);
    }
    fclose(f);
    data[size] = 0;
    *length = size;
    return data;
}

/* path with n put before its extension: out.html, 2 -> out2.html */
static char *numbered(const char *path, int n)
{
    const char *dot = strrchr(path, '.'), *slash = strrchr(path, '/');
    char *out;
    if (dot == NULL || (slash != NULL && dot < slash))
        dot = path + strlen(path);
    if (asprintf(&out, "%.*s%d%s", (int)(dot - path), path, n, dot) < 0)
        return NULL;
    return out;
}

/* ---------------------------------------------------------------- documents */

#define PAGE_WIDTH 612
#define PAGE_HEIGHT 792
#define MARGIN 72
#define FONT_SIZE 10
#define LEADING 12
#define GLYPH_WIDTH 6 /* Courier: 600/1000 of the font size */
#define LINES_PER_PAGE 54
#define STRINGS 6

typedef struct { char **lines; int count; } page_t;

/* What a plain PDF of this kind has no simple place for: kind, page (0: the document), numbers, strings. */
typedef struct { char kind[16]; int page; int v[8]; char *s[STRINGS]; } record_t;

typedef struct doc {
    page_t *pages;
    int npages;
    char *info[5];
    record_t *records;
    int nrecords;
    char **fonts;
    int nfonts;
    unsigned print_options;
    char *path;
    struct doc *next;
} doc_t;

static const char *info_keys[5] = { "Title", "Subject", "Creator", "Author", "Keywords" };
static const char *standard_fonts[14] = {
    "Times-Roman", "Times-Bold", "Times-Italic", "Times-BoldItalic", "Helvetica", "Helvetica-Bold",
    "Helvetica-Oblique", "Helvetica-BoldOblique", "Courier", "Courier-Bold", "Courier-Oblique",
    "Courier-BoldOblique", "Symbol", "ZapfDingbats" };

static doc_t *doc_new(void)
{
    doc_t *d = calloc(1, sizeof *d);
    for (int i = 0; i < 5; i++)
        d->info[i] = text_copy("");
    return d;
}

static void add_line(page_t *page, const char *text, size_t length)
{
    page->lines = realloc(page->lines, (page->count + 1) * sizeof(char *));
    page->lines[page->count++] = strndup(text, length);
}

static page_t *add_page(doc_t *d)
{
    d->pages = realloc(d->pages, (d->npages + 1) * sizeof(page_t));
    memset(&d->pages[d->npages], 0, sizeof(page_t));
    return &d->pages[d->npages++];
}

static void copy_lines(page_t *to, const page_t *from)
{
    for (int i = 0; i < from->count; i++)
        add_line(to, from->lines[i], strlen(from->lines[i]));
}

static void add_font(doc_t *d, const char *name)
{
    for (int i = 0; i < d->nfonts; i++)
        if (strcmp(d->fonts[i], name) == 0)
            return;
    d->fonts = realloc(d->fonts, (d->nfonts + 1) * sizeof(char *));
    d->fonts[d->nfonts++] = text_copy(name);
}

static record_t *add_record(doc_t *d, const char *kind, int page)
{
    d->records = realloc(d->records, (d->nrecords + 1) * sizeof(record_t));
    record_t *r = memset(&d->records[d->nrecords++], 0, sizeof(record_t));
    snprintf(r->kind, sizeof r->kind, "%s", kind);
    r->page = page;
    for (int i = 0; i < STRINGS; i++)
        r->s[i] = text_copy("");
    return r;
}

static void set_string(record_t *r, int i, const char *s)
{
    free(r->s[i]);
    r->s[i] = text_copy(s);
}

static record_t *find_record(doc_t *d, const char *kind)
{
    for (int i = 0; i < d->nrecords; i++)
        if (strcmp(d->records[i].kind, kind) == 0)
            return &d->records[i];
    return NULL;
}

/* The one record of a kind that a document holds once (encryption, auto-print…). */
static record_t *single_record(doc_t *d, const char *kind)
{
    record_t *r = find_record(d, kind);
    return r != NULL ? r : add_record(d, kind, 0);
}

static int count_records(doc_t *d, const char *kind)
{
    int n = 0;
    for (int i = 0; i < d->nrecords; i++)
        n += strcmp(d->records[i].kind, kind) == 0;
    return n;
}

static void remove_records(doc_t *d, const char *kind)
{
    int kept = 0;
    for (int i = 0; i < d->nrecords; i++) {
        if (strcmp(d->records[i].kind, kind) == 0)
            for (int j = 0; j < STRINGS; j++)
                free(d->records[i].s[j]);
        else
            d->records[kept++] = d->records[i];
    }
    d->nrecords = kept;
}

static void copy_record(doc_t *d, const record_t *r, int page)
{
    record_t *copy = add_record(d, r->kind, page);
    memcpy(copy->v, r->v, sizeof r->v);
    for (int i = 0; i < STRINGS; i++)
        set_string(copy, i, r->s[i]);
}

static void doc_free(doc_t *d)
{
    for (int i = 0; i < d->npages; i++) {
        for (int j = 0; j < d->pages[i].count; j++)
            free(d->pages[i].lines[j]);
        free(d->pages[i].lines);
    }
    free(d->pages);
    for (int i = 0; i < 5; i++)
        free(d->info[i]);
    for (int i = 0; i < d->nrecords; i++)
        for (int j = 0; j < STRINGS; j++)
            free(d->records[i].s[j]);
    free(d->records);
    for (int i = 0; i < d->nfonts; i++)
        free(d->fonts[i]);
    free(d->fonts);
    free(d->path);
    free(d);
}

/* A PDF literal string; other bytes than ASCII go as octal escapes. */
static void put_pdf_string(FILE *f, const char *s)
{
    fputc('(', f);
    for (const unsigned char *p = (const unsigned char *)s; *p; p++) {
        if (*p == '(' || *p == ')' || *p == '\\')
            fprintf(f, "\\%c", *p);
        else if (*p < 32 || *p > 126)
            fprintf(f, "\\%03o", *p);
        else
            fputc(*p, f);
    }
    fputc(')', f);
}

/* A record string: '=' then the text, with spaces, '%' and control bytes as %XX. */
static void put_record_string(FILE *f, const char *s)
{
    fputc(' ', f);
    fputc('=', f);
    for (const unsigned char *p = (const unsigned char *)s; *p; p++) {
        if (*p <= ' ' || *p == '%' || *p == 127)
            fprintf(f, "%%%02X", *p);
        else
            fputc(*p, f);
    }
}

/* Writes the document as a small PDF: records as comment lines, then catalog, pages, font, Info
 * and one page object and content stream per page. */
static int doc_write(doc_t *d, const char *path)
{
    FILE *f = fopen(path, "wb");
    if (f == NULL)
        return fail(-1, "cannot write the file %s: %s", path, strerror(errno));
    int objects = 4 + 2 * d->npages;
    long *offset = calloc(objects + 1, sizeof(long));
    fprintf(f, "%%PDF-1.4\n%%CDI stand-in document\n");
    for (int i = 0; i < d->nfonts; i++)
        if (strcmp(d->fonts[i], "Courier") != 0) {
            fprintf(f, "%%CDR font 0 0 0 0 0 0 0 0 0");
            put_record_string(f, d->fonts[i]);
            fputc('\n', f);
        }
    for (int i = 0; i < d->nrecords; i++) {
        record_t *r = &d->records[i];
        fprintf(f, "%%CDR %s %d", r->kind, r->page);
        for (int j = 0; j < 8; j++)
            fprintf(f, " %d", r->v[j]);
        for (int j = 0; j < STRINGS; j++)
            put_record_string(f, r->s[j]);
        fputc('\n', f);
    }
    offset[1] = ftell(f);
    fprintf(f, "1 0 obj\n<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
    offset[2] = ftell(f);
    fprintf(f, "2 0 obj\n<< /Type /Pages /Count %d /Kids [", d->npages);
    for (int i = 0; i < d->npages; i++)
        fprintf(f, " %d 0 R", 5 + 2 * i);
    fprintf(f, " ] >>\nendobj\n");
    offset[3] = ftell(f);
    fprintf(f, "3 0 obj\n<< /Type /Font /Subtype /Type1 /BaseFont /Courier >>\nendobj\n");
    offset[4] = ftell(f);
    fprintf(f, "4 0 obj\n<<");
    for (int i = 0; i < 5; i++) {
        fprintf(f, " /%s ", info_keys[i]);
        put_pdf_string(f, d->info[i]);
    }
    fprintf(f, " >>\nendobj\n");
    for (int i = 0; i < d->npages; i++) {
        char *content;
        size_t length;
        FILE *c = open_memstream(&content, &length);
        fprintf(c, "BT /F1 %d Tf %d TL %d %d Td\n", FONT_SIZE, LEADING, MARGIN, PAGE_HEIGHT - MARGIN);
        for (int j = 0; j < d->pages[i].count; j++) {
            put_pdf_string(c, d->pages[i].lines[j]);
            fprintf(c, " Tj T*\n");
        }
        fprintf(c, "ET");
        fclose(c);
        offset[5 + 2 * i] = ftell(f);
        fprintf(f, "%d 0 obj\n<< /Type /Page /Parent 2 0 R /MediaBox [0 0 %d %d] /Resources << /Font << /F1 3 0 R >> >> /Contents %d 0 R >>\nendobj\n",
                5 + 2 * i, PAGE_WIDTH, PAGE_HEIGHT, 6 + 2 * i);
        offset[6 + 2 * i] = ftell(f);
        fprintf(f, "%d 0 obj\n<< /Length %zu >>\nstream\n%s\nendstream\nendobj\n", 6 + 2 * i, length, content);
        free(content);
    }
    long xref = ftell(f);
    fprintf(f, "xref\n0 %d\n0000000000 65535 f \n", objects + 1);
    for (int i = 1; i <= objects; i++)
        fprintf(f, "%010ld 00000 n \n", offset[i]);
    fprintf(f, "trailer\n<< /Size %d /Root 1 0 R /Info 4 0 R >>\nstartxref\n%ld\n%%%%EOF\n", objects + 1, xref);
    free(offset);
    if (fclose(f) != 0)
        return fail(-1, "cannot write the file %s", path);
    return 0;
}

/* Reads a PDF string at p (literal or hex, UTF-16BE with its mark) into UTF-8; end is past it. */
static char *parse_pdf_string(const char *p, const char **end)
{
    char *out;
    size_t length;
    FILE *f = open_memstream(&out, &length);
    if (*p == '(') {
        int depth = 1;
        for (p++; *p && depth > 0; p++) {
            if (*p == '\\' && p[1]) {
                p++;
                const char *from = "nrtbf", *to = "\n\r\t\b\f";
                if (*p >= '0' && *p <= '7') {
                    int c = 0, k = 0;
                    for (; k < 3 && *p >= '0' && *p <= '7'; k++)
                        c = c * 8 + (*p++ - '0');
                    p--;
                    fputc(c, f);
                } else if (strchr(from, *p) != NULL)
                    fputc(to[strchr(from, *p) - from], f);
                else if (*p != '\n' && *p != '\r')
                    fputc(*p, f);
                continue;
            }
            depth += *p == '(';
            depth -= *p == ')';
            if (depth > 0)
                fputc(*p, f);
        }
    } else if (*p == '<') {
        int high = -1;
        for (p++; *p && *p != '>'; p++) {
            if (!isxdigit((unsigned char)*p))
                continue;
            int v = isdigit((unsigned char)*p) ? *p - '0' : (tolower((unsigned char)*p) - 'a' + 10);
            if (high < 0)
                high = v;
            else {
                fputc(high << 4 | v, f);
                high = -1;
            }
        }
        if (*p)
            p++;
    }
    fclose(f);
    *end = p;
    if (length >= 2 && (unsigned char)out[0] == 0xFE && (unsigned char)out[1] == 0xFF) {
        size_t n = (length - 2) / 2;
        wchar16 *w = calloc(n + 1, sizeof(wchar16));
        for (size_t i = 0; i < n; i++)
            w[i] = (wchar16)((unsigned char)out[2 + 2 * i] << 8 | (unsigned char)out[3 + 2 * i]);
        free(out);
        out = text_copy(U(w));
        free(w);
    }
    return out;
}

static char *parse_record_string(const char *s, size_t length)
{
    char *out = malloc(length + 1), *o = out;
    for (size_t i = 0; i < length; i++) {
        unsigned int c;
        if (s[i] == '%' && i + 2 < length + 1 && sscanf(s + i + 1, "%2x", &c) == 1) {
            *o++ = (char)c;
            i += 2;
        } else
            *o++ = s[i];
    }
    *o = 0;
    return out;
}

static void read_record(doc_t *d, const char *line)
{
    char kind[16];
    int page, used;
    if (sscanf(line, "%15s %d%n", kind, &page, &used) != 2)
        return;
    line += used;
    if (strcmp(kind, "font") == 0) {
        const char *eq = strchr(line, '=');
        if (eq != NULL) {
            char *name = parse_record_string(eq + 1, strcspn(eq + 1, " \n"));
            add_font(d, name);
            free(name);
        }
        return;
    }
    record_t *r = add_record(d, kind, page);
    for (int j = 0; j < 8; j++) {
        long v = strtol(line, (char **)&line, 10);
        r->v[j] = (int)v;
    }
    for (int j = 0; j < STRINGS && (line = strchr(line, '=')) != NULL && line < strchr(line, '\n'); j++) {
        size_t length = strcspn(line + 1, " \n");
        free(r->s[j]);
        r->s[j] = parse_record_string(line + 1, length);
        line += 1 + length;
    }
}

/* The object "n 0 obj" of the file, or NULL. */
static const char *find_object(const char *data, int n)
{
    char head[32];
    snprintf(head, sizeof head, "\n%d 0 obj", n);
    return strstr(data, head);
}

static int is_name_end(char c)
{
    return !isalnum((unsigned char)c) && c != '-' && c != '+' && c != '_';
}

/* Reads a PDF: of its own files everything, of any other the page count, Info strings and fonts. */
static doc_t *doc_read(const char *path)
{
    size_t length;
    char *data = read_file(path, &length);
    if (data == NULL)
        return fail(0, "the file %s does not exist or cannot be read", path), NULL;
    if (length < 5 || memcmp(data, "%PDF-", 5) != 0) {
        free(data);
        return fail(0, "the file %s is not a PDF document", path), NULL;
    }
    for (size_t i = 0; i < length; i++)
        if (data[i] == 0)
            data[i] = ' ';
    doc_t *d = doc_new();
    int own = strncmp(data, "%PDF-1.4\n%CDI stand-in document\n", 32) == 0;
    const char *info = NULL, *p;
    if ((p = strstr(data, "/Info")) != NULL) {
        int n = atoi(p + 5);
        info = find_object(data, n);
    }
    for (int i = 0; i < 5; i++) {
        char key[16];
        snprintf(key, sizeof key, "/%s", info_keys[i]);
        const char *at = strstr(info != NULL ? info : data, key);
        if (at == NULL)
            continue;
        at += strlen(key);
        while (isspace((unsigned char)*at))
            at++;
        if (*at == '(' || *at == '<') {
            free(d->info[i]);
            d->info[i] = parse_pdf_string(at, &at);
        }
    }
    for (p = data; (p = strstr(p, "/BaseFont")) != NULL;) {
        p += 9;
        while (isspace((unsigned char)*p))
            p++;
        if (*p == '/') {
            const char *name = ++p;
            while (!is_name_end(*p))
                p++;
            const char *plus = memchr(name, '+', (size_t)(p - name));
            if (plus != NULL)
                name = plus + 1;
            char *font = strndup(name, (size_t)(p - name));
            add_font(d, font);
            free(font);
        }
    }
    if (own) {
        for (p = data; (p = strstr(p, "\n%CDR ")) != NULL; p++)
            read_record(d, p + 6);
        for (p = data; (p = strstr(p, "stream\n")) != NULL;) {
            if (p > data && p[-1] == 'd') { /* endstream */
                p += 7;
                continue;
            }
            const char *end = strstr(p, "endstream");
            page_t *page = add_page(d);
            for (p += 7; p < end && (p = strchr(p, '(')) != NULL && p < end;) {
                char *line = parse_pdf_string(p, &p);
                add_line(page, line, strlen(line));
                free(line);
            }
            p = end;
        }
    } else {
        for (p = data; (p = strstr(p, "/Type")) != NULL;) {
            p += 5;
            while (isspace((unsigned char)*p))
                p++;
            if (strncmp(p, "/Page", 5) == 0 && is_name_end(p[5]))
                add_page(d);
        }
        if (d->npages == 0 && (p = strstr(data, "/Count")) != NULL)
            for (int n = atoi(p + 6); n > 0; n--)
                add_page(d);
    }
    free(data);
    return d;
}

/* Opens a document for a caller, checking its password where it is encrypted. */
static doc_t *doc_open(const char *path, const char *password)
{
    doc_t *d = doc_read(path);
    if (d == NULL)
        return NULL;
    record_t *lock = find_record(d, "encrypt");
    const char *given = password != NULL ? password : "";
    if (lock != NULL && strcmp(given, lock->s[0]) != 0 && strcmp(given, lock->s[1]) != 0) {
        doc_free(d);
        return fail(0, "the password does not open the encrypted document %s", path), NULL;
    }
    return d;
}

/* ---------------------------------------------------------------- printers */

typedef struct { char *name; char *text; int number; } param_t;

typedef struct {
    char name[256];
    param_t *params;
    int nparams;
    char send_to[256];
    int has_next; /* SetDocFileProps: title, options, folder and file name of the next document */
    char *next_title, *next_folder, *next_file;
    int next_options;
} printer_t;

typedef struct job {
    int id;
    intptr_t dc;
    doc_t *doc;
    char *output;
    struct job *next;
} job_t;

typedef struct handle {
    printer_t *printer;
    job_t *jobs;
    struct handle *next;
} handle_t;

static printer_t *printers;
static int nprinters = -1, default_printer = -1, previous_default = -1, last_job_id;
static handle_t *handles;

static void load_printers(void)
{
    if (nprinters >= 0)
        return;
    nprinters = 0;
    char *list = text_copy(getenv("CDINTF_PRINTERS")), *save = NULL;
    for (char *name = strtok_r(list, ";", &save); name != NULL; name = strtok_r(NULL, ";", &save)) {
        printers = realloc(printers, (nprinters + 1) * sizeof(printer_t));
        memset(&printers[nprinters], 0, sizeof(printer_t));
        snprintf(printers[nprinters++].name, 256, "%s", name);
    }
    free(list);
    default_printer = nprinters > 0 ? 0 : -1;
}

static printer_t *find_printer(const char *name)
{
    load_printers();
    for (int i = 0; name != NULL && i < nprinters; i++)
        if (strcasecmp(printers[i].name, name) == 0)
            return &printers[i];
    return NULL;
}

/* The printer's value of that name; names compare without regard to case, as registry values. */
static param_t *param(printer_t *p, const char *name, int create)
{
    for (int i = 0; name != NULL && i < p->nparams; i++)
        if (strcasecmp(p->params[i].name, name) == 0)
            return &p->params[i];
    if (!create || name == NULL)
        return NULL;
    p->params = realloc(p->params, (p->nparams + 1) * sizeof(param_t));
    param_t *v = &p->params[p->nparams++];
    v->name = text_copy(name);
    v->text = text_copy("");
    v->number = 0;
    return v;
}

static void set_text(printer_t *p, const char *name, const char *text)
{
    param_t *v = param(p, name, 1);
    free(v->text);
    v->text = text_copy(text);
    v->number = atoi(v->text);
}

static void set_number(printer_t *p, const char *name, int number)
{
    char text[16];
    snprintf(text, sizeof text, "%d", number);
    set_text(p, name, text);
}

static const char *get_text(printer_t *p, const char *name)
{
    param_t *v = param(p, name, 0);
    return v != NULL ? v->text : "";
}

static int get_number(printer_t *p, const char *name)
{
    param_t *v = param(p, name, 0);
    return v != NULL ? v->number : 0;
}

static handle_t *H(void *h)
{
    for (handle_t *x = handles; x != NULL; x = x->next)
        if (x == h)
            return x;
    fail(0, "no printer is connected through this handle");
    return NULL;
}

static handle_t *connect_printer(const char *name)
{
    printer_t *p = find_printer(name);
    if (p == NULL)
        return fail(0, "the printer '%s' is not installed", name != NULL ? name : ""), NULL;
    handle_t *h = calloc(1, sizeof *h);
    h->printer = p;
    h->next = handles;
    handles = h;
    return h;
}

void *DriverInit(const char *name) { return connect_printer(name); }
void *PDFDriverInit(const char *name) { return connect_printer(name); }

void DriverEnd(void *h)
{
    for (handle_t **x = &handles; *x != NULL; x = &(*x)->next)
        if (*x == h) {
            handle_t *gone = *x;
            *x = gone->next;
            while (gone->jobs != NULL) {
                job_t *job = gone->jobs;
                gone->jobs = job->next;
                doc_free(job->doc);
                free(job->output);
                free(job);
            }
            free(gone);
            return;
        }
}

int SetPrinterParamStrW(void *h, const char *name, const wchar16 *value)
{
    handle_t *x = H(h);
    if (x == NULL || name == NULL)
        return 0;
    set_text(x->printer, name, U(value));
    return 1;
}

int GetPrinterParamStrW(void *h, const char *name, wchar16 *buffer, int size)
{
    handle_t *x = H(h);
    if (x == NULL)
        return 0;
    return put16(buffer, size, get_text(x->printer, name));
}

int SetPrinterParamInt(void *h, const char *name, int value)
{
    handle_t *x = H(h);
    if (x == NULL || name == NULL)
        return 0;
    set_number(x->printer, name, value);
    return 1;
}

int GetPrinterParamInt(void *h, const char *name)
{
    handle_t *x = H(h);
    return x != NULL ? get_number(x->printer, name) : 0;
}

/* The plain settings that their getters give back. */
#define SETTING(getter, setter, name) \
    int getter(void *h) { handle_t *x = H(h); return x != NULL ? get_number(x->printer, name) : 0; } \
    int setter(void *h, int value) { handle_t *x = H(h); if (x == NULL) return 0; set_number(x->printer, name, value); return 1; }
SETTING(GetHorizontalMargin, SetHorizontalMargin, "HorizontalMargin")
SETTING(GetVerticalMargin, SetVerticalMargin, "VerticalMargin")
SETTING(GetPaperSize, SetPaperSize, "PaperSize")
SETTING(GetOrientation, SetOrientation, "Orientation")
SETTING(GetResolution, SetResolution, "Resolution")
SETTING(GetJPEGCompression, SetJPEGCompression, "JPEGCompression")
SETTING(GetJPegLevel, SetJPegLevel, "JPegLevel")
SETTING(GetQualityLevel, SetQualityLevel, "QualityLevel")
SETTING(GetColor256Compression, SetColor256Compression, "Color256Compression")
SETTING(GetJPeg2000Compression, SetJPeg2000Compression, "JPeg2000Compression")
SETTING(GetImageOptions, SetImageOptionsValue, "ImageOptions")
SETTING(GetPrinterLanguage, SetPrinterLanguageValue, "PrinterLanguage")

void SetImageOptions(void *h, int value) { SetImageOptionsValue(h, value); }
void SetPrinterLanguage(void *h, int value) { SetPrinterLanguageValue(h, value); }

#define INFO_SETTING(setter, name) \
    int setter(void *h, const wchar16 *value) { handle_t *x = H(h); if (x == NULL) return 0; set_text(x->printer, name, U(value)); return 1; }
INFO_SETTING(SetTitleW, "Title")
INFO_SETTING(SetSubjectW, "Subject")
INFO_SETTING(SetCreatorW, "Creator")
INFO_SETTING(SetAuthorW, "Author")
INFO_SETTING(SetKeywordsW, "Keywords")

int SetDefaultConfig(void *h)
{
    handle_t *x = H(h);
    if (x == NULL)
        return 0;
    printer_t *p = x->printer;
    for (int i = 0; i < p->nparams; i++) {
        free(p->params[i].name);
        free(p->params[i].text);
    }
    p->nparams = 0;
    return 1;
}

void SetSimPostscript(void *h, int value)
{
    handle_t *x = h != NULL ? H(h) : NULL;
    if (x != NULL)
        set_number(x->printer, "SimPostscript", value != 0);
}

int SetDocxSettings(void *h, const char *file)
{
    handle_t *x = H(h);
    if (x == NULL)
        return -1;
    if (!exists(file))
        return fail(-1, "the Docx settings file %s does not exist", file != NULL ? file : "");
    set_text(x->printer, "DocxSettings", file);
    return 0;
}

int SetWatermarkExW(void *h, const wchar16 *text, const wchar16 *font, int size, int orientation, int color,
                    int x, int y, int options, const wchar16 *file)
{
    handle_t *hx = H(h);
    if (hx == NULL)
        return 0;
    printer_t *p = hx->printer;
    set_text(p, "Watermark", U(text));
    set_text(p, "WatermarkFont", U(font));
    set_text(p, "WatermarkFile", U(file));
    const char *names[6] = { "WatermarkSize", "WatermarkOrientation", "WatermarkColor", "WatermarkX", "WatermarkY", "WatermarkOptions" };
    int values[6] = { size, orientation, color, x, y, options };
    for (int i = 0; i < 6; i++)
        set_number(p, names[i], values[i]);
    return 1;
}

int SetWatermarkW(void *h, const wchar16 *text, const wchar16 *font, int size, int orientation, int color,
                  int x, int y, int foreground)
{
    return SetWatermarkExW(h, text, font, size, orientation, color, x, y, foreground != 0, NULL);
}

int SetDefaultPrinter(void *h)
{
    handle_t *x = H(h);
    if (x == NULL)
        return 0;
    previous_default = default_printer;
    default_printer = (int)(x->printer - printers);
    return 1;
}

int RestoreDefaultPrinter(void *h)
{
    if (H(h) == NULL)
        return 0;
    if (previous_default < 0)
        return fail(0, "no default printer was saved to restore");
    default_printer = previous_default;
    previous_default = -1;
    return 1;
}

int CaptureEvents(void *h, int capture)
{
    handle_t *x = H(h);
    if (x == NULL)
        return 0;
    int options = get_number(x->printer, "Options");
    set_number(x->printer, "Options", capture ? options | 0x20 : options & ~0x20);
    return 1;
}

int SendMessagesTo(void *h, const char *window_class)
{
    handle_t *x = H(h);
    if (x == NULL)
        return 0;
    snprintf(x->printer->send_to, sizeof x->printer->send_to, "%s", window_class != NULL ? window_class : "");
    return 1;
}

int EnablePrinter(void *h, const char *company, const char *code)
{
    (void)company;
    (void)code;
    if (H(h) == NULL)
        return -1;
    return fail(-1, "printer activation refused: the stand-in driver activates no printer");
}

static char **locks;
static int nlocks;

int LockW(void *h, const wchar16 *name)
{
    const char *n = U(name);
    if (H(h) == NULL)
        return 0;
    for (int i = 0; i < nlocks; i++)
        if (strcmp(locks[i], n) == 0)
            return fail(0, "the lock %s is held", n);
    locks = realloc(locks, (nlocks + 1) * sizeof(char *));
    locks[nlocks++] = text_copy(n);
    return 1;
}

int UnlockW(void *h, const wchar16 *name, int timeout)
{
    const char *n = U(name);
    (void)timeout;
    if (H(h) == NULL)
        return 0;
    for (int i = 0; i < nlocks; i++)
        if (strcmp(locks[i], n) == 0) {
            free(locks[i]);
            locks[i] = locks[--nlocks];
            return 1;
        }
    return fail(0, "the lock %s is not held", n);
}

int SetDocFilePropsW(void *h, const wchar16 *title, int options, const wchar16 *folder, const wchar16 *file)
{
    handle_t *x = H(h);
    if (x == NULL)
        return 0;
    printer_t *p = x->printer;
    free(p->next_title);
    free(p->next_folder);
    free(p->next_file);
    p->next_title = text_copy(U(title));
    p->next_folder = text_copy(U(folder));
    p->next_file = text_copy(U(file));
    p->next_options = options;
    p->has_next = 1;
    return 1;
}

/* ---------------------------------------------------------------- print jobs and events */

static Display *display;

static int ignore_x_error(Display *d, XErrorEvent *e)
{
    (void)d;
    (void)e;
    return 0;
}

/* Posts one event to the window that SendMessagesTo named, as Mono's X11 back end takes a posted
 * window message: a ClientMessage of type _SWF_PostMessageAtom with window, message, wParam, lParam. */
static void post_event(printer_t *p, unsigned options, int event, int job, intptr_t dc)
{
    unsigned long window;
    if (!(options & 0x20) || sscanf(p->send_to, "SWFWindow%lu", &window) != 1)
        return;
    if (display == NULL) {
        if ((display = XOpenDisplay(NULL)) == NULL)
            return;
        XSetErrorHandler(ignore_x_error);
    }
    XEvent e;
    memset(&e, 0, sizeof e);
    e.xclient.type = ClientMessage;
    e.xclient.window = window;
    e.xclient.message_type = XInternAtom(display, "_SWF_PostMessageAtom", False);
    e.xclient.format = 32;
    e.xclient.data.l[0] = (long)window;
    e.xclient.data.l[1] = (long)(0xC000 + XInternAtom(display, "PDF Driver Event", False));
    e.xclient.data.l[2] = event | job << 16;
    e.xclient.data.l[3] = (long)dc;
    XSendEvent(display, window, False, 0, &e);
    XFlush(display);
}

static job_t *find_job(void *dc)
{
    for (handle_t *h = handles; h != NULL; h = h->next)
        for (job_t *job = h->jobs; job != NULL; job = job->next)
            if (job->dc == (intptr_t)dc)
                return job;
    fail(0, "the device context %p was not handed out by a print job", dc);
    return NULL;
}

/* Prints pages first..last of src, copies times, on the handle's printer; gives the pages printed. */
static int run_job(handle_t *h, doc_t *src, int first, int last, int copies, const char *input, unsigned extra_options)
{
    printer_t *p = h->printer;
    unsigned options = (unsigned)get_number(p, "Options") | extra_options;
    const char *title = get_text(p, "Title"), *folder = get_text(p, "File Location"), *file = get_text(p, "File Name");
    if (p->has_next) {
        options = (unsigned)p->next_options | extra_options;
        title = p->next_title;
        folder = p->next_folder;
        file = p->next_file;
    }
    char *output;
    if (options & 0x2) {
        if (!*file)
            return fail(-1, "the printer %s has no file name to write to", p->name);
        if (asprintf(&output, "%s%s%s", folder, *folder && folder[strlen(folder) - 1] != '/' ? "/" : "", file) < 0)
            return -1;
    } else {
        const char *dot = strrchr(input, '.'), *slash = strrchr(input, '/');
        int stem = dot != NULL && (slash == NULL || dot > slash) ? (int)(dot - input) : (int)strlen(input);
        /* a PDF printed again goes beside itself rather than over itself */
        if (asprintf(&output, "%.*s%s.pdf", stem, input, strcmp(input + stem, ".pdf") == 0 ? "-printed" : "") < 0)
            return -1;
    }
    doc_t *d = doc_new();
    const char *watermark = get_text(p, "Watermark");
    for (int c = 0; c < copies; c++)
        for (int i = first; i <= last; i++) {
            page_t *page = add_page(d);
            copy_lines(page, &src->pages[i - 1]);
            if (*watermark)
                add_line(page, watermark, strlen(watermark));
        }
    for (int i = 0; i < src->nfonts; i++)
        add_font(d, src->fonts[i]);
    const char *info[5] = { title, get_text(p, "Subject"), get_text(p, "Creator"), get_text(p, "Author"), get_text(p, "Keywords") };
    for (int i = 0; i < 5; i++) {
        free(d->info[i]);
        d->info[i] = text_copy(info[i]);
    }
    p->has_next = 0;
    job_t *job = calloc(1, sizeof *job);
    job->id = ++last_job_id;
    job->dc = 0x10000 + job->id;
    job->doc = d;
    job->output = output;
    job->next = h->jobs;
    h->jobs = job;
    post_event(p, options, 15, job->id, job->dc);
    post_event(p, options, 5, job->id, job->dc);
    post_event(p, options, 13, job->id, job->dc);
    for (int i = 0; i < d->npages; i++) {
        post_event(p, options, 6, job->id, job->dc);
        post_event(p, options, 7, job->id, job->dc);
    }
    post_event(p, options, 8, job->id, job->dc);
    int written = doc_write(d, output);
    post_event(p, options, 12, job->id, job->dc);
    return written < 0 ? written : d->npages;
}

int BatchConvertEx(void *h, const char *file)
{
    handle_t *x = H(h);
    if (x == NULL)
        return 0;
    size_t length;
    char *data = file != NULL ? read_file(file, &length) : NULL;
    if (data == NULL)
        return fail(-1, "the file %s does not exist or cannot be read", file != NULL ? file : "");
    doc_t *src;
    if (length >= 5 && memcmp(data, "%PDF-", 5) == 0) {
        if ((src = doc_read(file)) == NULL) {
            free(data);
            return -1;
        }
    } else {
        for (size_t i = 0; i < length; i++)
            if ((unsigned char)data[i] < 32 && strchr("\t\n\r\f", data[i]) == NULL) {
                free(data);
                return fail(-1, "the file %s is neither text nor a PDF document: it cannot be printed", file);
            }
        src = doc_new();
        page_t *page = add_page(src);
        for (char *line = data; line < data + length;) {
            size_t n = strcspn(line, "\n\f");
            if (page->count == LINES_PER_PAGE)
                page = add_page(src);
            size_t keep = n > 0 && line[n - 1] == '\r' ? n - 1 : n;
            if (keep > 0 || line[n] != '\f')
                add_line(page, line, keep);
            if (line[n] == '\f')
                page = add_page(src);
            line += n + (line[n] != 0);
        }
    }
    free(data);
    int printed = src->npages > 0 ? run_job(x, src, 1, src->npages, 1, file, 0) : fail(-1, "the file %s has no pages", file);
    doc_free(src);
    return printed;
}

static int write_job(job_t *job)
{
    return doc_write(job->doc, job->output) < 0 ? -1 : 0;
}

int SetBookmark(void *dc, int parent, const char *title)
{
    job_t *job = find_job(dc);
    if (job == NULL)
        return -1;
    int count = count_records(job->doc, "bookmark");
    if (parent < 0 || parent > count)
        return fail(-1, "the parent bookmark %d does not exist", parent);
    record_t *r = add_record(job->doc, "bookmark", job->doc->npages);
    r->v[3] = count + 1;
    r->v[4] = parent;
    set_string(r, 0, title);
    return write_job(job) < 0 ? -1 : count + 1;
}

static int add_dc_record(void *dc, const char *kind, const char *text, int a, int b)
{
    job_t *job = find_job(dc);
    if (job == NULL)
        return -1;
    record_t *r = add_record(job->doc, kind, job->doc->npages);
    set_string(r, 0, text);
    r->v[0] = a;
    r->v[1] = b;
    return write_job(job);
}

int SetHyperLinkW(void *dc, const wchar16 *url) { return add_dc_record(dc, "link", U(url), 0, 0); }
int SetLayerW(void *dc, const wchar16 *layer) { return add_dc_record(dc, "layer", U(layer), 0, 0); }
int SetMarkedContentW(void *dc, const wchar16 *content) { return add_dc_record(dc, "marked", U(content), 0, 0); }

int SetAlphaLevel(void *dc, int stroke, int fill)
{
    if (stroke < 0 || stroke > 255 || fill < 0 || fill > 255)
        return fail(-1, "the alpha levels %d and %d are not within 0 to 255", stroke, fill);
    return add_dc_record(dc, "alpha", "", stroke, fill);
}

/* ---------------------------------------------------------------- mail */

static void put_base64(FILE *f, const unsigned char *data, size_t length)
{
    static const char digits[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    for (size_t i = 0; i < length; i += 3) {
        unsigned v = data[i] << 16 | (i + 1 < length ? data[i + 1] << 8 : 0) | (i + 2 < length ? data[i + 2] : 0);
        fputc(digits[v >> 18 & 63], f);
        fputc(digits[v >> 12 & 63], f);
        fputc(i + 1 < length ? digits[v >> 6 & 63] : '=', f);
        fputc(i + 2 < length ? digits[v & 63] : '=', f);
        if ((i / 3 + 1) % 19 == 0)
            fputs("\r\n", f);
    }
    fputs("\r\n", f);
}

/* The message as MIME text with the files attached; NULL when `to` is empty or a file is missing. */
static char *compose(const char *from, const char *to, const char *cc, const char *bcc, const char *subject,
                     const char *body, const char *files)
{
    if (!*to)
        return fail(0, "the message has no recipient"), NULL;
    char *text, *list = text_copy(files), *save = NULL;
    size_t length;
    FILE *f = open_memstream(&text, &length);
    if (*from)
        fprintf(f, "From: %s\r\n", from);
    fprintf(f, "To: %s\r\n", to);
    if (*cc)
        fprintf(f, "Cc: %s\r\n", cc);
    if (bcc != NULL && *bcc)
        fprintf(f, "Bcc: %s\r\n", bcc);
    fprintf(f, "Subject: %s\r\nMIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"cdintf-part\"\r\n\r\n"
               "--cdintf-part\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n%s\r\n", subject, body);
    for (char *name = strtok_r(list, ";", &save); name != NULL; name = strtok_r(NULL, ";", &save)) {
        size_t size;
        char *data = read_file(name, &size);
        if (data == NULL) {
            fail(0, "the file %s to attach does not exist", name);
            fclose(f);
            free(text);
            free(list);
            return NULL;
        }
        const char *base = strrchr(name, '/') != NULL ? strrchr(name, '/') + 1 : name;
        fprintf(f, "--cdintf-part\r\nContent-Type: application/octet-stream; name=\"%s\"\r\nContent-Transfer-Encoding: base64\r\n"
                   "Content-Disposition: attachment; filename=\"%s\"\r\n\r\n", base, base);
        put_base64(f, (unsigned char *)data, size);
        free(data);
    }
    fprintf(f, "--cdintf-part--\r\n");
    fclose(f);
    free(list);
    return text;
}

int SendMailW(const wchar16 *to, const wchar16 *cc, const wchar16 *bcc, const wchar16 *subject,
              const wchar16 *body, const wchar16 *files, int options)
{
    static int sent;
    (void)options;
    const char *folder = getenv("CDINTF_MAIL_DIR");
    if (folder == NULL || !is_folder(folder))
        return fail(-1, "no mail folder: CDINTF_MAIL_DIR names none that exists");
    char *text = compose("", U(to), U(cc), U(bcc), U(subject), U(body), U(files)), *path;
    if (text == NULL)
        return -1;
    if (asprintf(&path, "%s/mail-%d-%d.eml", folder, (int)getpid(), ++sent) < 0)
        return -1;
    FILE *f = fopen(path, "wb");
    int result = f != NULL && fputs(text, f) >= 0 ? 0 : fail(-1, "cannot write the message %s", path);
    if (f != NULL && fclose(f) != 0)
        result = fail(-1, "cannot write the message %s", path);
    free(path);
    free(text);
    return result;
}

/* Reads an SMTP reply and gives its code. A signal of the runtime's may interrupt a call: retry. */
static int smtp_reply(int fd)
{
    char line[1024];
    size_t n = 0;
    for (;;) {
        char c;
        ssize_t got = recv(fd, &c, 1, 0);
        if (got < 0 && errno == EINTR)
            continue;
        if (got <= 0)
            return 0;
        if (c != '\n') {
            if (n < sizeof line - 1)
                line[n++] = c;
            continue;
        }
        line[n] = 0;
        if (n < 4 || line[3] != '-')
            return atoi(line);
        n = 0;
    }
}

static int send_all(int fd, const char *data, size_t length)
{
    while (length > 0) {
        ssize_t sent = send(fd, data, length, MSG_NOSIGNAL);
        if (sent < 0 && errno == EINTR)
            continue;
        if (sent <= 0)
            return -1;
        data += sent;
        length -= (size_t)sent;
    }
    return 0;
}

static int smtp(int fd, int expected, const char *format, ...)
{
    char *command;
    va_list args;
    va_start(args, format);
    int length = vasprintf(&command, format, args);
    va_end(args);
    if (length < 0)
        return -1;
    int code = send_all(fd, command, (size_t)length) == 0 ? smtp_reply(fd) : 0;
    free(command);
    return code / 100 == expected ? 0 : fail(-1, "the SMTP server refused (%d) after %.*s", code, (int)strcspn(format, " \r"), format);
}

int SendSmtpMailW(const wchar16 *host, int64_t port, const wchar16 *from, const wchar16 *to, const wchar16 *cc,
                  const wchar16 *bcc, const wchar16 *subject, const wchar16 *body, const wchar16 *files)
{
    const char *h = U(host), *f = U(from), *t = U(to), *c = U(cc), *b = U(bcc);
    char *text = compose(f, t, c, NULL, U(subject), U(body), U(files));
    if (text == NULL)
        return -1;
    char service[32];
    struct addrinfo hints = { 0 }, *addresses;
    hints.ai_socktype = SOCK_STREAM;
    snprintf(service, sizeof service, "%lld", (long long)port);
    int fd = -1;
    if (getaddrinfo(h, service, &hints, &addresses) == 0) {
        for (struct addrinfo *a = addresses; a != NULL && fd < 0; a = a->ai_next) {
            fd = socket(a->ai_family, a->ai_socktype, a->ai_protocol);
            if (fd >= 0 && connect(fd, a->ai_addr, a->ai_addrlen) != 0) {
                close(fd);
                fd = -1;
            }
        }
        freeaddrinfo(addresses);
    }
    if (fd < 0) {
        free(text);
        return fail(-1, "cannot connect to the SMTP server %s:%s", h, service);
    }
    struct timeval timeout = { 10, 0 };
    setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &timeout, sizeof timeout);
    int result = smtp_reply(fd) / 100 == 2 ? 0 : fail(-1, "the SMTP server %s:%s did not greet", h, service);
    if (result == 0)
        result = smtp(fd, 2, "HELO localhost\r\n");
    if (result == 0)
        result = smtp(fd, 2, "MAIL FROM:<%s>\r\n", f);
    char *recipients;
    if (asprintf(&recipients, "%s;%s;%s", t, c, b) < 0)
        recipients = NULL;
    char *save = NULL;
    for (char *r = recipients != NULL ? strtok_r(recipients, ";,", &save) : NULL; r != NULL && result == 0; r = strtok_r(NULL, ";,", &save)) {
        while (*r == ' ')
            r++;
        if (*r)
            result = smtp(fd, 2, "RCPT TO:<%s>\r\n", r);
    }
    free(recipients);
    if (result == 0)
        result = smtp(fd, 3, "DATA\r\n");
    if (result == 0) {
        char *data;
        size_t length;
        FILE *out = open_memstream(&data, &length);
        for (char *line = text; *line;) {
            size_t n = strcspn(line, "\n");
            fprintf(out, "%s%.*s", *line == '.' ? "." : "", (int)n, line);
            line += n;
            if (*line)
                fputc(*line++, out);
        }
        fclose(out);
        result = send_all(fd, data, length) == 0 ? smtp(fd, 2, ".\r\n") : fail(-1, "the SMTP server %s:%s closed the connection", h, service);
        free(data);
    }
    send_all(fd, "QUIT\r\n", 6);
    close(fd);
    free(text);
    return result;
}

/* ---------------------------------------------------------------- documents for callers */

static doc_t *open_docs;

static doc_t *D(void *h)
{
    for (doc_t *d = open_docs; d != NULL; d = d->next)
        if (d == h)
            return d;
    fail(0, "no document is open under this handle");
    return NULL;
}

static int page_ok(doc_t *d, int page)
{
    return page >= 1 && page <= d->npages ? 1 : fail(0, "the page %d is not in the document of %d pages", page, d->npages);
}

int SetLicenseKeyW(const wchar16 *company, const wchar16 *code)
{
    (void)company;
    (void)code;
    return fail(0, "the licence key was refused: the stand-in engine accepts no key");
}


static int open_into(void **handle, const char *file, const char *password, unsigned options)
{
    doc_t *d = doc_open(file, password);
    if (d == NULL)
        return -1;
    d->print_options = options;
    d->path = text_copy(file);
    d->next = open_docs;
    open_docs = d;
    *handle = d;
    return 0;
}

int DocOpenW(void **handle, const wchar16 *file, const char *password) { return open_into(handle, U(file), password, 0); }

int DocOpenForPrintingW(void **handle, const wchar16 *file, const char *password, unsigned options)
{
    return open_into(handle, U(file), password, options);
}

int DocClose(void *h)
{
    for (doc_t **d = &open_docs; *d != NULL; d = &(*d)->next)
        if (*d == h) {
            doc_t *gone = *d;
            *d = gone->next;
            doc_free(gone);
            return 0;
        }
    return fail(-1, "no document is open under this handle");
}

int DocSaveW(void *h, const wchar16 *file)
{
    doc_t *d = D(h);
    return d != NULL ? doc_write(d, U(file)) : -1;
}

int DocSaveExW(void *h, const wchar16 *file, unsigned options)
{
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    if (options == 0xFFFFFFFFu)
        remove_records(d, "saveoption");
    else
        single_record(d, "saveoption")->v[0] = (int)options;
    return doc_write(d, U(file));
}

int DocGetPageCount(void *h, int *count)
{
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    *count = d->npages;
    return 0;
}

int DocAppend(void *h, void *other)
{
    doc_t *d = D(h), *o = D(other);
    if (d == NULL || o == NULL)
        return -1;
    int offset = d->npages, records = o->nrecords;
    for (int i = 0; i < o->npages; i++)
        copy_lines(add_page(d), &o->pages[i]);
    for (int i = 0; i < records; i++)
        if (o->records[i].page > 0)
            copy_record(d, &o->records[i], o->records[i].page + offset);
    for (int i = 0; i < o->nfonts; i++)
        add_font(d, o->fonts[i]);
    return 0;
}

/* Page i of the other laid over page i of this one; with repeat its last page over the rest. */
int DocMerge(void *h, void *other, int repeat, int above)
{
    doc_t *d = D(h), *o = D(other);
    if (d == NULL || o == NULL)
        return -1;
    if (o->npages == 0)
        return fail(-1, "the document to merge has no pages");
    for (int i = 0; i < d->npages; i++) {
        if (i >= o->npages && !repeat)
            break;
        page_t *over = &o->pages[i < o->npages ? i : o->npages - 1], merged = { NULL, 0 };
        copy_lines(&merged, above ? over : &d->pages[i]);
        copy_lines(&merged, above ? &d->pages[i] : over);
        for (int j = 0; j < d->pages[i].count; j++)
            free(d->pages[i].lines[j]);
        free(d->pages[i].lines);
        d->pages[i] = merged;
    }
    for (int i = 0; i < o->nfonts; i++)
        add_font(d, o->fonts[i]);
    return 0;
}

static int encrypt(void *h, int bits, const char *owner, const char *user, int permissions)
{
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    record_t *r = single_record(d, "encrypt");
    r->v[0] = bits;
    r->v[1] = permissions;
    set_string(r, 0, owner);
    set_string(r, 1, user);
    return 0;
}

int DocEncryptW(void *h, const wchar16 *owner, const wchar16 *user, int permissions) { return encrypt(h, 40, U(owner), U(user), permissions); }
int DocEncrypt128W(void *h, const wchar16 *owner, const wchar16 *user, int permissions) { return encrypt(h, 128, U(owner), U(user), permissions); }
int DocEncrypt256W(void *h, const wchar16 *owner, const wchar16 *user, int permissions) { return encrypt(h, 256, U(owner), U(user), permissions); }

static int set_flag(void *h, const char *kind, int value)
{
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    single_record(d, kind)->v[0] = value;
    return 0;
}

int DocLinearize(void *h) { return set_flag(h, "linearized", 1); }
int DocOptimize(void *h, int level) { return set_flag(h, "optimize", level); }
int DocSetAutoPrint(void *h, int value) { return set_flag(h, "autoprint", value != 0); }

int DocGetAutoPrint(void *h, int *value)
{
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    record_t *r = find_record(d, "autoprint");
    *value = r != NULL ? r->v[0] : 0;
    return 0;
}

/* A record on a page of the document: bookmarks, links, marked content. */
static record_t *page_record(void *h, const char *kind, int page, int a, int b, int c, int e, const char *text)
{
    doc_t *d = D(h);
    if (d == NULL || !page_ok(d, page))
        return NULL;
    record_t *r = add_record(d, kind, page);
    int values[4] = { a, b, c, e };
    memcpy(r->v, values, sizeof values);
    set_string(r, 0, text);
    return r;
}

int DocSetBookmarkXYW(void *h, int page, int x, int y, const wchar16 *text, int level)
{
    record_t *r = page_record(h, "bookmark", page, x, y, level, 0, U(text));
    if (r == NULL)
        return -1;
    return r->v[3] = count_records(D(h), "bookmark");
}

int DocClearBookmarks(void *h)
{
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    remove_records(d, "bookmark");
    return 0;
}

int DocSetHyperLinkURLW(void *h, int page, int x0, int y0, int x1, int y1, const wchar16 *url)
{
    return page_record(h, "link", page, x0, y0, x1, y1, U(url)) != NULL ? 0 : -1;
}

int DocSetMarkedContentW(void *h, int page, int x0, int y0, int x1, int y1, const wchar16 *attributes)
{
    return page_record(h, "marked", page, x0, y0, x1, y1, U(attributes)) != NULL ? 0 : -1;
}

int DocSetHyperLinkInternal(void *h, int page, int x0, int y0, int x1, int y1, int destination, int dx, int dy)
{
    doc_t *d = D(h);
    if (d == NULL || !page_ok(d, destination))
        return -1;
    record_t *r = page_record(h, "golink", page, x0, y0, x1, y1, "");
    if (r == NULL)
        return -1;
    r->v[4] = destination;
    r->v[5] = dx;
    r->v[6] = dy;
    return 0;
}

int DocAutoBookmarksW(void *h, int levels, const wchar16 *fonts, int start)
{
    (void)levels;
    (void)fonts;
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    int made = 0;
    for (int i = start > 1 ? start : 1; i <= d->npages; i++)
        for (int j = 0; j < d->pages[i - 1].count; j++)
            if (d->pages[i - 1].lines[j][strspn(d->pages[i - 1].lines[j], " \t")]) {
                DocSetBookmarkXYW(h, i, MARGIN, MARGIN + j * LEADING, NULL, 1);
                set_string(&d->records[d->nrecords - 1], 0, d->pages[i - 1].lines[j]);
                made++;
                break;
            }
    return made;
}

/* x of character col and y of the baseline of line, in points from the page's top left */
static int column_x(int col) { return MARGIN + col * GLYPH_WIDTH; }
static int line_y(int line) { return MARGIN + line * LEADING; }

static int characters(const char *s, size_t bytes)
{
    int n = 0;
    for (size_t i = 0; i < bytes; i++)
        n += ((unsigned char)s[i] & 0xC0) != 0x80;
    return n;
}

int DocAutoHyperLinksW(void *h, const wchar16 *prefix)
{
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    const char *given = U(prefix);
    char *prefixes = text_copy(*given ? given : "www;http");
    int made = 0;
    for (int i = 0; i < d->npages; i++)
        for (int j = 0; j < d->pages[i].count; j++) {
            const char *line = d->pages[i].lines[j];
            for (const char *w = line; *w;) {
                w += strspn(w, " \t");
                size_t n = strcspn(w, " \t");
                if (n == 0)
                    break;
                char *list = text_copy(prefixes), *save = NULL;
                for (char *p = strtok_r(list, ";", &save); p != NULL; p = strtok_r(NULL, ";", &save))
                    if (strlen(p) <= n && strncasecmp(w, p, strlen(p)) == 0) {
                        char *word = strndup(w, n);
                        int x = column_x(characters(line, (size_t)(w - line)));
                        page_record(h, "link", i + 1, x, line_y(j) - FONT_SIZE, x + characters(w, n) * GLYPH_WIDTH, line_y(j) + 2, word);
                        free(word);
                        made++;
                        break;
                    }
                free(list);
                w += n;
            }
        }
    free(prefixes);
    return made;
}

int DocSearchTextW(void *h, int start, const wchar16 *text, int *page, double *x, double *y)
{
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    const char *wanted = U(text);
    for (int i = start > 1 ? start : 1; *wanted && i <= d->npages; i++)
        for (int j = 0; j < d->pages[i - 1].count; j++) {
            const char *line = d->pages[i - 1].lines[j], *at = strstr(line, wanted);
            if (at != NULL) {
                *page = i;
                *x = column_x(characters(line, (size_t)(at - line)));
                *y = line_y(j);
                return 0;
            }
        }
    return fail(-1, "the text '%s' was not found from page %d on", wanted, start);
}

int DocGetWarningLevel(void *h, int *level)
{
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    *level = 0;
    for (int i = 0; i < d->nfonts; i++) {
        int standard = 0;
        for (int j = 0; j < 14; j++)
            standard |= strcmp(d->fonts[i], standard_fonts[j]) == 0;
        *level += !standard;
    }
    return 0;
}

#define DOC_INFO(setter, getter, index) \
    int setter(void *h, const wchar16 *value) { doc_t *d = D(h); if (d == NULL) return -1; free(d->info[index]); d->info[index] = text_copy(U(value)); return 0; } \
    int getter(void *h, wchar16 *buffer, int size) { doc_t *d = D(h); return d != NULL ? put16(buffer, size, d->info[index]) : -1; }
DOC_INFO(DocSetTitleW, DocGetTitleW, 0)
DOC_INFO(DocSetSubjectW, DocGetSubjectW, 1)
DOC_INFO(DocSetCreatorW, DocGetCreatorW, 2)
DOC_INFO(DocSetAuthorW, DocGetAuthorW, 3)
DOC_INFO(DocSetKeywordsW, DocGetKeywordsW, 4)

/* One page as a document of its own, with that page's records. */
static int write_page(doc_t *d, int page, const char *path)
{
    doc_t *one = doc_new();
    copy_lines(add_page(one), &d->pages[page - 1]);
    for (int i = 0; i < 5; i++) {
        free(one->info[i]);
        one->info[i] = text_copy(d->info[i]);
    }
    for (int i = 0; i < d->nrecords; i++)
        if (d->records[i].page == page)
            copy_record(one, &d->records[i], 1);
    int result = doc_write(one, path);
    doc_free(one);
    return result;
}

static int split(void *h, const char *prefix, int by_content, int x, int y)
{
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    for (int page = 1; page <= d->npages; page++) {
        const char *name = NULL;
        for (int i = 0; by_content && name == NULL && i < d->nrecords; i++) {
            record_t *r = &d->records[i];
            if (strcmp(r->kind, "marked") == 0 && r->page == page && x >= r->v[0] && x <= r->v[2] && y >= r->v[1] && y <= r->v[3])
                name = r->s[0];
        }
        char *path;
        int made = name != NULL ? asprintf(&path, "%s%s.pdf", prefix, name) : asprintf(&path, "%s%d.pdf", prefix, page);
        if (made < 0)
            return -1;
        int result = write_page(d, page, path);
        free(path);
        if (result < 0)
            return -1;
    }
    return d->npages;
}

int DocSplitW(void *h, const wchar16 *prefix) { return split(h, U(prefix), 0, 0, 0); }
int DocSplitXYW(void *h, const wchar16 *prefix, int x, int y) { return split(h, U(prefix), 1, x, y); }

static int add_attachment(void *h, const char *name, const char *file, const char *description, const char *type, const char *relationship)
{
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    size_t length;
    unsigned char *data = (unsigned char *)read_file(file, &length);
    if (data == NULL)
        return fail(-1, "the file %s to attach does not exist", file);
    char *hex = malloc(length * 2 + 1);
    for (size_t i = 0; i < length; i++)
        sprintf(hex + 2 * i, "%02x", data[i]);
    hex[length * 2] = 0;
    record_t *r = add_record(d, "attachment", 0);
    const char *strings[5] = { name, description, type, relationship, hex };
    for (int i = 0; i < 5; i++)
        set_string(r, i, strings[i]);
    free(hex);
    free(data);
    return 0;
}

int DocAddFileAttachmentW(void *h, const wchar16 *name, const wchar16 *file, const wchar16 *description, const wchar16 *type)
{
    return add_attachment(h, U(name), U(file), U(description), U(type), "");
}

int DocAddFileAttachmentExW(void *h, const wchar16 *name, const wchar16 *file, const wchar16 *description, const wchar16 *type,
                            const wchar16 *relationship)
{
    return add_attachment(h, U(name), U(file), U(description), U(type), U(relationship));
}

static record_t *find_attachment(doc_t *d, const char *name)
{
    for (int i = 0; i < d->nrecords; i++)
        if (strcmp(d->records[i].kind, "attachment") == 0 && strcmp(d->records[i].s[0], name) == 0)
            return &d->records[i];
    fail(0, "the document has no attachment named %s", name);
    return NULL;
}

int DocDeleteFileAttachmentW(void *h, const wchar16 *name)
{
    doc_t *d = D(h);
    record_t *r = d != NULL ? find_attachment(d, U(name)) : NULL;
    if (r == NULL)
        return -1;
    snprintf(r->kind, sizeof r->kind, "deleted");
    remove_records(d, "deleted");
    return 0;
}

int DocExtractFileAttachmentW(void *h, const wchar16 *name, const wchar16 *path)
{
    doc_t *d = D(h);
    const char *n = U(name), *p = U(path);
    record_t *r = d != NULL ? find_attachment(d, n) : NULL;
    if (r == NULL)
        return -1;
    char *target;
    if (asprintf(&target, is_folder(p) ? "%s/%s" : "%s", p, n) < 0)
        return -1;
    FILE *f = fopen(target, "wb");
    int result = f != NULL ? 0 : fail(-1, "cannot write the file %s", target);
    for (const char *hex = r->s[4]; f != NULL && hex[0] && hex[1]; hex += 2) {
        unsigned int byte;
        sscanf(hex, "%2x", &byte);
        fputc((int)byte, f);
    }
    if (f != NULL && fclose(f) != 0)
        result = fail(-1, "cannot write the file %s", target);
    free(target);
    return result;
}

static int sign(void *h, const char *signer, const char *reason, const char *image, const char *location, int page,
                int x, int y, int width, int height, int flags, const char *store, const char *date_format)
{
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    if (!*signer)
        return fail(-1, "the signature names no signer");
    if (!page_ok(d, page))
        return -1;
    record_t *r = add_record(d, "signature", page);
    int values[5] = { x, y, width, height, flags };
    memcpy(r->v, values, sizeof values);
    const char *strings[6] = { signer, reason, image, location, store, date_format };
    for (int i = 0; i < 6; i++)
        set_string(r, i, strings[i]);
    return 0;
}

int DocDigitalSignatureW(void *h, const wchar16 *signer, const wchar16 *reason, const wchar16 *image, const wchar16 *location,
                         int page, int x, int y, int width, int height, int flags)
{
    return sign(h, U(signer), U(reason), U(image), U(location), page, x, y, width, height, flags, "", "");
}

int DocDigitalSignatureExW(void *h, const wchar16 *signer, const wchar16 *reason, const wchar16 *image, const wchar16 *location,
                           int page, int x, int y, int width, int height, int flags, const wchar16 *store, const wchar16 *date_format)
{
    const char *s = U(store), *by = U(signer);
    if (strcmp(s, "File") != 0 && strcmp(s, "MSCertStoreCU") != 0 && strcmp(s, "MSCertStoreLM") != 0 && strcmp(s, "PKCS11") != 0)
        return fail(-1, "the certificate store '%s' is not File, MSCertStoreCU, MSCertStoreLM or PKCS11", s);
    if (strcmp(s, "File") == 0 && !exists(by))
        return fail(-1, "the certificate file %s does not exist", by);
    return sign(h, by, U(reason), U(image), U(location), page, x, y, width, height, flags, s, U(date_format));
}

int DocPrintW(void *h, const wchar16 *printer, int start, int end, int copies)
{
    doc_t *d = D(h);
    if (d == NULL)
        return -1;
    load_printers();
    const char *name = printer != NULL ? U(printer) : default_printer >= 0 ? printers[default_printer].name : "";
    if (!page_ok(d, start))
        return -1;
    handle_t *x = connect_printer(name);
    if (x == NULL)
        return -1;
    int printed = run_job(x, d, start, end >= start && end <= d->npages ? end : d->npages, copies > 0 ? copies : 1, d->path, d->print_options);
    DriverEnd(x);
    return printed;
}

/* ---------------------------------------------------------------- exports */

static void put_escaped(FILE *f, const char *s, int rtf)
{
    while (*s) {
        const char *at = s;
        uint32_t c = next_char(&s);
        if (rtf && (c == '\\' || c == '{' || c == '}'))
            fprintf(f, "\\%c", (char)c);
        else if (rtf && c > 127)
            fprintf(f, "\\u%d?", c < 0x8000 ? (int)c : (int)c - 0x10000);
        else if (!rtf && (c == '<' || c == '>' || c == '&' || c == '"'))
            fprintf(f, "&#%u;", c);
        else
            fwrite(at, 1, (size_t)(s - at), f);
    }
}

/* A line with each run of spaces between words turned into one tab. */
static char *tabbed(const char *line)
{
    char *out = text_copy(line), *o = out;
    for (const char *p = line; *p; p++) {
        if (*p == ' ' && o > out && o[-1] != '\t') {
            p += strspn(p, " ") - 1;
            *o++ = p[1] ? '\t' : ' ';
        } else if (*p != ' ')
            *o++ = *p;
    }
    *o = 0;
    return out;
}

/* The open document and its export file, opened for writing; NULL on failure. */
static FILE *export_file(void *h, const char *path, doc_t **d)
{
    if ((*d = D(h)) == NULL)
        return NULL;
    FILE *f = fopen(path, "wb");
    if (f == NULL)
        fail(0, "cannot write the file %s", path);
    return f;
}

int DocConvertToRTFW(void *h, const wchar16 *file, unsigned options, int use_tab)
{
    const char *path = U(file);
    doc_t *d;
    if (options > 4)
        return fail(-1, "the RTF export option %u is not known", options);
    FILE *f = export_file(h, path, &d);
    if (f == NULL)
        return -1;
    if (options <= 2)
        fprintf(f, "{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fmodern Courier;}}\\f0\\fs20\n");
    else if (options == 3)
        fwrite("\xFF\xFE", 1, 2, f);
    for (int i = 0; i < d->npages; i++)
        for (int j = 0; j < d->pages[i].count; j++) {
            char *line = use_tab ? tabbed(d->pages[i].lines[j]) : text_copy(d->pages[i].lines[j]);
            if (options <= 2) {
                put_escaped(f, line, 1);
                fprintf(f, j + 1 < d->pages[i].count ? "\\par\n" : i + 1 < d->npages ? "\\page\n" : "\n");
            } else if (options == 3) {
                wchar16 *w = calloc(strlen(line) + 3, sizeof(wchar16));
                int n = put16(w, (int)strlen(line) + 3, line);
                w[n++] = '\r';
                w[n++] = '\n';
                for (int k = 0; k < n; k++)
                    fputc(w[k] & 0xFF, f), fputc(w[k] >> 8, f);
                free(w);
            } else {
                for (const char *p = line; *p;) {
                    uint32_t c = next_char(&p);
                    fputc(c < 256 ? (int)c : '?', f);
                }
                fputs("\r\n", f);
            }
            free(line);
        }
    if (options <= 2)
        fputs("}\n", f);
    return fclose(f) == 0 ? 0 : fail(-1, "cannot write the file %s", path);
}

static void put_html_pages(FILE *f, doc_t *d, int first, int last)
{
    fprintf(f, "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>");
    put_escaped(f, d->info[0], 0);
    fprintf(f, "</title></head><body>\n");
    for (int i = first; i <= last; i++) {
        fprintf(f, "<div class=\"page\" id=\"page%d\">\n", i);
        for (int j = 0; j < d->pages[i - 1].count; j++) {
            fprintf(f, "<pre>");
            put_escaped(f, d->pages[i - 1].lines[j], 0);
            fprintf(f, "</pre>\n");
        }
        fprintf(f, "</div>\n");
    }
    fprintf(f, "</body></html>\n");
}

int DocConvertToHTMLW(void *h, const wchar16 *file, unsigned options)
{
    doc_t *d = D(h);
    const char *path = U(file);
    if (d == NULL)
        return -1;
    int per_page = (options & 7) == 3 || (options & 7) == 4;
    for (int i = 1; i <= (per_page ? d->npages : 1); i++) {
        char *name = per_page ? numbered(path, i) : text_copy(path);
        FILE *f = fopen(name, "wb");
        if (f == NULL) {
            free(name);
            return fail(-1, "cannot write the file %s", path);
        }
        put_html_pages(f, d, per_page ? i : 1, per_page ? i : d->npages);
        int closed = fclose(f);
        free(name);
        if (closed != 0)
            return fail(-1, "cannot write the file %s", path);
    }
    return 0;
}

int DocConvertToEXCELW(void *h, const wchar16 *file, unsigned options)
{
    const char *path = U(file);
    doc_t *d;
    FILE *f = export_file(h, path, &d);
    if (f == NULL)
        return -1;
    int sheets = options & 1 ? d->npages : 1;
    fprintf(f, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<?mso-application progid=\"Excel.Sheet\"?>\n"
               "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">\n");
    for (int s = 1; s <= sheets; s++) {
        fprintf(f, "<Worksheet ss:Name=\"Sheet%d\"><Table>\n", s);
        for (int i = sheets > 1 ? s : 1; i <= (sheets > 1 ? s : d->npages); i++)
            for (int j = 0; j < d->pages[i - 1].count; j++) {
                fprintf(f, "<Row>");
                char *line = text_copy(d->pages[i - 1].lines[j]), *save = NULL;
                for (char *w = strtok_r(line, " \t", &save); w != NULL; w = strtok_r(NULL, " \t", &save)) {
                    char *end;
                    strtod(w, &end);
                    int number = *end == 0 && strchr(w, 'x') == NULL && strchr(w, 'X') == NULL;
                    if (number && (options & 2))
                        for (char *p = w; *p; p++)
                            *p = *p == '.' ? ',' : *p;
                    fprintf(f, "<Cell><Data ss:Type=\"%s\">", number && !(options & 2) ? "Number" : "String");
                    put_escaped(f, w, 0);
                    fprintf(f, "</Data></Cell>");
                }
                free(line);
                fprintf(f, "</Row>\n");
            }
        fprintf(f, "</Table></Worksheet>\n");
    }
    fprintf(f, "</Workbook>\n");
    return fclose(f) == 0 ? 0 : fail(-1, "cannot write the file %s", path);
}

/* A zip entry stored without compression; its central directory record goes to dir. */
static void zip_entry(FILE *f, FILE *dir, int *entries, const char *name, const char *data)
{
    uint32_t crc = (uint32_t)crc32(0, (const Bytef *)data, (uInt)strlen(data)), size = (uint32_t)strlen(data);
    uint32_t offset = (uint32_t)ftell(f);
    uint16_t length = (uint16_t)strlen(name);
    unsigned char head[30] = { 'P', 'K', 3, 4, 20 };
    memcpy(head + 14, &crc, 4);
    memcpy(head + 18, &size, 4);
    memcpy(head + 22, &size, 4);
    memcpy(head + 26, &length, 2);
    fwrite(head, 1, 30, f);
    fputs(name, f);
    fputs(data, f);
    unsigned char central[46] = { 'P', 'K', 1, 2, 20, 0, 20 };
    memcpy(central + 16, &crc, 4);
    memcpy(central + 20, &size, 4);
    memcpy(central + 24, &size, 4);
    memcpy(central + 28, &length, 2);
    memcpy(central + 42, &offset, 4);
    fwrite(central, 1, 46, dir);
    fputs(name, dir);
    (*entries)++;
}

int DocConvertToXPSW(void *h, const wchar16 *file, unsigned level)
{
    const char *path = U(file);
    doc_t *d;
    FILE *f = export_file(h, path, &d);
    if (f == NULL)
        return -1;
    char *directory, *pages, *text;
    size_t directory_size, pages_size;
    FILE *dir = open_memstream(&directory, &directory_size), *list = open_memstream(&pages, &pages_size);
    int entries = 0;
    zip_entry(f, dir, &entries, "[Content_Types].xml",
              "<?xml version=\"1.0\" encoding=\"utf-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
              "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>"
              "<Default Extension=\"fdseq\" ContentType=\"application/vnd.ms-package.xps-fixeddocumentsequence+xml\"/>"
              "<Default Extension=\"fdoc\" ContentType=\"application/vnd.ms-package.xps-fixeddocument+xml\"/>"
              "<Default Extension=\"fpage\" ContentType=\"application/vnd.ms-package.xps-fixedpage+xml\"/></Types>");
    zip_entry(f, dir, &entries, "_rels/.rels",
              "<?xml version=\"1.0\" encoding=\"utf-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
              "<Relationship Id=\"R0\" Type=\"http://schemas.microsoft.com/xps/2005/06/fixedrepresentation\" Target=\"/FixedDocumentSequence.fdseq\"/></Relationships>");
    zip_entry(f, dir, &entries, "FixedDocumentSequence.fdseq",
              "<FixedDocumentSequence xmlns=\"http://schemas.microsoft.com/xps/2005/06\"><DocumentReference Source=\"/Documents/1/FixedDocument.fdoc\"/></FixedDocumentSequence>");
    fprintf(list, "<FixedDocument xmlns=\"http://schemas.microsoft.com/xps/2005/06\">");
    for (int i = 1; i <= d->npages; i++) {
        char *name;
        fprintf(list, "<PageContent Source=\"/Documents/1/Pages/%d.fpage\"/>", i);
        if (asprintf(&name, "Documents/1/Pages/%d.fpage", i) < 0 ||
            asprintf(&text, "<FixedPage xmlns=\"http://schemas.microsoft.com/xps/2005/06\" Width=\"%d\" Height=\"%d\" xml:lang=\"en-US\"/>",
                     PAGE_WIDTH * 96 / 72, PAGE_HEIGHT * 96 / 72) < 0)
            return -1;
        zip_entry(f, dir, &entries, name, text);
        free(name);
        free(text);
    }
    fprintf(list, "</FixedDocument>");
    fclose(list);
    zip_entry(f, dir, &entries, "Documents/1/FixedDocument.fdoc", pages);
    free(pages);
    fclose(dir);
    uint32_t start = (uint32_t)ftell(f), size = (uint32_t)directory_size;
    fwrite(directory, 1, directory_size, f);
    free(directory);
    char comment[32];
    uint16_t count = (uint16_t)entries, comment_length = (uint16_t)snprintf(comment, sizeof comment, "level=%u", level);
    unsigned char end[22] = { 'P', 'K', 5, 6 };
    memcpy(end + 8, &count, 2);
    memcpy(end + 10, &count, 2);
    memcpy(end + 12, &size, 4);
    memcpy(end + 16, &start, 4);
    memcpy(end + 20, &comment_length, 2);
    fwrite(end, 1, 22, f);
    fputs(comment, f);
    return fclose(f) == 0 ? 0 : fail(-1, "cannot write the file %s", path);
}

/* The open document for an export to page images, where the resolution is one they can have. */
static doc_t *image_export(void *h, unsigned resolution)
{
    doc_t *d = D(h);
    if (d != NULL && (resolution == 0 || resolution > 2400))
        return fail(0, "the resolution %u is not supported", resolution), NULL;
    return d;
}

int DocConvertToJPEGW(void *h, const wchar16 *file, unsigned resolution, unsigned level)
{
    const char *path = U(file);
    doc_t *d = image_export(h, resolution);
    if (d == NULL)
        return -1;
    int width = (int)(PAGE_WIDTH * resolution / 72), height = (int)(PAGE_HEIGHT * resolution / 72);
    unsigned char *row = memset(malloc((size_t)width), 255, (size_t)width);
    for (int i = 1; i <= d->npages; i++) {
        char *name = numbered(path, i);
        FILE *f = fopen(name, "wb");
        free(name);
        if (f == NULL) {
            free(row);
            return fail(-1, "cannot write the file %s", path);
        }
        struct jpeg_compress_struct c;
        struct jpeg_error_mgr errors;
        c.err = jpeg_std_error(&errors);
        jpeg_create_compress(&c);
        jpeg_stdio_dest(&c, f);
        c.image_width = (JDIMENSION)width;
        c.image_height = (JDIMENSION)height;
        c.input_components = 1;
        c.in_color_space = JCS_GRAYSCALE;
        jpeg_set_defaults(&c);
        jpeg_set_quality(&c, level >= 1 && level <= 10 ? (int)level * 10 : 75, TRUE);
        c.density_unit = 1;
        c.X_density = c.Y_density = (UINT16)resolution;
        jpeg_start_compress(&c, TRUE);
        while (c.next_scanline < c.image_height)
            jpeg_write_scanlines(&c, &row, 1);
        jpeg_finish_compress(&c);
        jpeg_destroy_compress(&c);
        fclose(f);
    }
    free(row);
    return 0;
}

int DocConvertToTIFFW(void *h, const wchar16 *file, unsigned resolution, unsigned options)
{
    const char *path = U(file);
    doc_t *d = image_export(h, resolution);
    if (d == NULL)
        return -1;
    TIFF *t = TIFFOpen(path, "w");
    if (t == NULL)
        return fail(-1, "cannot write the file %s", path);
    uint32_t width = PAGE_WIDTH * resolution / 72, height = PAGE_HEIGHT * resolution / 72;
    unsigned char *row = calloc((width + 7) / 8, 1);
    char description[32];
    snprintf(description, sizeof description, "options=%u", options);
    for (int i = 0; i < d->npages; i++) {
        TIFFSetField(t, TIFFTAG_SUBFILETYPE, FILETYPE_PAGE);
        TIFFSetField(t, TIFFTAG_PAGENUMBER, i, d->npages);
        TIFFSetField(t, TIFFTAG_IMAGEWIDTH, width);
        TIFFSetField(t, TIFFTAG_IMAGELENGTH, height);
        TIFFSetField(t, TIFFTAG_BITSPERSAMPLE, 1);
        TIFFSetField(t, TIFFTAG_SAMPLESPERPIXEL, 1);
        TIFFSetField(t, TIFFTAG_COMPRESSION, COMPRESSION_CCITTFAX4);
        TIFFSetField(t, TIFFTAG_PHOTOMETRIC, PHOTOMETRIC_MINISWHITE);
        TIFFSetField(t, TIFFTAG_ROWSPERSTRIP, height);
        TIFFSetField(t, TIFFTAG_XRESOLUTION, (float)resolution);
        TIFFSetField(t, TIFFTAG_YRESOLUTION, (float)resolution);
        TIFFSetField(t, TIFFTAG_RESOLUTIONUNIT, RESUNIT_INCH);
        TIFFSetField(t, TIFFTAG_IMAGEDESCRIPTION, description);
        for (uint32_t y = 0; y < height; y++)
            TIFFWriteScanline(t, row, y, 0);
        TIFFWriteDirectory(t);
    }
    free(row);
    TIFFClose(t);
    return 0;
}
