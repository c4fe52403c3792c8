/*
 * STAND-IN for fiscar.dll, the register maker's native driver that PartnerServer calls (DllImport "fiscar.dll").
 * The driver and the registers it talks to cannot be had here. This library (libfiscar.so next to
 * PartnerServer.exe) has only the 17 entry points the form calls and does plain work from its input:
 *  - the registers come from fiscar.cfg beside this library, one a line, fields as _GetDeviceList gives them:
 *    handle,type,host,fiscal code,clerk,enabled,connected  (lines starting with '#' are skipped);
 *  - _Create reads them and raises the device callback, so the form lists them;
 *  - _Connection connects a listed handle; reports and receipt calls need a connected handle, else they
 *    return false and raise the error callback;
 *  - what the register "prints" is appended to the receipt file named in _Create. A receipt that is paid
 *    in full ends with its number line, "S.N. <fiscal code>" and "* * *".
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <math.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef void (*cb_device_t)(void);
typedef void (*cb_error_t)(int err_id, const char *msg);

#define MAX_ECR 16

typedef struct {
    unsigned handle;
    int type, enabled, connected, clerk;
    char host[64], fiscal_code[32];
    int receipt_open, receipt_no, z_no;
    long long total, paid, day_total, day_receipts;   /* hundredths */
} ecr_t;

static ecr_t ecrs[MAX_ECR];
static int ecr_count;
static cb_device_t on_device;
static cb_error_t on_error;
static char receipt_file[1024];

static long long cents(double v) { return llround(v * 100.0); }

static void report_error(int id, const char *msg)
{
    if (on_error)
        on_error(id, msg);
}

static void print_line(const char *fmt, ...)
{
    FILE *f = fopen(receipt_file, "a");
    va_list ap;
    if (!f)
        return;
    va_start(ap, fmt);
    vfprintf(f, fmt, ap);
    va_end(ap);
    fputs("\r\n", f);
    fclose(f);
}

#define AMOUNT(c) ((c) < 0 ? "-" : ""), llabs(c) / 100, (int)(llabs(c) % 100)

static ecr_t *find(unsigned handle)
{
    for (int i = 0; i < ecr_count; i++)
        if (ecrs[i].handle == handle)
            return &ecrs[i];
    return NULL;
}

/* The register a command goes to: listed and connected, else the error callback and NULL. */
static ecr_t *connected(unsigned handle)
{
    ecr_t *e = find(handle);
    if (!e) {
        report_error(1, "Unknown device");
        return NULL;
    }
    if (!e->connected) {
        report_error(2, "Device not connected");
        return NULL;
    }
    return e;
}

/* The register a receipt line goes to: connected and with a receipt open, else NULL. */
static ecr_t *in_receipt(unsigned handle)
{
    ecr_t *e = connected(handle);
    if (e && !e->receipt_open) {
        report_error(3, "No receipt open");
        return NULL;
    }
    return e;
}

/* A receipt is opened by its first line. */
static void open_receipt(ecr_t *e)
{
    if (e->receipt_open)
        return;
    e->receipt_open = 1;
    e->total = e->paid = 0;
    print_line("BON FISCAL");
}

static void load_settings(void)
{
    Dl_info info;
    char path[1024], line[256];
    FILE *f;
    ecr_count = 0;
    if (!dladdr((void *)load_settings, &info) || !info.dli_fname)
        return;
    snprintf(path, sizeof path, "%s", info.dli_fname);
    char *slash = strrchr(path, '/');
    snprintf(slash ? slash + 1 : path, sizeof path - (slash ? (size_t)(slash + 1 - path) : 0), "fiscar.cfg");
    if (!(f = fopen(path, "r")))
        return;
    while (ecr_count < MAX_ECR && fgets(line, sizeof line, f)) {
        ecr_t e = {0};
        if (line[0] == '#')
            continue;
        if (sscanf(line, "%u,%d,%63[^,],%31[^,],%d,%d,%d", &e.handle, &e.type, e.host, e.fiscal_code,
                   &e.clerk, &e.enabled, &e.connected) == 7)
            ecrs[ecr_count++] = e;
    }
    fclose(f);
}

void _Create(cb_device_t cb_device, cb_error_t cb_error, void *cb_online, void *cb_view, void *cb_onfmdb,
             void *cb_progress, const char *receiptfile, const char *saledbfile, const char *clerkdbfile,
             const char *discountdbfile, const char *taxdbfile, const char *departmentdbfile,
             const char *pludbfile, const char *fileidxdbfile, int port)
{
    on_device = cb_device;
    on_error = cb_error;
    snprintf(receipt_file, sizeof receipt_file, "%s", receiptfile ? receiptfile : "receipt.txt");
    load_settings();
    if (on_device)
        on_device();
}

int _GetDeviceList(char **data)
{
    const size_t cap = 4096; /* the form's StringBuilder capacity; the buffer holds cap + 1 bytes */
    size_t len = 0;
    if (!data || !*data)
        return 0;
    (*data)[0] = '\0';
    for (int i = 0; i < ecr_count; i++) {
        ecr_t *e = &ecrs[i];
        int n = snprintf(*data + len, cap + 1 - len, "%s%u,%d,%s,%s,%d,%d,%d", i ? "\r\n" : "", e->handle, e->type,
                         e->host, e->fiscal_code, e->clerk, e->enabled, e->connected);
        if (n < 0 || len + n > cap)
            return 0;
        len += n;
    }
    return 1;
}

int _Connection(unsigned handle)
{
    ecr_t *e = find(handle);
    if (!e) {
        report_error(1, "Unknown device");
        return 0;
    }
    e->connected = 1;
    return 1;
}

int _Login(unsigned handle, int clerk_id, const char *password) { return connected(handle) != NULL; }

int _Logout(unsigned handle) { return connected(handle) != NULL; }

static int sale(unsigned handle, const char *label, int sign, double qty, const char *name, double unit_price, int dep)
{
    ecr_t *e = connected(handle);
    if (!e)
        return 0;
    long long amount = sign * llround(qty * unit_price * 100.0);
    open_receipt(e);
    print_line("%s%s", label, name ? name : "");
    print_line("  %.3f x %lld.%02d  D%d  %s%lld.%02d", qty, cents(unit_price) / 100, (int)(cents(unit_price) % 100), dep,
               AMOUNT(amount));
    e->total += amount;
    return 1;
}

int _PLU(unsigned handle, int id, double qty, double inprice, const char *name, const char *barcode,
         double unit_price, int dep, int group)
{
    return sale(handle, "", 1, qty, name, unit_price, dep);
}

int _PLUVoid(unsigned handle, int id, double qty, double inprice, const char *name, const char *barcode,
             double unit_price, int dep, int group)
{
    return sale(handle, "ANULARE ", -1, qty, name, unit_price, dep);
}

int _PLUReturn(unsigned handle, int id, double qty, double inprice, const char *name, const char *barcode,
               double unit_price, int dep, int group)
{
    return sale(handle, "STORNO ", -1, qty, name, unit_price, dep);
}

static int discount(unsigned handle, const char *label, double value)
{
    ecr_t *e = in_receipt(handle);
    if (!e)
        return 0;
    e->total -= cents(value);
    print_line("%s  %s%lld.%02d", label, AMOUNT(-cents(value)));
    return 1;
}

int _DiscountREtreduce(unsigned handle, double value) { return discount(handle, "REDUCERE", value); }

int _Discountreduce(unsigned handle, double value) { return discount(handle, "DISCOUNT", value); }

int _Subtotal(unsigned handle)
{
    ecr_t *e = in_receipt(handle);
    if (!e)
        return 0;
    print_line("SUBTOTAL  %s%lld.%02d", AMOUNT(e->total));
    return 1;
}

int _Payment(unsigned handle, int pay_id, double value)
{
    char when[32];
    time_t now = time(NULL);
    ecr_t *e = in_receipt(handle);
    if (!e)
        return 0;
    e->paid += cents(value);
    print_line("PLATA %d  %s%lld.%02d", pay_id, AMOUNT(cents(value)));
    if (e->paid < e->total)
        return 1;
    print_line("TOTAL  %s%lld.%02d", AMOUNT(e->total));
    print_line("REST  %s%lld.%02d", AMOUNT(e->paid - e->total));
    strftime(when, sizeof when, "%d-%m-%Y %H:%M", localtime(&now));
    e->receipt_no++;
    e->day_total += e->total;
    e->day_receipts++;
    e->receipt_open = 0;
    print_line("%04d  %s", e->receipt_no, when);
    print_line("S.N. %s", e->fiscal_code);
    print_line("* * *");
    return 1;
}

int _RAPO(unsigned handle, int is_ra, double amount)
{
    ecr_t *e = connected(handle);
    if (!e)
        return 0;
    print_line("%s  %s%lld.%02d", is_ra ? "INTRODUCERE NUMERAR" : "SCOATERE NUMERAR", AMOUNT(cents(amount)));
    return 1;
}

int _PrintMsg(unsigned handle, unsigned char line, const char *msg)
{
    ecr_t *e = connected(handle);
    if (!e)
        return 0;
    print_line("%u: %s", line, msg ? msg : "");
    return 1;
}

int _PrintReceiptText(unsigned handle, const char *text)
{
    ecr_t *e = connected(handle);
    if (!e)
        return 0;
    print_line("%s", text ? text : "");
    return 1;
}

static int report(unsigned handle, int z)
{
    ecr_t *e = connected(handle);
    if (!e)
        return 0;
    if (e->receipt_open) {
        report_error(4, "Receipt still open");
        return 0;
    }
    if (z)
        print_line("RAPORT Z  %d", e->z_no + 1);
    else
        print_line("RAPORT X");
    print_line("BONURI  %lld", e->day_receipts);
    print_line("TOTAL  %s%lld.%02d", AMOUNT(e->day_total));
    print_line("S.N. %s", e->fiscal_code);
    if (z) {
        e->z_no++;
        e->day_total = e->day_receipts = 0;
    }
    return 1;
}

int _PrintXReport(unsigned handle) { return report(handle, 0); }

int _PrintZReport(unsigned handle) { return report(handle, 1); }
