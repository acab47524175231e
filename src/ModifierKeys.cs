/*
 * Modifier keys as bit flags, one bit each, that combine with None as zero.
 */
using System;

namespace ZenraTix
{
    /// <summary>
    /// 簡易ホットキーに指定出来るキー。
    /// </summary>
    [Flags]
    public enum ModifierKeys : uint
    {
        None = 0x0000,
        Alt = 0x0001,
        Control = 0x0002,
        Shift = 0x0004,
        Win = 0x0008
    }
}
