/*
 * Connects, prints versions, sets speed, sends frames 1 and 2, prints received ids, then
 * disconnects.
 */
#:project ../src/ValroRio.csproj
using static ValroRio.CANbus;

int major = 0, minor = 0;
byte fw = 0;
CAN_Connect(1);
CAN_Get_DLL_Version(ref major, ref minor);
CAN_ReadFWVersion(ref fw);
Console.WriteLine($"driver {major}.{minor}, firmware {fw}");
CAN_SetCANSpeed((int)can_baud_t.CAN_BAUD_500000);
var m = new can_msg_t { id = 1 };
CAN_SetCANSendMessage(ref m);
m.id = 2;
CAN_SetCANSendMessage(ref m);
// Each received frame overwrites m, and a nonzero return ends the loop.
while (CAN_Receive_Wait(ref m, 100) == 0)
    Console.WriteLine($"frame {m.id}");
CAN_Disconnect();
