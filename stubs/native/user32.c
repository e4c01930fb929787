/* Stand-in for user32's GetSysColor, the one Win32 call that the theme colours (004) reach off
 * Windows. It answers from a table of the classic "Windows Standard" system colours (0x00BBGGRR);
 * an index outside the table gives 0, as GetSysColor does. Mapped by
 * stubs/ElleLix.CommonUI.ThemeColor.dll.config; built by test.sh. */
#include <stdint.h>

static const uint32_t colors[] = {  /* COLOR_SCROLLBAR (0) .. COLOR_INFOBK (24) */
  0xC0C0C0, 0x808000, 0x800000, 0x808080, 0xC0C0C0, 0xFFFFFF, 0x000000, 0x000000,
  0x000000, 0xFFFFFF, 0xC0C0C0, 0xC0C0C0, 0x808080, 0x800000, 0xFFFFFF, 0xC0C0C0,
  0x808080, 0x808080, 0x000000, 0xC0C0C0, 0xFFFFFF, 0x000000, 0xC0C0C0, 0x000000,
  0xE1FFFF
};

uint32_t GetSysColor(int index)
{
  return index >= 0 && index < (int)(sizeof colors / sizeof colors[0]) ? colors[index] : 0;
}
