/*
 * Declares one byte-backed result enum for each kind of network-setting input, from device and
 * workgroup names through IPv4 and IPv6 addresses, masks, gateways and DNS servers. Each enum
 * keeps 0 for OK and 255, the largest byte, for EXCEPTION_ERROR. Failures are numbered from 1
 * upward with no gaps.
 */
namespace MagicalFinder.Shared
{
    // Result codes of CommonUtility's input checks. The numbers are the ones that IPSettingPage's
    // Convert*ErrorCodeToString methods turn into messages; EXCEPTION_ERROR falls to their
    // internal-error default.

    public enum DeviceNameCheckCode : byte
    {
        OK = 0,
        INVALID_CHARACTER = 1,
        INVALID_NEXT = 2,
        INVALID_LENGTH = 3,
        EXCEPTION_ERROR = 255,
    }

    public enum WorkGroupCheckCode : byte
    {
        OK = 0,
        INVALID_CHARACTER = 1,
        INVALID_NEXT = 2,
        INVALID_LENGTH = 3,
        EXCEPTION_ERROR = 255,
    }

    /// <summary>
    /// The same number means different failures in different enums. For example, 2 is INVALID_RANGE
    /// here, INVALID_NEXT for names and INVALID_NETWORK for IPv6 and IPv6 DNS, so a code only has a
    /// meaning together with its enum type.
    /// </summary>
    public enum IPAddressCheckCode : byte
    {
        OK = 0,
        INVALID_VALUE = 1,
        INVALID_RANGE = 2,
        DUPLICATION = 3,
        GATEWAY_DUPLICATION = 4,
        INVALID_NETWORK = 5,
        INVALID_BROADCAST = 6,
        INVALID_GATEWAY = 7,
        EXCEPTION_ERROR = 255,
    }

    public enum SubnetMaskCheckCode : byte
    {
        OK = 0,
        INVALID_VALUE = 1,
        INVALID_RANGE = 2,
        EXCEPTION_ERROR = 255,
    }

    public enum DefaultGatewayCheckCode : byte
    {
        OK = 0,
        INVALID_VALUE = 1,
        INVALID_NETWORK = 2,
        INVALID_BROADCAST = 3,
        EXCEPTION_ERROR = 255,
    }

    public enum DNSCheckCode : byte
    {
        OK = 0,
        INVALID_VALUE = 1,
        /// <summary>
        /// Only the DNS check has a code of its own for an empty value; the other enums have no
        /// EMPTY_VALUE.
        /// </summary>
        EMPTY_VALUE = 2,
        INVALID_BROADCAST = 3,
        EXCEPTION_ERROR = 255,
    }

    public enum IPv6CheckCode : byte
    {
        OK = 0,
        INVALID_VALUE = 1,
        INVALID_NETWORK = 2,
        DUPLICATION = 3,
        GATEWAY_DUPLICATION = 4,
        EQUAL_DNS = 5,
        EXCEPTION_ERROR = 255,
    }

    public enum IPv6PrefixCheckCode : byte
    {
        OK = 0,
        INVALID_VALUE = 1,
        EXCEPTION_ERROR = 255,
    }

    public enum IPv6DefaultGatewayCheckCode : byte
    {
        OK = 0,
        INVALID_VALUE = 1,
        INVALID_NETWORK = 2,
        EXCEPTION_ERROR = 255,
    }

    public enum IPv6DnsCheckCode : byte
    {
        OK = 0,
        INVALID_VALUE = 1,
        INVALID_NETWORK = 2,
        EXCEPTION_ERROR = 255,
    }
}
