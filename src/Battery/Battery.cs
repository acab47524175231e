/*
 * Byte-sized battery charge flags, with 255 as the unknown value, and an offline/online power-line
 * state.
 */
using Microsoft.Win32;
using System;
using System.Management;

namespace Battery
{
    [Flags]
    public enum BatteryChargeStatus : byte
    {
        High = 1,
        Low = 2,
        Critical = 4,
        Charging = 8,
        NoSystemBattery = 128,
        Unknown = 255
    }

    public enum PowerLineStatus : byte
    {
        Offline = 0,
        Online = 1,
        Unknown = 255
    }
}
