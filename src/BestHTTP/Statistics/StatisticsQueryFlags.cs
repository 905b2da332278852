/*
 * Flags combine by bitwise OR, so Connections|Cookies is 5; All sets all eight bits of the byte.
 */
using System;

namespace BestHTTP.Statistics
{
    [Flags]
    public enum StatisticsQueryFlags : byte
    {
        Connections = 1,
        Cache = 2,
        Cookies = 4,
        All = 255,
    }
}
