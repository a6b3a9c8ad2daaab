/* Stand-in for the one Shlwapi.dll function the viewer calls, AssocQueryString, built as
 * libShlwapi.so for Mono. Whatever association is asked for, it answers the program named by
 * the BROWSER environment variable, or "xdg-open" when BROWSER is unset or empty. Strings are
 * UTF-16 (16-bit units); BROWSER's bytes are widened one by one, so it should be ASCII. */
#include <stdint.h>
#include <stdlib.h>

#define S_OK 0x00000000u
#define S_FALSE 0x00000001u
#define E_POINTER 0x80004003u

uint32_t AssocQueryString(int32_t flags, int32_t str, const uint16_t *pszAssoc,
                          const uint16_t *pszExtra, uint16_t *pszOut, uint32_t *pcchOut)
{
    const char *program = getenv("BROWSER");
    uint32_t needed, i;

    (void)flags; (void)str; (void)pszAssoc; (void)pszExtra;
    if (program == NULL || program[0] == '\0')
        program = "xdg-open";
    if (pcchOut == NULL)
        return E_POINTER;
    for (needed = 1; program[needed - 1] != '\0'; ++needed)
        ; /* needed counts the terminating null */
    if (pszOut == NULL) {
        *pcchOut = needed;
        return S_FALSE;
    }
    if (*pcchOut < needed) {
        *pcchOut = needed;
        return E_POINTER;
    }
    for (i = 0; i < needed; ++i)
        pszOut[i] = (uint16_t)(unsigned char)program[i];
    *pcchOut = needed;
    return S_OK;
}

uint32_t AssocQueryStringW(int32_t flags, int32_t str, const uint16_t *pszAssoc,
                           const uint16_t *pszExtra, uint16_t *pszOut, uint32_t *pcchOut)
{
    return AssocQueryString(flags, str, pszAssoc, pszExtra, pszOut, pcchOut);
}
