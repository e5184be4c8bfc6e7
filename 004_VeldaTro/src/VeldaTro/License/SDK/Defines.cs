using System;
using System.Runtime.InteropServices;
using VCLogWebSDK;

namespace VeldaTro.License.SDK
{
    /// <summary>
    /// Soft dog type
    /// </summary>
    public enum SoftdogType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unkown = 0,

        /// <summary>
        /// Sandard (Sales)
        /// </summary>
        Sales = 1,

        /// <summary>
        /// Borrowed
        /// </summary>
        Borrowed = 2,

        /// <summary>
        /// Temporary
        /// </summary>
        Temporary = 3,

        /// <summary>
        /// Hot Standby
        /// </summary>
        HotStandby = 4,
    }

    /// <summary>
    /// Licensed by type
    /// </summary>
    public enum LicType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unkown = 0,

        /// <summary>
        /// Share
        /// </summary>
        Share = 1,

        /// <summary>
        /// monopolize softdog
        /// </summary>
        Monopolize = 2,

        /// <summary>
        /// Accumulate
        /// </summary>
        Accumulate = 3,
    }

    /// <summary>
    /// Client type
    /// </summary>
    public enum ClientType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unkown = 0,

        /// <summary>
        /// Application
        /// </summary>
        Application = 1,

        /// <summary>
        /// lvapi service
        /// </summary>
        Synchronism = 2,

        /// <summary>
        /// LicenseManager.exe
        /// </summary>
        Manager = 3,

        /// <summary>
        /// lvapi service of Standby (Hot Standby)
        /// </summary>
        Alarm = 4,
    }

    /// <summary>
    /// 通讯包头格式
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 16)]
    public struct NetPacketHeader // SIZE = 16
    {
        /// <summary>
        /// 标志 'V' 'L'
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Flag;

        /// <summary>
        /// 包含状态
        /// </summary>
        public ushort State;

        /// <summary>
        /// 数据格式 { 0:Json, 1:二进制 }
        /// </summary>
        public byte Format;

        /// <summary>
        /// 保留
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] Reserved1;

        /// <summary>
        /// 保留
        /// </summary>
        public UInt32 Reserved2;

        /// <summary>
        /// 数据包总长 sizeof(NetPacketHeader) + sizeof(Data)
        /// </summary>
        public UInt32 Size;
    }

    /// <summary>
    /// SetProperties
    /// </summary>
    /// <param name="property">Property json object</param>
    public delegate void SetPropertiesDelegate(JsonObject property);
}
