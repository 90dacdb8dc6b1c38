/*
 * Stand-in for the game's native security plugin, which can't be had. SecurityPluginBridge
 * imports it under six library names (kpFill, kpOptimize, kpMesh, kpBone, kpLight, kpSubBrdf);
 * stubs/Stubs.csproj builds this one file into lib<name>.so for each of them.
 * The scheme is our own: a random password, a keyed checksum of an MD5 text and its check,
 * and an in-place cipher with its inverse. stubs/Server/Security.cs holds the same scheme.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define MD5_TEXT_LEN 32

static const char SECRET[] = "kp-stand-in-secret";
static uint64_t rng;

static uint64_t next_rand(void)
{
    if (rng == 0)
        rng = ((uint64_t)time(NULL) << 20) ^ ((uint64_t)getpid() << 4) ^ (uint64_t)clock() ^ 0x9E3779B97F4A7C15ULL;
    rng ^= rng << 13;
    rng ^= rng >> 7;
    rng ^= rng << 17;
    return rng;
}

void Init(void)
{
    rng = 0;
    next_rand();
}

void FreeData(void **ptr)
{
    if (ptr != NULL && *ptr != NULL) {
        free(*ptr);
        *ptr = NULL;
    }
}

/* A random alphanumeric password of pwdLen characters, allocated for FreeData. */
void OptimizeMesh(int pwdLen, char **ptr, int *len)
{
    static const char chars[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
    int i;
    if (pwdLen < 0)
        pwdLen = 0;
    *ptr = malloc(pwdLen + 1);
    for (i = 0; i < pwdLen; i++)
        (*ptr)[i] = chars[next_rand() % (sizeof(chars) - 1)];
    (*ptr)[pwdLen] = '\0';
    *len = pwdLen;
}

/* Two FNV-1a lanes over SECRET, the text and SECRET again, written as 32 upper-case hex digits. */
static void keyed_sum(const unsigned char *text, int n, char out[MD5_TEXT_LEN + 1])
{
    static const char hex[] = "0123456789ABCDEF";
    uint64_t h1 = 0xCBF29CE484222325ULL, h2 = 0x84222325CBF29CE4ULL;
    size_t k = strlen(SECRET);
    int pass, i;
    for (pass = 0; pass < 3; pass++) {
        const unsigned char *p = pass == 1 ? text : (const unsigned char *)SECRET;
        int m = pass == 1 ? n : (int)k;
        for (i = 0; i < m; i++) {
            h1 = (h1 ^ p[i]) * 0x100000001B3ULL;
            h2 = (h2 ^ (unsigned char)(p[i] + 0x5A)) * 0x100000001B3ULL;
        }
    }
    for (i = 0; i < 16; i++) {
        out[i] = hex[(h1 >> (60 - 4 * i)) & 0xF];
        out[16 + i] = hex[(h2 >> (60 - 4 * i)) & 0xF];
    }
    out[MD5_TEXT_LEN] = '\0';
}

/* The keyed checksum of an MD5 text (32 characters), allocated for FreeData. */
unsigned int GetBrdfCoefficient(const unsigned char *str, char **ptr, int *len)
{
    *ptr = malloc(MD5_TEXT_LEN + 1);
    keyed_sum(str, MD5_TEXT_LEN, *ptr);
    *len = MD5_TEXT_LEN;
    return 1;
}

/* 1 when csum is the keyed checksum of the MD5 text, in either case; else 0. */
unsigned int IsLightHitArea(const unsigned char *strText, const unsigned char *strCsum, int csumLen)
{
    char sum[MD5_TEXT_LEN + 1];
    int i;
    if (csumLen != MD5_TEXT_LEN)
        return 0;
    keyed_sum(strText, MD5_TEXT_LEN, sum);
    for (i = 0; i < MD5_TEXT_LEN; i++) {
        unsigned char c = strCsum[i];
        if (c >= 'a' && c <= 'z')
            c -= 32;
        if (c != (unsigned char)sum[i])
            return 0;
    }
    return 1;
}

/* Key stream byte i: a mix of the key and the position. */
static unsigned char stream(const unsigned char *key, int keyLen, int i)
{
    uint32_t x = (uint32_t)(keyLen > 0 ? key[i % keyLen] : 0) * 167u + (uint32_t)i * 31u + 0x5Bu;
    x ^= x >> 5;
    return (unsigned char)(x * 73u);
}

/* Encrypts in place: each byte is shifted by the key stream and chained to the byte before. */
void CheckMeshNum(unsigned char *str, int len, const unsigned char *desIV, int desIVlen)
{
    unsigned char prev = 0xA5;
    int i;
    for (i = 0; i < len; i++) {
        str[i] = (unsigned char)((str[i] + stream(desIV, desIVlen, i)) ^ prev);
        prev = str[i];
    }
}

/* The inverse of CheckMeshNum. */
void CombineMesh(unsigned char *str, int len, const unsigned char *desIV, int desIVlen)
{
    unsigned char prev = 0xA5;
    int i;
    for (i = 0; i < len; i++) {
        unsigned char c = str[i];
        str[i] = (unsigned char)((c ^ prev) - stream(desIV, desIVlen, i));
        prev = c;
    }
}
