/*
 * Checks the CANbus wrapper's return codes, versions, filtering and receive FIFO; xUnit builds a
 * new instance per test, so every test starts after CAN_Connect(1), and frames sent by Send are
 * expected back in got.
 */
using System.Threading.Tasks;
using Xunit;
using static ValroRio.CANbus;

public class CANbusTests
{
    can_msg_t got;

    public CANbusTests() => CAN_Connect(1);

    static can_msg_t Send(uint id, ushort ide = 1)
    {
        var m = new can_msg_t { ide = ide, id = id, dlc = 8, data = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, rtr = 1 };
        CAN_SetCANSendMessage(ref m);
        return m;
    }

    [Fact]
    public void ConnectsReadsVersionsSetsSpeed()
    {
        int major = 0, minor = 9;
        byte fw = 0, code = 0;
        CAN_Get_DLL_Version(ref major, ref minor);
        Assert.Equal((2, 0, 2), (CAN_SetCANSpeed(17), CAN_ReadFWVersion(ref fw), CAN_Connect(0)));
        CAN_GetCANErrorCode(ref code);
        CAN_Disconnect();
        // Minor starts at 9, so 0 shows the version call wrote it.
        Assert.Equal((1, 0, 1, 2, 1), (major, minor, fw, code, CAN_SetCANStopTransmit()));
    }

    [Fact]
    public void FilteredFrameComesBackWhole()
    {
        // Only the third frame should pass: 0x130 & 0x7F0 = 0x130, 0x121 has ide 0, and 0x1ABCD12F
        // & 0x7F0 = 0x120.
        var f = new can_filter_t { id = 0x120, mid = 0x7F0, ide = 1, act = 1 };
        CAN_SetCANFilter(ref f);
        Send(0x130);
        Send(0x121, 0);
        var sent = Send(0x1ABCD12F);
        CAN_Receive(ref got);
        Assert.Equivalent(sent, got, true);
    }

    [Fact]
    public void StopsClearsWaitsAndBlocks()
    {
        Send(1);
        Send(2);
        CAN_Receive(ref got);
        Send(3);
        CAN_SetCANStopTransmit();
        CAN_SetCANClearReceiveFIFO();
        Assert.Equal(3, CAN_Receive_Wait(ref got, 9));
        // Frame 4 is sent about 99 ms later, so the blocking receive has to wait for it.
        Task.Delay(99).ContinueWith(_ => Send(4));
        Assert.Equal(0, CAN_Receive_Block(ref got));
    }
}
