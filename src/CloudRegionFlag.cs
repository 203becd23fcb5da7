/*
 * Gives each region its own bit so several combine into one mask, e.g. eu|asia is 5.
 */
using System;

[Flags]
public enum CloudRegionFlag
{
    eu  = 1<<0,  // 1
    us  = 1<<1,  // 2
    asia = 1 << 2,  // 4

    jp = 1 << 3,  // 8
    au = 1 << 4,  // 16
    usw = 1 << 5,  // 32
    sa = 1 << 6,  // 64
    cae = 1 << 7,// 128
    kr = 1 << 8,   // 256
    @in = 1 << 9  // 512
}
