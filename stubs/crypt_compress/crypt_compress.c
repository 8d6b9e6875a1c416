/* Stand-in for the game's native library crypt_compress (ExternalLib's DllImport): the real one, which encrypts,
   decrypts and compresses the game's requests and data, is the game maker's own and does not ship. This one hands its
   input back as its output: the content functions copy their input and return its length, the file functions copy
   the file. Built by stubs/Stubs.csproj with the machine's C compiler, next to the game's assemblies. */
#include <stdio.h>
#include <string.h>

static int copy_out(const char *in, int in_len, char *out, int max_out)
{
    if (in == NULL || out == NULL || max_out <= 0) return -1;
    if (in_len < 0) in_len = (int)strlen(in);
    if (in_len > max_out - 1) in_len = max_out - 1;
    memcpy(out, in, (size_t)in_len);
    out[in_len] = 0;
    return in_len;
}

static int copy_file(const char *in_file, const char *out_file)
{
    FILE *in = fopen(in_file, "rb");
    if (in == NULL) return -1;
    FILE *out = fopen(out_file, "wb");
    if (out == NULL) { fclose(in); return -1; }
    char buf[65536];
    size_t n;
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
    fclose(in);
    fclose(out);
    return 0;
}

int tool_init(void) { return 0; }
int encrypt_file(const char *in_file, const char *out_file) { return copy_file(in_file, out_file); }
int decrypt_file(const char *in_file, const char *out_file) { return copy_file(in_file, out_file); }

int encrypt_url(const char *in, char *out, int max_out, char *out2, int max_out2)
{
    (void)out2; (void)max_out2;
    return copy_out(in, -1, out, max_out) < 0 ? -1 : 0;
}

int decrypt_url(const char *in, char *out, int max_out) { return copy_out(in, -1, out, max_out) < 0 ? -1 : 0; }

int encrypt_content(const char *in, int in_len, char *out, int max_out, char *tmp, int tmp_len)
{
    (void)tmp; (void)tmp_len;
    return copy_out(in, in_len, out, max_out);
}

int decrypt_content(const char *in, int in_len, char *out, int max_out, char *tmp, int tmp_len)
{
    (void)tmp; (void)tmp_len;
    return copy_out(in, in_len, out, max_out);
}

int unzip_content(const char *in, int in_len, char *out, int max_out) { return copy_out(in, in_len, out, max_out); }
int zip_content(const char *in, int in_len, char *out, int max_out) { return copy_out(in, in_len, out, max_out); }
