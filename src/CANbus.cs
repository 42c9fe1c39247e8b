/*
 * Exposes a native CAN adapter library to C# through P/Invoke. The enum and structs mirror the
 * native types, and each static extern method forwards directly into the DLL. Results come back as
 * int return codes or through ref parameters that the native side fills.
 */
using System;
using System.Runtime.InteropServices;

namespace ValroRio
{
    public class CANbus
    {
        /// <summary>
        /// Values run from 0 in declaration order, so CAN_BAUD_1000000 is 15 and CAN_BAUD_10000,
        /// added last, is 16; the numbers do not follow speed order.
        /// </summary>
        public enum can_baud_t
        {
            CAN_BAUD_12500 = 0,
            CAN_BAUD_16000,
            CAN_BAUD_20000,
            CAN_BAUD_25000,
            CAN_BAUD_31250,
            CAN_BAUD_40000,
            CAN_BAUD_50000,
            CAN_BAUD_62500,
            CAN_BAUD_80000,
            CAN_BAUD_100000,
            CAN_BAUD_125000,
            CAN_BAUD_200000,
            CAN_BAUD_250000,
            CAN_BAUD_400000,
            CAN_BAUD_500000,
            CAN_BAUD_1000000,
            CAN_BAUD_10000,
        };

        /// <summary>
        /// Struct fields marshal sequentially, so their order and widths must match the native
        /// layout; reordering or resizing them corrupts the call.
        /// </summary>
        public struct can_filter_t
        {
            public UInt16 num;
            public UInt32 id;
            public UInt32 mid;
            public UInt16 rtr;
            public UInt16 ide;
            public UInt16 act;
        };

        public struct can_msg_t
        {
            public UInt16 ide;
            public UInt32 id;
            public UInt16 dlc;
            /// <summary>
            /// Marshals as an inline fixed block of 8 bytes, the classic CAN maximum payload.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] data;
            public UInt16 rtr;
        };

        /// <summary>
        /// The version numbers are written into the two ref ints.
        /// </summary>
        [DllImport("BELTAVO_IPK_CAN.dll")]
        public static extern void CAN_Get_DLL_Version(ref int nMajorVersion, ref int nMinorVersion);
        [DllImport("BELTAVO_IPK_CAN.dll")]
        public static extern int CAN_Connect(int nSerialPortNum);
        [DllImport("BELTAVO_IPK_CAN.dll")]
        public static extern void CAN_Disconnect();
        [DllImport("BELTAVO_IPK_CAN.dll")]
        public static extern int CAN_ReadFWVersion(ref byte Ver);
        [DllImport("BELTAVO_IPK_CAN.dll")]
        public static extern int CAN_SetCANSpeed(int nCANSpeed);
        [DllImport("BELTAVO_IPK_CAN.dll")]
        public static extern int CAN_SetCANFilter(ref can_filter_t Filter);
        [DllImport("BELTAVO_IPK_CAN.dll")]
        public static extern int CAN_SetCANSendMessage(ref can_msg_t MSG);
        [DllImport("BELTAVO_IPK_CAN.dll")]
        public static extern int CAN_SetCANStopTransmit();
        [DllImport("BELTAVO_IPK_CAN.dll")]
        public static extern int CAN_Receive(ref can_msg_t MSG);
        [DllImport("BELTAVO_IPK_CAN.dll")]
        public static extern int CAN_Receive_Wait(ref can_msg_t MSG,ulong Milliseconds);
        [DllImport("BELTAVO_IPK_CAN.dll")]
        public static extern int CAN_Receive_Block(ref can_msg_t MSG);
        [DllImport("BELTAVO_IPK_CAN.dll")]
        public static extern int CAN_SetCANClearReceiveFIFO();
        [DllImport("BELTAVO_IPK_CAN.dll")]
        public static extern int CAN_GetCANErrorCode(ref byte ErrorCode);
    }
}
