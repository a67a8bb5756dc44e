/*
 * A [Flags] enum whose only member is None, value 0.
 */
using System;

namespace Lanmeria.TIProxyService.Lib
{
    [Flags]
    public enum DebugFlags
    {
        None = 0,
    }
}
