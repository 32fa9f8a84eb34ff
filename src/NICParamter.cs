/*
 * Holds one network interface's name and its IPv4 and IPv6 address strings.
 */
using System;

namespace MagicalFinder
{
    public struct NICParamter
    {
        public String NICName;
        public String IPv4Address;
        public String IPv6LinkLocalAddress;
        public String IPv6GlobalAddress;
    }
}
