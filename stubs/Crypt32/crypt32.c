/*
 * Stand-in for the Windows library crypt32.dll: the CRL functions that 002 NordeRio calls through
 * CAPI.WinCrypt32 (CertCreateCRLContext, CertAddCRLContextToStore, CertEnumCRLsInStore,
 * CertFreeCRLContext). A store here is a list of CRLs kept in the process, one list per store
 * handle; adding with CERT_STORE_ADD_REPLACE_EXISTING replaces the CRL of the same issuer.
 * As in Windows' stores, the added CRLs outlive the process: each is kept as a file named by its issuer
 * (<FNV-1a of the issuer>.crl; not written again when the file holds it already) in the user's Mono
 * configuration folder, $XDG_CONFIG_HOME/.mono/crls (~/.config/.mono/crls, beside Mono's certificate
 * stores in .mono/certs): one folder for every store, as Mono's X509Store.StoreHandle is 0 for each.
 * Adding and enumerating read that folder into the store's list first.
 * The contexts have the Win32 layout of CRL_CONTEXT and CRL_INFO; of CRL_INFO only the issuer
 * (and the version) are filled. Built by Crypt32.csproj, mapped by NordeRio.dll.config.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <stdio.h>
#include <dirent.h>
#include <sys/stat.h>

typedef uint32_t DWORD;
typedef int BOOL;
typedef struct { DWORD cbData; unsigned char *pbData; } BLOB;
typedef struct { char *pszObjId; BLOB Parameters; } ALG_ID;
typedef struct { DWORD lo, hi; } FILETIME;
typedef struct {
    DWORD dwVersion; ALG_ID SignatureAlgorithm; BLOB Issuer; FILETIME ThisUpdate, NextUpdate;
    DWORD cCRLEntry; void *rgCRLEntry; DWORD cExtension; void *rgExtension;
} CRL_INFO;
typedef struct {
    DWORD dwCertEncodingType; unsigned char *pbCrlEncoded; DWORD cbCrlEncoded; CRL_INFO *pCrlInfo; void *hCertStore;
} CRL_CONTEXT;

#define CERT_STORE_ADD_NEW 1
#define CERT_STORE_ADD_REPLACE_EXISTING 3

typedef struct Wpis { CRL_CONTEXT *ctx; struct Wpis *next; } Wpis;
static Wpis *lista = NULL;   /* CRLs of every store, in the order added */
static pthread_mutex_t blokada = PTHREAD_MUTEX_INITIALIZER;

/* DER: reads the tag and length at *p (within end); returns the content start or NULL. */
static unsigned char *tlv(unsigned char *p, unsigned char *end, unsigned char *tag, size_t *len)
{
    if (p + 2 > end) return NULL;
    *tag = *p++;
    size_t n = *p++;
    if (n & 0x80) {
        int k = n & 0x7f;
        if (k < 1 || k > 4 || p + k > end) return NULL;
        for (n = 0; k > 0; k--) n = (n << 8) | *p++;
    }
    if (p + n > end) return NULL;
    *len = n;
    return p;
}

CRL_CONTEXT *CertCreateCRLContext(DWORD dwCertEncodingType, const unsigned char *pbCrlEncoded, DWORD cbCrlEncoded)
{
    if (pbCrlEncoded == NULL || cbCrlEncoded == 0) return NULL;
    CRL_CONTEXT *c = calloc(1, sizeof(CRL_CONTEXT));
    c->pCrlInfo = calloc(1, sizeof(CRL_INFO));
    c->pbCrlEncoded = malloc(cbCrlEncoded);
    memcpy(c->pbCrlEncoded, pbCrlEncoded, cbCrlEncoded);
    c->cbCrlEncoded = cbCrlEncoded;
    c->dwCertEncodingType = dwCertEncodingType;

    /* CertificateList ::= SEQUENCE { TBSCertList ::= SEQUENCE { version INTEGER OPTIONAL,
       signature AlgorithmIdentifier, issuer Name, ... } ... } */
    unsigned char *end = c->pbCrlEncoded + cbCrlEncoded, *p, tag;
    size_t len;
    p = tlv(c->pbCrlEncoded, end, &tag, &len);
    if (p && tag == 0x30) p = tlv(p, p + len, &tag, &len);
    if (p && tag == 0x30) {
        unsigned char *tbsEnd = p + len, *q = tlv(p, tbsEnd, &tag, &len);
        if (q && tag == 0x02) { c->pCrlInfo->dwVersion = len > 0 ? q[len - 1] : 0; p = q + len; q = tlv(p, tbsEnd, &tag, &len); }
        if (q && tag == 0x30) {
            p = q + len;
            q = tlv(p, tbsEnd, &tag, &len);
            if (q && tag == 0x30) {
                c->pCrlInfo->Issuer.pbData = p;
                c->pCrlInfo->Issuer.cbData = (DWORD)(q + len - p);
                return c;
            }
        }
    }
    free(c->pbCrlEncoded); free(c->pCrlInfo); free(c);
    return NULL;
}

BOOL CertFreeCRLContext(CRL_CONTEXT *pCrlContext)
{
    if (pCrlContext != NULL) {
        free(pCrlContext->pbCrlEncoded); free(pCrlContext->pCrlInfo); free(pCrlContext);
    }
    return 1;
}

static int tenSamWystawca(CRL_CONTEXT *a, CRL_CONTEXT *b)
{
    return a->hCertStore == b->hCertStore && a->pCrlInfo->Issuer.cbData == b->pCrlInfo->Issuer.cbData &&
           memcmp(a->pCrlInfo->Issuer.pbData, b->pCrlInfo->Issuer.pbData, a->pCrlInfo->Issuer.cbData) == 0;
}

static int takiSam(CRL_CONTEXT *a, CRL_CONTEXT *b)
{
    return a->cbCrlEncoded == b->cbCrlEncoded && memcmp(a->pbCrlEncoded, b->pbCrlEncoded, a->cbCrlEncoded) == 0;
}

/* Puts kopia into the list, which keeps it (the same CRL already there stays, kopia is freed);
   NULL when CERT_STORE_ADD_NEW finds a CRL of the issuer. A replaced CRL stays allocated, as an
   enumeration may hold it. */
static CRL_CONTEXT *wpisz(CRL_CONTEXT *kopia, DWORD dwAddDisposition)
{
    pthread_mutex_lock(&blokada);
    Wpis *w;
    for (w = lista; w != NULL; w = w->next)
        if (tenSamWystawca(w->ctx, kopia)) break;
    if (w != NULL && (dwAddDisposition == CERT_STORE_ADD_NEW || takiSam(w->ctx, kopia))) {
        CRL_CONTEXT *jest = dwAddDisposition == CERT_STORE_ADD_NEW ? NULL : w->ctx;
        pthread_mutex_unlock(&blokada);
        CertFreeCRLContext(kopia);
        return jest;
    }
    if (w != NULL && dwAddDisposition == CERT_STORE_ADD_REPLACE_EXISTING) {
        w->ctx = kopia;
    } else {
        Wpis *nowy = calloc(1, sizeof(Wpis)), **k = &lista;
        nowy->ctx = kopia;
        while (*k != NULL) k = &(*k)->next;
        *k = nowy;
    }
    pthread_mutex_unlock(&blokada);
    return kopia;
}

/* The folder of the kept CRLs (made when missing), as Mono finds its ApplicationData folder. */
static void folder(char *sciezka, size_t n)
{
    const char *xdg = getenv("XDG_CONFIG_HOME"), *dom = getenv("HOME");
    if (xdg != NULL && *xdg) snprintf(sciezka, n, "%s", xdg);
    else snprintf(sciezka, n, "%s/.config", dom != NULL ? dom : ".");
    mkdir(sciezka, 0700);
    strncat(sciezka, "/.mono", n - strlen(sciezka) - 1);
    mkdir(sciezka, 0700);
    strncat(sciezka, "/crls", n - strlen(sciezka) - 1);
    mkdir(sciezka, 0700);
}

/* The whole file, malloc'ed; NULL when it can't be read. */
static unsigned char *czytaj(const char *sciezka, DWORD *n)
{
    FILE *f = fopen(sciezka, "rb");
    if (f == NULL) return NULL;
    fseek(f, 0, SEEK_END);
    long dl = ftell(f);
    fseek(f, 0, SEEK_SET);
    unsigned char *b = dl > 0 ? malloc(dl) : NULL;
    if (b != NULL && fread(b, 1, dl, f) != (size_t)dl) { free(b); b = NULL; }
    fclose(f);
    *n = (DWORD)dl;
    return b;
}

/* Reads the kept CRLs into the list of store hCertStore. */
static void wczytaj(void *hCertStore)
{
    char sciezka[4096], plik[4352];
    folder(sciezka, sizeof sciezka);
    DIR *d = opendir(sciezka);
    if (d == NULL) return;
    for (struct dirent *e; (e = readdir(d)) != NULL; ) {
        if (e->d_name[0] == '.') continue;
        snprintf(plik, sizeof plik, "%s/%s", sciezka, e->d_name);
        DWORD n;
        unsigned char *b = czytaj(plik, &n);
        CRL_CONTEXT *c = b != NULL ? CertCreateCRLContext(1 | 0x10000, b, n) : NULL;
        free(b);
        if (c != NULL) { c->hCertStore = hCertStore; wpisz(c, CERT_STORE_ADD_REPLACE_EXISTING); }
    }
    closedir(d);
}

/* Writes the CRL to the folder as <FNV-1a of the issuer>.crl, unless that file holds it already. */
static void zapisz(CRL_CONTEXT *c)
{
    char sciezka[4096], plik[4352];
    uint64_t h = 14695981039346656037ULL;
    for (DWORD i = 0; i < c->pCrlInfo->Issuer.cbData; i++) h = (h ^ c->pCrlInfo->Issuer.pbData[i]) * 1099511628211ULL;
    folder(sciezka, sizeof sciezka);
    snprintf(plik, sizeof plik, "%s/%016llx.crl", sciezka, (unsigned long long)h);
    DWORD n;
    unsigned char *b = czytaj(plik, &n);
    int jest = b != NULL && n == c->cbCrlEncoded && memcmp(b, c->pbCrlEncoded, n) == 0;
    free(b);
    FILE *f = jest ? NULL : fopen(plik, "wb");
    if (f != NULL) { fwrite(c->pbCrlEncoded, 1, c->cbCrlEncoded, f); fclose(f); }
}

/* The store keeps its own copy. */
BOOL CertAddCRLContextToStore(void *hCertStore, CRL_CONTEXT *pCrlContext, DWORD dwAddDisposition, CRL_CONTEXT **ppStoreContext)
{
    if (pCrlContext == NULL) return 0;
    CRL_CONTEXT *kopia = CertCreateCRLContext(pCrlContext->dwCertEncodingType, pCrlContext->pbCrlEncoded, pCrlContext->cbCrlEncoded);
    if (kopia == NULL) return 0;
    kopia->hCertStore = hCertStore;

    wczytaj(hCertStore);
    kopia = wpisz(kopia, dwAddDisposition);
    if (kopia == NULL) return 0;
    zapisz(kopia);
    if (ppStoreContext != NULL) *ppStoreContext = kopia;
    return 1;
}

/* The next CRL of the store after pPrevCrlContext (the first for NULL); NULL at the end. */
CRL_CONTEXT *CertEnumCRLsInStore(void *hCertStore, CRL_CONTEXT *pPrevCrlContext)
{
    CRL_CONTEXT *wynik = NULL;
    int poPoprzednim = pPrevCrlContext == NULL;
    if (poPoprzednim) wczytaj(hCertStore);
    pthread_mutex_lock(&blokada);
    for (Wpis *w = lista; w != NULL; w = w->next) {
        if (w->ctx->hCertStore != hCertStore) continue;
        if (poPoprzednim) { wynik = w->ctx; break; }
        if (w->ctx == pPrevCrlContext) poPoprzednim = 1;
    }
    pthread_mutex_unlock(&blokada);
    return wynik;
}
